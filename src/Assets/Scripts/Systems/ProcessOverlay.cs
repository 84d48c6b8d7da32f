/*
 * Provides a static, semi-transparent overlay. Awake records the instance, caches the required
 * CanvasGroup and starts hidden, and static Show and Hide do nothing until an instance has run
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ProcessOverlay : MonoBehaviour
{
    static ProcessOverlay instance;

    CanvasGroup canvasGroup;

    void Awake()
    {
        instance = this;

        canvasGroup = GetComponent<CanvasGroup>();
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
        // At three-quarters opacity, the screen beneath stays partly visible.
        canvasGroup.alpha = 0.75F;
    }

    private void hide()
    {
        this.gameObject.SetActive(false);
    }
}
