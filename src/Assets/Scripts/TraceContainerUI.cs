/*
 * Drives one track card on the map-selection screen. On enable, or when Activate is called,
 * updateUI reads the game mode from Regulation, the track definition from GameData and the
 * player's ownership and level from ProfileData. It then fills in the reward, fuel, status, place,
 * purchase button, style and layout. A click hands traceId and this card to
 * MapSelectionUI.ChooseMap. On an owned track the purchase button starts an upgrade instead and
 * refreshes the card when it succeeds. traceId must be set before the card is enabled, because
 * every lookup uses it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Компонент для отображения трассы/Контейнера в пользовательском интерфейсе.
/// </summary>
public class TraceContainerUI : MonoBehaviour
{
    /// <summary>
    /// Спрайты подложки для обычной и перевернутой трассы.
    /// </summary>
    [SerializeField]
    private Sprite Standart_background, Reverce_background;

    /// <summary>
    /// Для показа фона.
    /// </summary>
    public Image Image_race;

    /// <summary>
    /// Для показа типа трассы.
    /// </summary>
    public Image Image_opt;

    /// <summary>
    /// Для показа иконки валюты.
    /// </summary>
    public Image Image_money;

    /// <summary>
    /// Для показа подложки кнопки.
    /// </summary>
    [SerializeField]
    private Image buttonBackground;

    /// <summary>
    /// Имя трассы.
    /// </summary>
    public Text Text_traceName;

    /// <summary>
    /// Цена кнопки закупки.
    /// </summary>
    public Text Text_button_price;

    /// <summary>
    /// Имя кнопки закупки.
    /// </summary>
    public Text Text_button_name;

    /// <summary>
    /// Выплата за заезд.
    /// </summary>
    public Text Text_reward;

    /// <summary>
    /// Уведомление о трассе.
    /// </summary>
    public Text Text_message;

    /// <summary>
    /// Показывает стоимость использования топлива.
    /// </summary>
    public Text Text_Fuel;

    /// <summary>
    /// Кнопка для закупки трассы.
    /// </summary>
    [SerializeField]
    private Button purchaseButton;

    /// <summary>
    /// Статус трассы.
    /// </summary>
    [SerializeField]
    private Text status;

    /// <summary>
    /// Текст лучшего занятого места.
    /// </summary>
    [SerializeField]
    private Text place;

    /// <summary>
    /// Цвета статуса.
    /// </summary>
    [SerializeField]
    private Color statusYellow, statusGrey;

    /// <summary>
    /// Объекты, которые необходимо отключить в тренировочном режиме (например, доходность или стоимость топлива).
    /// </summary>
    [SerializeField]
    private GameObject[] objectForDisableInTutor;

    /// <summary>
    /// Объекты, которые отключаются вне одиночных режимов.
    /// </summary>
    [SerializeField]
    private GameObject[] objectsForSingleMode;

    /// <summary>
    /// Строка сцены.
    /// </summary>
    public string TraceSceneName;
    /// <summary>
    /// Id трассы (для каждой трассы свой ID).
    /// </summary>
    public int traceId;

    /// <summary>
    /// Событие нажатия кнопки.
    /// </summary>
    public void onClick()
    {
        // Passes this card along with the id, so the selection screen knows both the track and
        // which card was clicked.
        MapSelectionUI.ChooseMap(traceId, this);
    }

    /// <summary>
    /// Действия при нажатии кнопки покупки.
    /// </summary>
    public void onClick_purchase()
    {
        // Only owned tracks take the upgrade branch; for an unowned track the purchase button acts
        // like a plain click and reaches ChooseMap at the end.
        if (ProfileData.Instance.PlayerData.purchasedTraces.Contains(traceId))
        {
            var price = ProfileData.Instance.PlayerData.getTrackUpgradePrice(traceId);
            // CheckMoney receives the whole price, including its currency. If the check fails, the
            // notice is opened with MoneyType.Gold.
            if (ProfileData.Instance.PlayerData.CheckMoney(price))
            {
                // A price in the default MoneyType is charged at once. Any other currency first
                // opens PurchasePanel, which gets onPurchaseUpgrade as its callback.
                if (price.MoneyType == default(MoneyType))
                {
                    onPurchaseUpgrade();
                }
                else
                {
                    PurchasePanel.Show(onPurchaseUpgrade);
                }
            }
            else
            {
                NotEnoughMoneyUI.Show(MoneyType.Gold);
            }
            // Returning here stops an owned track's purchase button from also selecting the map.
            return;
        }
        MapSelectionUI.ChooseMap(traceId, this);
    }

    /// <summary>
    /// При нажатии кнопки покупки обновления.
    /// </summary>
    private void onPurchaseUpgrade()
    {
        // The bool from upgradeTrack decides the result. True refreshes this card so the new
        // level, reward and price show; false opens the Gold notice.
        if (ProfileData.Instance.PlayerData.upgradeTrack(traceId))
        {
            updateUI();
        }
        else
        {
            NotEnoughMoneyUI.Show(MoneyType.Gold);
        }
    }

    /// <summary>
    /// При включении обновляется UI
    /// </summary>
    private void OnEnable()
    {
        // Refreshing on every enable keeps the card in step with profile changes made while it was
        // hidden.
        updateUI();
    }

    /// <summary>
    /// Компонент, который обновляет пользовательский интерфейс.
    /// </summary>
    private void updateUI()
    {
        TypeGame typeGame = Regulation.Instance.GetTypeGame();
        Trace trace = GameData.Instance.GameDataBase.GetTraceById(traceId);
        int level = ProfileData.Instance.PlayerData.getTrackLevel(traceId);//level of trace
        // Index 1 of the result array is shown as the reward, so GetResults must return at least
        // two entries for the current level.
        int[] results = trace.GetResults(level);//results for lvl

        if (typeGame == TypeGame.TRAINING_DRIFT || typeGame == TypeGame.TRAINING_TIME)
        {
            // Training modes scale the reward and the cast truncates it: a reward of 1000 with a
            // factor of 0.35 shows 350.
            results[1] = (int)(results[1] * GameData.Instance.GameDataBase.TrainingModeScoreFactor);
        }
        Text_reward.text = results[1].ToString();

        switch (typeGame)
        {
            case TypeGame.DRIFT:
            case TypeGame.TIME:
                // Fuel text is set only for the four listed modes; in any other mode Text_Fuel
                // keeps its previous text.
                Text_Fuel.text = "1";
                break;
            case TypeGame.TRAINING_DRIFT:
            case TypeGame.TRAINING_TIME:
                Text_Fuel.text = "0";
                break;
        }

        if (ProfileData.Instance.PlayerData.purchasedTraces.Contains(traceId))
        {
            place.transform.parent.gameObject.SetActive(true);
            // The stored best result is zero-based, so a stored 0 is shown as place 1.
            place.text = (ProfileData.Instance.PlayerData.getTrackBestResult(traceId) + 1).ToString();
            switch (typeGame)
            {
                case TypeGame.DRIFT:
                case TypeGame.TIME:
                case TypeGame.BET_TIME:
                case TypeGame.BET_DRIFT:
                case TypeGame.TRAINING_DRIFT:
                case TypeGame.TRAINING_TIME:
                    // The status panel is shown for the drift, time, bet and training modes; race,
                    // sprint and every other mode hide it.
                    status.transform.parent.gameObject.SetActive(true);
                    break;
                case TypeGame.RACE:
                case TypeGame.SPRINT:
                    status.transform.parent.gameObject.SetActive(false);
                    break;
                default:
                    status.transform.parent.gameObject.SetActive(false);
                    break;
            }
            // The level is also zero-based: with level 1 and five upgrade entries, the format
            // receives 2 and 5.
            status.text = string.Format(Localizator.Get("map_selection_track_level"), level + 1, trace.Upgrades.Length);
            status.color = statusYellow;

            // An owned track has three outcomes. If it is upgradable and the upgrade is opened,
            // the priced yellow upgrade button shows. If it is upgradable but not opened, the
            // take-first-place message shows instead. If it is not upgradable, the max-upgrade
            // message shows and the button is hidden.
            if (ProfileData.Instance.PlayerData.isTrackUpgradable(trace.Id))
            {
                if (ProfileData.Instance.PlayerData.isTrackUpgradeOpened(trace.Id))
                {
                    Text_message.gameObject.SetActive(false);
                    purchaseButton.gameObject.SetActive(true);
                    purchaseButton.interactable = true;
                    purchaseButton.gameObject.SetActive(true);

                    var price = ProfileData.Instance.PlayerData.getTrackUpgradePrice(trace.Id);
                    // The custom format groups the digits of the price into threes separated by
                    // spaces.
                    Text_button_price.text = string.Format("{0:### ### ###}", price.PriceCount);
                    Text_button_name.text = Localizator.Get("upgrade_button");
                    Image_money.sprite = BuyManager.GetPriceIcon(price);
                    buttonBackground.color = ButtonColor.Yellow;
                }
                else
                {
                    purchaseButton.gameObject.SetActive(false);
                    Text_message.gameObject.SetActive(true);
                    Text_message.text = Localizator.Get("map_selection_take_first_place");
                }
            }
            else
            {
                purchaseButton.gameObject.SetActive(false);
                Text_message.gameObject.SetActive(true);
                Text_message.text = Localizator.Get("map_selection_max_upgrade");
                purchaseButton.interactable = false;
                purchaseButton.gameObject.SetActive(false);
            }
        }
        else
        {
            place.transform.parent.gameObject.SetActive(false);
            status.text = Localizator.Get("does_not_purchased");
            status.color = statusGrey;

            Text_message.gameObject.SetActive(false);
            purchaseButton.interactable = true;
            purchaseButton.gameObject.SetActive(true);
            Image_money.gameObject.SetActive(true);

            // An unowned track takes its price and currency icon from the Trace itself, on a green
            // button. Owned tracks take theirs from getTrackUpgradePrice.
            Image_money.sprite = BuyManager.GetPriceIcon(trace);
            Text_button_price.text = string.Format("{0:### ### ###}", trace.PriceCount);
            Text_button_name.text = Localizator.Get("buy");
            buttonBackground.color = ButtonColor.Green;
        }


        Text_traceName.text = Localizator.Get(trace.Name);
        // Cards at odd sibling positions (1, 3, …) hide their track name, and nothing in this
        // method turns it back on.
        if (transform.GetSiblingIndex() % 2 == 1)
        {
            Text_traceName.gameObject.SetActive(false);
        }

        #region trace style
        if (trace.IsReversed)
        {
            Image_opt.sprite = Reverce_background;
        }
        else
        {
            Image_opt.sprite = Standart_background;
        }
        // Sets the preferred width to half the enclosing Canvas width, so a 1920-wide canvas gives
        // 960. This needs a LayoutElement on this object and a Canvas above it.
        GetComponent<LayoutElement>().preferredWidth = (gameObject.GetComponentInParent<Canvas>().transform as RectTransform).rect.width / 2f;
        #endregion

        // In tutorial mode every listed object is switched off; null entries are skipped.
        if (Singleton<GameManager>.Instance.IsActiveTutorial)
        {
            foreach (var item in objectForDisableInTutor)
            {
                if (item != null)
                    item.SetActive(false);
            }
        }

        RectTransform firstChild = transform.GetChild(0) as RectTransform;
        // Sibling parity sets the slide offset: an even index puts the first child at +75 on x, an
        // odd index at −75. Both branches apply this offset and reset the scale. Only the default
        // branch, which covers bet, race, sprint and any other mode, also hides
        // objectsForSingleMode.
        int animationType = transform.GetSiblingIndex() % 2;
        int animationDirection;
        switch (typeGame)
        {
            case TypeGame.DRIFT:
            case TypeGame.TIME:
            case TypeGame.TRAINING_DRIFT:
            case TypeGame.TRAINING_TIME:
                {
                    animationDirection = (animationType % 2 == 0 ? 1 : -1);
                    firstChild.anchoredPosition = new Vector2(75f * animationDirection, 0);
                    firstChild.localScale = Vector3.one;
                    break;
                }

            default:
                {
                    animationDirection = (animationType % 2 == 0 ? 1 : -1);
                    firstChild.anchoredPosition = new Vector2(75f * animationDirection, 0);
                    firstChild.localScale = Vector3.one;

                    foreach (var item in objectsForSingleMode)
                    {
                        item.SetActive(false);
                    }

                    // Shows the button background in the same cases where the purchase button is
                    // shown above: the track is unowned, or it is owned with an upgrade available
                    // and opened.
                    if (!ProfileData.Instance.PlayerData.purchasedTraces.Contains(traceId) ||
                        ProfileData.Instance.PlayerData.isTrackUpgradable(traceId) && ProfileData.Instance.PlayerData.isTrackUpgradeOpened(traceId))
                    {
                        buttonBackground.gameObject.SetActive(true);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Вызывается извне для обновления пользовательского интерфейса.
    /// </summary>
    public void Activate()
    {
        // Lets other code force the same refresh that OnEnable performs.
        updateUI();
    }
}
/// <summary>
/// Serializable, so Unity can store ID and body when a GarageCounters is a field of a component.
/// The constructor sets only ID and leaves body unassigned.
/// </summary>
[System.Serializable]
public class GarageCounters
{
    public string ID;
    public Text body;
    public GarageCounters(string id)
    {
        ID = id;
    }
}
