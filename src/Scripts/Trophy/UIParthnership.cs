/*
 * Season partnership panel that shows season progress, reward icons, the daily chain refresh
 * button and one frame per quest with its skip button and timers. OnEnable rebuilds everything
 * from the profile, TournamentManager and TournamentQuestController. The purchase callbacks and
 * UIUpdate redraw by calling OnEnable again, which is why listeners are removed before they are
 * added. Two coroutines refresh text once a second: one shows the controller's time to the next
 * chain refresh, the other the remaining delay before the next quest. While enabled, the panel
 * disables UITournament, and OnDisable enables it again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIParthnership : MonoBehaviour
{
    public Text RewardSeasonText;
    public T_Slider TournamentSlider;
    public Text AttentionText;
    public DailyStatus T_DailyStatus;
    public long currentNextDay;
    public QuestPanel T_QuestPanel;

    /// <summary>
    /// Handles to the running text coroutines, kept so they can be stopped or kept from starting
    /// twice.
    /// </summary>
    private Coroutine questTimerRoutine;
    private Coroutine panelTimerRoutine;

    private const int TimeOffset = 18000;

    private void OnEnable()
    {
        // The slider maximum is the season's quest goal, and its value is the player's season
        // quest counter.
        TournamentSlider.Slider.maxValue = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].maxSeasonCounterQuest;
        TournamentSlider.Slider.value = ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter;

        UITournament.Instance.enabled = false;

        // Lines and SeasonRewards share the index i, so SeasonRewards needs at least as many
        // entries as there are Lines. Each reward type picks which image is shown and what label
        // it gets.
        for (int i = 0; i < TournamentSlider.Lines.Length; i++)
        {
            if (TournamentManager.Instance.SeasonRewards[i].Type == GiftType.Car)
            {
                TournamentSlider.Lines[i].rewardImage.gameObject.SetActive(false);

                // rewardRawImage is optional per line and is checked with Unity's object truth
                // test, while rewardImage is assumed to be present.
                if (TournamentSlider.Lines[i].rewardRawImage)
                {
                    TournamentSlider.Lines[i].rewardRawImage.gameObject.SetActive(true);
                    TournamentSlider.Lines[i].rewardRawImage.texture = TournamentManager.Instance.SeasonRewards[i].GetDetailCarIcon().texture;
                }

                TournamentSlider.Lines[i].TextReward.text = "Car";
            }
            else if (TournamentManager.Instance.SeasonRewards[i].Type == GiftType.Detail)
            {
                TournamentSlider.Lines[i].rewardImage.gameObject.SetActive(true);

                if (TournamentSlider.Lines[i].rewardRawImage)
                {
                    TournamentSlider.Lines[i].rewardRawImage.gameObject.SetActive(false);
                }
                TournamentSlider.Lines[i].rewardImage.sprite = TournamentManager.Instance.SeasonRewards[i].GetHighQualityIcon();
                // Detail rewards show the part icon, a car icon as the sub-image and the amount.
                TournamentSlider.Lines[i].rewardSubImage.sprite = TournamentManager.Instance.SeasonRewards[i].GetDetailCarIcon();
                TournamentSlider.Lines[i].TextReward.text = TournamentManager.Instance.SeasonRewards[i].Value.ToString();
            }
            else if (TournamentManager.Instance.SeasonRewards[i].Type == GiftType.Chest)
            {
                TournamentSlider.Lines[i].rewardImage.gameObject.SetActive(true);

                if (TournamentSlider.Lines[i].rewardRawImage)
                {
                    TournamentSlider.Lines[i].rewardRawImage.gameObject.SetActive(false);
                }

                TournamentSlider.Lines[i].rewardImage.sprite = TournamentManager.Instance.SeasonRewards[i].GetHighQualityIcon();
                // Chests show only the icon, with no amount.
                TournamentSlider.Lines[i].TextReward.text = string.Empty;
            }
            else
            {
                TournamentSlider.Lines[i].rewardImage.gameObject.SetActive(true);

                if (TournamentSlider.Lines[i].rewardRawImage)
                {
                    TournamentSlider.Lines[i].rewardRawImage.gameObject.SetActive(false);
                }

                TournamentSlider.Lines[i].rewardImage.sprite = TournamentManager.Instance.SeasonRewards[i].GetHighQualityIcon();
                TournamentSlider.Lines[i].TextReward.text = TournamentManager.Instance.SeasonRewards[i].Value.ToString();
            }
        }

        // Takes the first threshold, in enumeration order, that the counter has not reached and
        // shows how many quests remain. With thresholds "5", "10" and "20" and a counter of 7, it
        // shows 3. If the counter has reached all of them, the text keeps whatever it had.
        foreach (var item in TournamentManager.Instance.SeasonRewardsCounts)
        {
            if (ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter < int.Parse(item))
            {
                AttentionText.text = string.Format(Localizator.Get("season_quest_goal"), int.Parse(item) - ProfileData.Instance.PlayerData.QuestData.currentSeasonQuestCounter);
                break;
            }
        }

        // The chain refresh button appears only when TempPlayerDB's quest index is 2 and the
        // current quest's progress equals its target.
        if (TempPlayerDB.Instance.currentQuest == 2)
        {
            var lastEventTarget = TournamentQuestController.Instance.CurrentQuest.Condition.Value;
            if (ProfileData.Instance.PlayerData.QuestData.subQuest == lastEventTarget)
            {
                T_DailyStatus.ThisUpdateButton.gameObject.SetActive(true);
                T_DailyStatus.price.text = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].PriceOfRefreshQuests.PriceCount.ToString();
                // Removing before adding leaves a single handler, since OnEnable runs again on
                // every redraw.
                T_DailyStatus.ThisUpdateButton.onClick.RemoveListener(OnClick_ChainUpdate);
                T_DailyStatus.ThisUpdateButton.onClick.AddListener(OnClick_ChainUpdate);
            }
            else
            {
                T_DailyStatus.ThisUpdateButton.gameObject.SetActive(false);
            }
        }
        else
        {
            T_DailyStatus.ThisUpdateButton.gameObject.SetActive(false);
        }

        // Every frame is rebuilt. While the delay runs, the frame right after the current quest
        // also gets a skip handler.
        for (int i = 0; i < T_QuestPanel.T_ParthnershipFrame.Length; i++)
        {
            T_QuestPanel.ConstructFrame(T_QuestPanel.T_ParthnershipFrame[i], i);
            if (i == TempPlayerDB.Instance.currentQuest + 1 && TournamentQuestController.Instance.State == QuestState.QUEST_IN_DELAY)
            {
                Debug.Log("OnClick_QuestUpdateAdd");
                // A for loop shares i across iterations, so the lambda captures this copy to keep
                // each frame's own index.
                int index = i;

                // RemoveAllListeners keeps handlers from piling up across redraws.
                T_QuestPanel.T_ParthnershipFrame[i].SkipButtonParts.SkipButton.onClick.RemoveAllListeners();
                T_QuestPanel.T_ParthnershipFrame[i].SkipButtonParts.SkipButton.onClick.AddListener(() => { OnClick_QuestUpdate(index); });
            }
        }

        // Started once per enable. OnDisable clears the handle so the next enable starts it again.
        if (panelTimerRoutine == null)
        {
            panelTimerRoutine = StartCoroutine(TimerPanel());
        }

        Debug.Log(TournamentQuestController.Instance.State + " Init_State");

        // The skip timer text is driven only while the controller is in the delay state.
        if (TournamentQuestController.Instance.State == QuestState.QUEST_IN_DELAY)
        {
            questTimerRoutine = StartCoroutine(ActiveQuestTimer(T_QuestPanel));
        }
    }

    void OnDisable()
    {
        panelTimerRoutine = null;
        // Hands control back to UITournament, which OnEnable disabled.
        UITournament.Instance.enabled = true;
    }

    /// <summary>
    /// Buys early access to the quest at index. The price comes from that quest's PriceOfAccess and
    /// is charged only once the purchase panel confirms.
    /// </summary>
    public void OnClick_QuestUpdate(int index)
    {
        Debug.Log("OnClick_QuestUpdate");
        var product = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[index].PriceOfAccess;
        PurchasePanel.Show(() =>
        {

            if (ProfileData.Instance.PlayerData.SpendMoney(product.PriceCount, product.MoneyType, MoneySource.Unknown))
            {
                // Stops the skip timer before advancing, so it no longer writes into the frame
                // that UIUpdate rebuilds.
                if (questTimerRoutine != null)
                {
                    StopCoroutine(questTimerRoutine);
                }

                TournamentQuestController.Instance.UpdateQuest();
                UIUpdate();
            }
            else
            {
                // On failure the not-enough-money view is shown and PremPanel is hidden, and no
                // quest state changes.
                NotEnoughMoneyUI.Show(product.MoneyType);
                PremPanel.Hide();
            }
        });
    }

    public void UIUpdate()
    {
        // Turns off sorting override on the canvas above PrevCar, then rebuilds the panel by
        // running OnEnable again.
        UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = false;
        OnEnable();
    }
    /// <summary>
    /// Buys a full chain refresh at the league's PriceOfRefreshQuests. After a successful charge
    /// the chain restarts at its first quest and the panel redraws.
    /// </summary>
    public void OnClick_ChainUpdate()
    {
        var product = TournamentManager.Instance.DB.Seasons[TournamentController.Instance.CurrentSeason].League[TournamentController.Instance.leagueIndex].PriceOfRefreshQuests;
        PurchasePanel.Show(() =>
        {
            if (ProfileData.Instance.PlayerData.SpendMoney(product.PriceCount, product.MoneyType, MoneySource.Unknown))
            {
                TournamentQuestController.Instance.UpdateChainQuests();
                OnEnable();
            }
            else
            {
                NotEnoughMoneyUI.Show(product.MoneyType);
                PremPanel.Hide();
            }
        });
    }

    /// <summary>
    /// Only reads TimeToNextDay, which the controller's refresh countdown decrements, so this text
    /// stops changing if that coroutine is not running.
    /// </summary>
    private IEnumerator TimerPanel()
    {
        while (this != null)
        {
            Debug.Log("Coroutine: TimerPanel");
            T_DailyStatus.PanelTimer.text = string.Format(Localizator.Get("season_update_after"), TournamentQuestController.Instance.TimeToNextDay);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Runs only when currentQuest is below 2. Each second it writes the formatted delay into the
    /// skip timer of the frame after the current quest, until NextQuestInspector reports the delay
    /// deadline reached.
    /// </summary>
    private IEnumerator ActiveQuestTimer(QuestPanel panel)
    {
        if (TempPlayerDB.Instance.currentQuest < 2)
        {
            while (!TournamentQuestController.Instance.NextQuestInspector(TournamentQuestController.Instance.State))
            {
                yield return new WaitForSeconds(1f);
                panel.T_ParthnershipFrame[TempPlayerDB.Instance.currentQuest + 1].SkipButtonParts.SkipTimer.text = TournamentQuestController.Instance.Timer(QuestState.QUEST_IN_DELAY);
                Debug.Log("Coroutine: ActiveQuestTimer");
            }
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Season progress slider with one reward line per season reward slot.
    /// </summary>
    [Serializable]
    public class T_Slider
    {
        public CustomSlider Slider;
        public Line[] Lines;

        [Serializable]
        public class Line
        {
            public Image rewardImage;
            public Image rewardSubImage;
            public RawImage rewardRawImage;
            public Text TextReward;
        }
    }

    /// <summary>
    /// Widgets of the daily status area: the timer text and the paid chain refresh button with its
    /// price.
    /// </summary>
    [Serializable]
    public class DailyStatus
    {
        public Text PanelName;
        public Text PanelTimer;
        public Button ThisUpdateButton;
        public Text UpdateButton;
        public Image Coin;
        public Text price;
    }

    /// <summary>
    /// The quest frames of the chain and the helpers that fill them.
    /// </summary>
    [Serializable]
    public class QuestPanel
    {
        public Text RewardLabel;
        [Serializable]
        public class ParthnershipFrame
        {
            public Image Frame;
            public Image DownFrame;
            public Text Briefing;
            public Image rewardImage;
            public Text rewardText;
            public Text CompletedText;
            public Image CompletedImage;
            public UI_skipButtonParts SkipButtonParts;
            public Image ProgressQuestImage;

            public ColorParthnershipFade fader;

            /// <summary>
            /// Skip widgets and the completed text exclude each other, so showing one hides the
            /// other.
            /// </summary>
            public void ActivationSkip()
            {
                SkipButtonParts.Enable();
                CompletedText.gameObject.SetActive(false);
            }
            public void DeactivationSkip()
            {
                SkipButtonParts.Disable();
                CompletedText.gameObject.SetActive(true);
            }

            public void Fade()
            {
                fader.Fade();
            }

            public void White()
            {
                fader.White();
            }
        }

        [Serializable]
        public class UI_skipButtonParts
        {
            public Button SkipButton;
            public Text SkipText;
            public Text SkipPrice;
            public Image SkipImage;
            public Text SkipTimer;

            /// <summary>
            /// Hides or shows all five skip widgets together.
            /// </summary>
            public void Disable()
            {
                SkipText.gameObject.SetActive(false);
                SkipButton.gameObject.SetActive(false);
                SkipPrice.gameObject.SetActive(false);
                SkipImage.gameObject.SetActive(false);
                SkipTimer.gameObject.SetActive(false);
            }

            public void Enable()
            {
                SkipText.gameObject.SetActive(true);
                SkipButton.gameObject.SetActive(true);
                SkipPrice.gameObject.SetActive(true);
                SkipImage.gameObject.SetActive(true);
                SkipTimer.gameObject.SetActive(true);
            }
        }
        public ParthnershipFrame[] T_ParthnershipFrame;

        /// <summary>
        /// A reward SubIndex of 1 loads the Gold sprite, and any other value loads Silver.
        /// Resources.Load returns null when the path is not found.
        /// </summary>
        private Sprite LoadMoneySprite(int subIndex)
        {
            switch (subIndex)
            {
                case 1: return Resources.Load<Sprite>("UI/MoneyReward/Gold");
                default: return Resources.Load<Sprite>("UI/MoneyReward/Silver");
            }
        }

        /// <summary>
        /// Fills the frame for quest numberQuest. Each frame first gets a default look (gray,
        /// completed image on, skip hidden), then the branch that matches its position against
        /// TempPlayerDB's currentQuest overrides it. The branch for the next quest during a delay
        /// must come before the generic later-quest branch, or the skip button would never be
        /// shown.
        /// </summary>
        public void ConstructFrame(ParthnershipFrame frame, int numberQuest)
        {
            var currentSeason = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason];
            // Subtracts one from CurrentLeague, so the league number is read as one-based here.
            var questStruct = currentSeason.League[TournamentController.Instance.CurrentLeague - 1].RandomQuestChain[0].QuestChain[numberQuest];
            var quest = TournamentQuestController.Instance;

            frame.Briefing.text = string.Format(Localizator.Get("quest_goal"), questStruct.Condition.Value);
            // Only the first reward of the quest is shown.
            frame.rewardImage.sprite = LoadMoneySprite(questStruct.Reward[0].SubIndex);
            frame.CompletedImage.gameObject.SetActive(true);
            frame.Frame.color = Color.gray;
            frame.Briefing.color = Color.gray;
            frame.rewardText.text = questStruct.Reward[0].Value.ToString();
            frame.DeactivationSkip();

            if (numberQuest == TempPlayerDB.Instance.currentQuest)
            {
                // While the chain waits for a refresh or for the delay before the next quest, the
                // current frame shows as finished, with no progress numbers.
                if (quest.State == QuestState.QUESTS_IS_REFRESH || quest.State == QuestState.QUEST_IN_DELAY)
                {
                    // With empty arguments only the template's separator can remain, and trimming
                    // slashes removes it. A "{0}/{1}" template, for example, gives "/" and then an
                    // empty string.
                    frame.CompletedText.text = completeResult(string.Empty, string.Empty, true);
                    frame.CompletedImage.gameObject.SetActive(true);

                    frame.DownFrame.color = ColorConverter.HexToColor("1265B2FF");
                    frame.Fade();
                }
                else
                {
                    frame.CompletedText.text = completeResult(ProfileData.Instance.PlayerData.QuestData.subQuest.ToString(), questStruct.Condition.Value.ToString(), true);
                    frame.CompletedImage.gameObject.SetActive(false);
                    frame.DownFrame.color = ColorConverter.HexToColor("FFFFFFFF");
                    frame.White();
                }
                // The fill is progress over target: a target of 5 and progress of 2 give 1/5 × 2 =
                // 0.4.
                frame.ProgressQuestImage.fillAmount = Filling(questStruct.Condition.Value) * ProfileData.Instance.PlayerData.QuestData.subQuest;

                Debug.Log(Filling(questStruct.Condition.Value) * ProfileData.Instance.PlayerData.QuestData.subQuest);
                frame.Briefing.color = Color.white;
            }
            else if (numberQuest < TempPlayerDB.Instance.currentQuest)//quest complete
            {
                frame.DownFrame.color = ColorConverter.HexToColor("1265B2FF");
                // Completed quests show the count template with empty arguments and slashes
                // trimmed, over a full bar.
                frame.CompletedText.text = string.Format(Localizator.Get("season_quest_count_to_goal"), string.Empty, string.Empty).Trim(new char[] { '/' });
                frame.ProgressQuestImage.fillAmount = 1;
                frame.Briefing.color = Color.white;
                frame.CompletedImage.gameObject.SetActive(true);
                frame.Fade();
            }
            else if (numberQuest == TempPlayerDB.Instance.currentQuest + 1 && TournamentQuestController.Instance.State == QuestState.QUEST_IN_DELAY)//next quest button
            {
                // During a delay, the next quest shows its skip button with that quest's access
                // price and an empty bar.
                frame.ActivationSkip();
                frame.DownFrame.color = ColorConverter.HexToColor("D69105FF");
                frame.SkipButtonParts.SkipPrice.text = TournamentManager.Instance.DB.Seasons[TournamentManager.Instance.DB.LoadedSeason].League[TournamentController.Instance.leagueIndex].RandomQuestChain[0].QuestChain[TempPlayerDB.Instance.currentQuest + 1].PriceOfAccess.PriceCount.ToString();
                frame.Briefing.color = Color.white;
                frame.CompletedImage.gameObject.SetActive(false);
                frame.White();
                frame.ProgressQuestImage.fillAmount = 0;
            }
            else if (numberQuest > TempPlayerDB.Instance.currentQuest)
            {
                frame.CompletedImage.gameObject.SetActive(false);
                frame.DownFrame.color = ColorConverter.HexToColor("FFFFFFFF");
                frame.Frame.color = Color.gray;
                frame.Briefing.color = Color.white;
                // Later quests show a localized hint built from their zero-based index.
                frame.CompletedText.text = string.Format(Localizator.Get("season_quest_next_trigger"), numberQuest);
                frame.ProgressQuestImage.fillAmount = 0;
                frame.Fade();
            }
            Debug.Log(TournamentQuestController.Instance.State);
        }

        /// <summary>
        /// Trim strips slashes only at the ends, so "3/5" stays intact while a bare "/" disappears.
        /// </summary>
        private string completeResult(string current, string max, bool IsTrimSlash)
        {
            if (IsTrimSlash)
            {
                return string.Format(Localizator.Get("season_quest_count_to_goal"), current, max).Trim(new char[] { '/' });
            }

            return string.Format(Localizator.Get("season_quest_count_to_goal"), current, max);
        }

        float Filling(int maxValue)
        {
            return 1f / maxValue;
        }
    }
}
