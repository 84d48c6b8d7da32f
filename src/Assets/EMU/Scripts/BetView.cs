/*
 * Fills a pre-race bet screen that compares the player with a recorded opponent and lets the
 * player pick a stake with a slider. initialize sets both profile cards, the slider range and
 * currency icons, the mode and track labels and the premium alpha values. onBetChanged stores the
 * slider value in the static ChosenBet and shows the revenue. TakeBetMoney later spends ChosenBet
 * in silver or gold depending on the mode.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BetView : MonoBehaviour
{
    /// <summary>
    /// Static, so the stake outlives this view. Only onBetChanged sets it.
    /// </summary>
    public static int ChosenBet;

    [SerializeField] private BetProfileView myView;
    [SerializeField] private BetProfileView opponentView;

    [SerializeField] private Slider betSlider;
    [SerializeField] private Text betValue;
    [SerializeField] private Text modeField;
    [SerializeField] private Text trackField;
    [SerializeField] private Text revenueField;
    [SerializeField] private Text revenuePremField;
    [SerializeField] private Text minBet;
    [SerializeField] private Text maxBet;
    [SerializeField] private Image[] betMoneyIcons;

    [SerializeField] private CanvasGroup premContainer;
    [SerializeField] private CanvasGroup noPremContainer;

    [SerializeField] private Button getPremBtn;
    [SerializeField] private CanvasGroup getPremCnv;

    public void initialize(TrackRecordComplete record)
    {
        myView.name.text = ProfileData.Instance.PlayerData.PlayerName;
        // Levels are stored zero-based and shown plus one, so a stored 4 shows 5.
        myView.level.text = (ProfileData.Instance.PlayerData.PlayerLevel + 1).ToString();
        myView.rank.text = ProfileData.CurrentCar.Stars.ToString("0.00");
        myView.car.sprite = Resources.Load<Sprite>($"Cars/Icons/{ProfileData.CurrentAuto.NameId}");

        opponentView.name.text = record.playerName;
        opponentView.level.text = (record.playerLevel + 1).ToString();
        opponentView.rank.text = record.carStars.ToString("0.00");
        opponentView.car.sprite = Resources.Load<Sprite>($"Cars/Icons/{GameData.Instance.GameDataBase.GetCarById(record.carId).NameId}");

        // Views without a slider skip this block, and ChosenBet keeps its previous value.
        if (betSlider != null) {
            switch (Regulation.Instance.GetTypeGame()) {
                case TypeGame.BET_TIME:
                case TypeGame.BET_DRIFT:
                    var currentLevelIndex = ProfileData.Instance.PlayerData.getTrackLevel(MapSelectionUI.ChosenTrackId);
                    var upgrade = GameData.Instance.GameDataBase.GetTraceById(MapSelectionUI.ChosenTrackId).Upgrades[currentLevelIndex];
                    LeaderData[] profiles = upgrade.ProfilesOpponents;
                    int maxScoreReward = 0;
                    foreach (var profile in profiles) {
                        if (profile.RewardSilver > maxScoreReward) {
                            maxScoreReward = profile.RewardSilver;
                        }
                    }

                    // Silver cap: the larger of the best opponent reward on the track's current
                    // upgrade and MaxBetValue times the opponent's stars rounded to 2 places.
                    // Rewards up to 800, MaxBetValue 500 and stars 2.5 give max(800, 1250) = 1250.
                    float maxValue = Mathf.Max(maxScoreReward, GameData.Instance.GameDataBase.MaxBetValue * (float)Math.Round(record.carStars, 2));

                    // Both bounds are capped by the player's silver. Continuing the example with
                    // 1000 silver, min is 125 and max is 1000.
                    betSlider.minValue = (int)Mathf.Min(maxValue * 0.1f, ProfileData.Instance.PlayerData.PlayerSilver);
                    betSlider.maxValue = (int)Mathf.Min(maxValue, ProfileData.Instance.PlayerData.PlayerSilver);

                    foreach (Image moneyIcon in betMoneyIcons) {
                        moneyIcon.sprite = BuyManager.Instance.InGameMoney;
                    }
                    break;
                case TypeGame.BET_TIME_GOLD:
                case TypeGame.BET_DRIFT_GOLD:
                    betSlider.minValue = GameData.Instance.GameDataBase.MinBetGoldValue;
                    // For gold, only the maximum is capped by the player's gold.
                    betSlider.maxValue = (int)Mathf.Min(GameData.Instance.GameDataBase.MaxBetGoldValue, ProfileData.Instance.PlayerData.PlayerGold);

                    foreach (Image moneyIcon in betMoneyIcons) {
                        moneyIcon.sprite = BuyManager.Instance.PriceMoney;
                    }
                    break;
            }
            // Starts at the midpoint truncated to int, so 125 and 1000 give 562.
            betSlider.value = (int)Mathf.Lerp(betSlider.minValue, betSlider.maxValue, 0.5f);

            minBet.text = betSlider.minValue.ToString();
            maxBet.text = betSlider.maxValue.ToString();
            // Sets ChosenBet and the labels for the starting value.
            onBetChanged();
        }

        if(modeField != null && trackField != null) {
            switch (Regulation.Instance.GetTypeGame()) {
                case TypeGame.DRIFT: modeField.text = Localizator.Get("gamemode_drift"); break;
                case TypeGame.BET_DRIFT:
                case TypeGame.BET_DRIFT_GOLD: modeField.text = Localizator.Get("gamemode_bet_drift"); break;
                case TypeGame.BET_TIME:
                case TypeGame.BET_TIME_GOLD: modeField.text = Localizator.Get("gamemode_bet_time"); break;
                case TypeGame.TIME: modeField.text = Localizator.Get("gamemode_time"); break;
                default: modeField.text = Localizator.Get("gamemode_bet"); break;
            }

            string trackName = Localizator.Get(GameData.Instance.GameDataBase.GetTraceById(record.trackId).Name);
            trackField.text = string.Format("{0} {1}", Localizator.Get("track"), trackName);
        }

        // With premium active, the get-premium button is disabled and dimmed to 0.2 while the
        // premium block is at full alpha. Without premium the two alpha values swap.
        bool isPremiumActive = PremiumController.IsActive;
        if (getPremBtn != null) getPremBtn.interactable = !isPremiumActive;
        if (getPremCnv != null) getPremCnv.alpha = isPremiumActive ? 0.2f : 1f;

        if (premContainer != null) premContainer.alpha = isPremiumActive ? 1 : 0.2f;
        if (noPremContainer != null) noPremContainer.alpha = isPremiumActive ? 0.2f : 1;
    }

    public void setWinDefeat(bool win)
    {
        // The winner's card is scaled to 1.25 and the loser's to 0.9.
        this.myView.car.transform.parent.localScale = win ? new Vector3(1.25f, 1.25f, 1.25f) : new Vector3(0.9f, 0.9f, 0.9f);
        this.opponentView.car.transform.parent.localScale = win ? new Vector3(0.9f, 0.9f, 0.9f) : new Vector3(1.25f, 1.25f, 1.25f);
    }

    public void onBetChanged ()
    {
        ChosenBet = (int)betSlider.value;
        betValue.text = ChosenBet.ToString();

        // Revenue is twice the stake. The premium figure multiplies that by PremiumSilverFactor
        // and rounds down, so stake 562 with factor 1.5 shows 1124 and 1686.
        revenueField.text = (ChosenBet * 2).ToString();
        revenuePremField.text = Mathf.FloorToInt(ChosenBet * 2 * GameData.Instance.GameDataBase.PremiumSilverFactor).ToString();
    }

    public void onClick_premium ()
    {
        // Goes back first, then opens the bank and its premium section.
        UIPanelController.Instance.Back.onClick.Invoke();
        UIPanelController.Instance.BankPlus.onClick.Invoke();

        BankUI.ShowPrems();
    }

    public void onClick_goBet ()
    {
        GetComponentInParent<MapSelectionUI>().onClick_GoBet();
    }

    /// <summary>
    /// Plain bet modes spend silver and the gold variants spend gold. Any other mode spends
    /// nothing.
    /// </summary>
    public void TakeBetMoney(TypeGame gameMode) {
        if (gameMode == TypeGame.BET_DRIFT || gameMode == TypeGame.BET_TIME) {
            ProfileData.Instance.PlayerData.SpendMoney(ChosenBet, MoneyType.InGame, MoneySource.Unknown);
        } else if (gameMode == TypeGame.BET_DRIFT_GOLD || gameMode == TypeGame.BET_TIME_GOLD) {
            ProfileData.Instance.PlayerData.SpendMoney(ChosenBet, MoneyType.Gold, MoneySource.Unknown);
        }
    }
}

[Serializable]
public class BetProfileView
{
    public Text name;
    public Text level;
    public Text rank;
    public Image car;
   
}
