/*
 * Error popup held as one static instance: Awake registers it and wires the close button, Start
 * hides it, and Show sets the localized message for the error type and activates it. Show does
 * nothing until an ErrorPanel has run Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanel : MonoBehaviour
{
    private static ErrorPanel Instance;

    [SerializeField] Text messageText;
    [SerializeField] Button closeButton;

    void Awake()
    {
        Instance = this;
        closeButton.onClick.AddListener(hide);
    }

    void Start()
    {
        // The panel has to be active when the scene loads for Awake to register Instance; a Show
        // that runs between Awake and this Start is hidden again here.
        hide();
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public static void Show(ErrorType type)
    {
        if (Instance != null)
        {
            switch (type)
            {
                case ErrorType.InternetIsRequired:
                    Instance.messageText.text = Localizator.Get("internet_is_required");
                    break;
                case ErrorType.LoginIsRequired:
                    Instance.messageText.text = Localizator.Get("login_is_required");
                    break;
                case ErrorType.NoOpponent:
                    Instance.messageText.text = Localizator.Get("opponent_not_found");
                    break;
            }
            Instance.gameObject.SetActive(true);
        }
    }
}
