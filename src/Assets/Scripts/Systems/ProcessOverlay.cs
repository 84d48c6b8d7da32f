using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ProcessOverlay : MonoBehaviour
{
    static ProcessOverlay instance;

    CanvasGroup cnv;

    void Awake()
    {
        instance = this;

        cnv = GetComponent<CanvasGroup>();
        hide();
    }

    public static void Show()
    {
        if(instance != null)
        {
            instance.show();
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            instance.hide();
        }
    }

    private void show()
    {
        this.gameObject.SetActive(true);
        cnv.alpha = 0.75F;
    }

    private void hide()
    {
        this.gameObject.SetActive(false);
    }
}
