/*
 * Holds the widgets of one store item panel. Open and Close switch its selection highlight and the
 * purchase button's interactivity together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanel : MonoBehaviour
{
    public int ItemId;
    public GameObject ItemPurchased;
    public Button Panel;
    public Button Purchase;
    public Text Stars;
    public Text Price;
    public GameObject markerNew;
    public GameObject StarsPanel;
    public Image MoneyIcon;
    public Image ChoiseImage;
    public Image LockImage;
    public RawImage ItemIcon;
    public GameObject unactiveBackground;
    public GameObject activeBackground;

    /// <summary>
    /// This runs on every enable, so each time the panel is shown its price text is blanked and the
    /// panel button's transition graphic is pointed back at the selection image.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    public void Open()
    {
        ChoiseImage.enabled = true;
        Purchase.interactable = true;
    }

    public void Close()
    {
        ChoiseImage.enabled = false;
        Purchase.interactable = false;
    }

    public void Init()
    {
        if (Price != null)
            Price.text = string.Empty;
        Panel.targetGraphic = ChoiseImage;
    }
}
