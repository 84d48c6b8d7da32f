/*
 * Instantiates the bank prefab as the first child of the registered instance, resets its scale and
 * anchored position, then calls BankUI.ShowPrems. Without an instance, nothing happens.
 */
using UnityEngine;

public class InGameBank : MonoBehaviour
{
    static InGameBank Instance;

    [SerializeField] GameObject bankPrefab;

    void Awake()
    {
        Instance = this;
    }

    public static void ShowBank()
    {
        if(Instance != null)
        {
            var bank = Instantiate<GameObject>(Instance.bankPrefab, Instance.transform);
            bank.transform.localScale = Vector3.one;
            (bank.transform as RectTransform).anchoredPosition = Vector3.zero;
            bank.transform.SetAsFirstSibling();

            BankUI.ShowPrems();
        }
    }
}
