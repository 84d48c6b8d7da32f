/*
 * A confirmation popup that runs queued callbacks when the player confirms. Static Show adds the
 * callback to the onPurchased event and activates the panel. onClick_yes invokes every subscribed
 * callback and then hides. Disabling the panel clears all subscribers, so callbacks from a closed
 * popup never carry over to the next Show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.Purchasing;

public class PurchasePanel : MonoBehaviour
{
    public static PurchasePanel Instance;

    public static event Action onPurchased;

    [SerializeField] Button closeButton;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        hide();
        RectTransform self = transform as RectTransform;
        // Zeroing both offsets makes the panel's edges match its anchors.
        self.offsetMax = self.offsetMin = Vector3.zero;
    }

    void OnEnable()
    {
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = closeButton;
        }
    }

    void OnDisable()
    {
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.CustomBack = null;
        }

        onPurchased = null;
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    public void show()
    {
        this.gameObject.SetActive(true);
    }

    public static void Show(Action callback)
    {
        if (Instance != null)
        {
            onPurchased += callback;
            Instance.show();
        }
    }

    public static void Hide()
    {
        if(Instance != null)
        {
            Instance.hide();
        }
    }

    public void onClick_yes()
    {
        if (onPurchased != null)
            onPurchased();

        hide();
    }
}
