/*
 * Keeps a static handle to the last overlay that ran Awake, so Show and Hide can toggle it from
 * anywhere. Awake makes the CanvasGroup opaque and input-blocking, then hides it; both calls do
 * nothing before any Awake.
 */
using UnityEngine;

public class LoadingOverlay : MonoBehaviour{
    static LoadingOverlay Instance;
    void Awake() {
        Instance = this;

        var group = GetComponent<CanvasGroup>();
        group.alpha = 1f;
        group.blocksRaycasts = true;
        group.interactable = true;
        Hide();
    }

    public static void Show() {
        if (Instance != null) {
            Instance.gameObject.SetActive(true);
        }
    }

    public static void Hide() {
        if (Instance != null) {
            Instance.gameObject.SetActive(false);
        }
    }
}
