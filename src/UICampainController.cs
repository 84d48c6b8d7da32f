/*
 * Drives the campaign chapter screen. On enable, it picks the first chapter whose last quest has
 * not earned its first cup, then builds that chapter's background, layout and one quest button per
 * quest. Clicking a quest button fills a briefing popup with its cups, rewards, track and minimap,
 * and the popup's Ok button spends fuel and starts loading the race. The chapter index lives in
 * CampainManager.Instance, so Prev/Next, Init and every click handler read the same value.
 * Progress comes from ProfileData and quest definitions from GameData, indexed in parallel by
 * chapter and quest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICampainController : MonoBehaviour, ILoadPrefab
{
    private int RestartQuest = 0;
    #region Fields
    /// <summary>
    /// Its Transformer coroutine is started on every enable.
    /// </summary>
    public MenuMaskTransformer MaskTransformer;

    public Image MaskImage;
    /// <summary>
    /// Per-chapter anchored positions for the quest slots. InitDummys reads entry 0 or 1 depending
    /// on the chapter, and EditorAddVectorDummys appends entries.
    /// </summary>
    public Sprite[] TraceImages;

    public ImageForQuest ImageForQuest;

    [SerializeField]
    private Sprite TimeRaceImage;
    [SerializeField]
    private Sprite DriftRaceImage;

    public Sprite[] moneys;

    public Image Background;

    public Button Back;

    public Button Prev;
    public Button Next;

    public Text Chapter;
    public Text NameChapter;

    public QuestPanel QuestPanel;
    public QuestPopUp QuestPopUp;

    public Scheme[] Scheme = new Scheme[5];
    #endregion

    #region Properties
    /// <summary>
    /// Reads and writes the chapter index held by CampainManager.Instance rather than a local
    /// field, so the selection survives this component being disabled and rebuilt.
    /// </summary>
    public int currentChapter
    {
        get
        {
            return CampainManager.Instance.CurrentChapter;
        }
        set
        {
            CampainManager.Instance.CurrentChapter = value;
        }
    }
    #endregion

    public GameObject LoadedObject(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    #region Unity Methods
    /// <summary>
    /// InitCurrentChapter must run before Init, because Init and the layout read currentChapter.
    /// Listeners are removed before being added so that repeated enables do not stack duplicate
    /// handlers on Prev and Next.
    /// </summary>
    void OnEnable()
    {
        InitCurrentChapter();
        StartCoroutine(MaskTransformer.Transformer());
        Init();
        Prev.onClick.RemoveAllListeners();
        Prev.onClick.AddListener(PrevChapter);

        Next.onClick.RemoveAllListeners();
        Next.onClick.AddListener(NextChapter);
    }

    void OnDestroy()
    {
        Prev.onClick.RemoveAllListeners();
        Next.onClick.RemoveAllListeners();
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Walks the chapters while the last quest of each has its first cup (ApplyRewarded[0]) earned.
    /// It stops at the first unfinished chapter, and never goes past the final chapter index.
    /// Example: with 4 chapters where only chapter 0's last quest is won, i stops at 1.
    /// </summary>
    private void InitCurrentChapter()
    {
        int i = 0;

        while (i < ProfileData.Instance.PlayerData.CarrerProgress.Chapters.Length - 1) 
        {
            if (ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData[ProfileData.Instance.PlayerData.CarrerProgress.Chapters[i].QuestData.Length - 1].ApplyRewarded[0])
            {
                i++;
            }
            else
            {
                break;
            }
        }
        currentChapter = i;
        Debug.Log(i + " CurrentChapter");
    }

    /// <summary>
    /// Rebuilds the whole chapter view for currentChapter. NextChapter and PrevChapter call it
    /// again after changing the index, and QuestButton destroys the previous buttons in each slot.
    /// </summary>
    private void Init()
    {
        CampainManager.Instance.IsACampain = true;
        InitBackButton();
        InitArrowButtons();

        #region BackGround
        InitDummys();
        #endregion

        #region QuestPanel
        var prefab = LoadedObject("UI/CampainQuest[Button]");

        // One button per quest defined in GameData for this chapter. Quest i is placed in
        // QuestPanel.dummy[i], so the slot count must cover the quest count.
        for (int i = 0; i < GameData.Instance.GameDataBase.ChaptersCampain[currentChapter].QuestCampain.Length; i++)
        {
            var challengeButtonGameObject = QuestButton(prefab, i);

            var challengeButton = challengeButtonGameObject.GetComponent<Button>();
            // InitQuestButton marks the button as the next quest to play when it is unlocked but
            // its first cup is not yet earned. That button gets the ActiveOverImage highlight.
            if (InitQuestButton(i, challengeButton))
            {
                challengeButton.image.sprite = ImageForQuest.ActiveOverImage;
            }
            else
                challengeButton.image.sprite = ImageForQuest.DefaultImage;


            challengeButtonGameObject.gameObject.SetActive(true);

            // When IsNextBool is set, the popup for CurrentQuest is opened automatically once, by
            // simulating its click. The flag is then cleared so later rebuilds do not reopen it.
            if (CampainManager.Instance.IsNextBool)
                if (i == CampainManager.Instance.CurrentQuest)
                {
                    challengeButton.onClick.Invoke();
                    CampainManager.Instance.IsNextBool = false;
                }
        }
        #endregion

        #region MapImage
        // Chapter numbers are shown 1-based. For example, index 2 displays chapter 3 and looks up
        // the key "campain_name_chapter_3".
        int j = currentChapter + 1;
        Chapter.text = Localizator.Get("campain_chapter") + j;
        NameChapter.text = Localizator.Get("campain_name_chapter_" + j);
        #endregion
    }

    /// <summary>
    /// Chapters 0, 2 and 4 share layout 0 (the bg0/bga0/cp0 sprites and Scheme[0] slot positions).
    /// Chapters 1 and 3 use layout 1, with the panel shifted 70 units left. Any other index leaves
    /// whatever layout was applied before.
    /// </summary>
    private void InitDummys()
    {
        switch (currentChapter)
        {
            case 0:
            case 2:
            case 4:
                {
                    QuestPanel.Panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

                    Background.sprite = Resources.Load<Sprite>("Campain/bg" + 0);
                    MaskImage.sprite = Resources.Load<Sprite>("Campain/bga" + 0);

                    QuestPanel.Panel.GetComponent<Image>().sprite = Resources.Load<Sprite>("Campain/cp" + 0);

                    for (int i = 0; i < QuestPanel.dummy.Length; i++)
                    {
                        QuestPanel.dummy[i].anchoredPosition = Scheme[0].dummy[i];
                    }

                    break;
                }
            case 1:
            case 3:
                {
                    QuestPanel.Panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-70f, 0);

                    Background.sprite = Resources.Load<Sprite>("Campain/bg" + 1);
                    MaskImage.sprite = Resources.Load<Sprite>("Campain/bga" + 1);

                    QuestPanel.Panel.GetComponent<Image>().sprite = Resources.Load<Sprite>("Campain/cp" + 1);

                    for (int i = 0; i < QuestPanel.dummy.Length; i++)
                    {
                        QuestPanel.dummy[i].anchoredPosition = Scheme[1].dummy[i];
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Creates and dresses one quest button in slot index. It clears the slot, sets the cup icon,
    /// dims the button if locked, and sets either a car icon or a race-type icon from the quest's
    /// type and rewards.
    /// </summary>
    private GameObject QuestButton(GameObject prefab, int index)
    {
        var button = Instantiate(prefab).GetComponent<Button>();

        var quest = GameData.Instance.GameDataBase.ChaptersCampain[currentChapter].QuestCampain[index];

        var traceImage = button.transform.GetChild(0).GetComponent<Image>();
        var carImage = button.transform.GetChild(1).GetComponent<RawImage>();
        var cupImage = button.transform.GetChild(2).GetComponent<Image>();

        #region Destroy Old Button
        for (int i = 0; i < QuestPanel.dummy[index].transform.childCount; i++)
        {
            Destroy(QuestPanel.dummy[index].transform.GetChild(0).gameObject);
        }
        #endregion

        // The false argument keeps the prefab's local layout instead of preserving its world
        // position under the new parent.
        button.transform.SetParent(QuestPanel.dummy[index], false);

        #region Initialize Button Image
        // Cups are checked in ascending order and each earned one overwrites the sprite, so the
        // icon shown is the highest earned cup. If no cup is earned, the cup image is left as the
        // prefab has it.
        for (int i = 0; i < 3; i++)
        {
            if (ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[index].ApplyRewarded[i])
            {
                switch (i)
                {
                    case 0:
                        {
                            cupImage.sprite = QuestPopUp.Cups[i].cupsImage.sprite;
                            cupImage.gameObject.SetActive(true);
                            break;
                        }
                    case 1:
                        {
                            cupImage.sprite = QuestPopUp.Cups[i].cupsImage.sprite;
                            cupImage.gameObject.SetActive(true);
                            break;
                        }
                    case 2:
                        {
                            cupImage.sprite = QuestPopUp.Cups[i].cupsImage.sprite;
                            cupImage.gameObject.SetActive(true);
                            break;
                        }
                }
            }
        }
        #endregion

        // Locked quests become non-interactable, and their cup, car and trace images are drawn at
        // 30% opacity.
        if (QuestInteract(index))
        {
            button.interactable = true;
        }
        else
        {
            button.interactable = false;
            Color color = Color.white;
            color.a = .3f;
            cupImage.color = color;
            carImage.color = color;
            traceImage.color = color;
        }

        Debug.Log(quest.Type);
        switch (quest.Type)
        {
            // For a drift quest, the first reward that unlocks a car wins: the car's icon is
            // shown, the button is scaled to 1.2 and the method returns at once. Rewards checked
            // before it may already have switched on the drift icon. With no unlock reward, only
            // the drift icon appears, at 0.7 scale.
            case TypeGame.DRIFT:
                {
                    foreach (var cup in quest.Cups)
                    {
                        foreach (var reward in cup.Reward)
                        {
                            if (reward.Type == GiftType.Unlockcar)
                            {
                                carImage.gameObject.SetActive(true);
                                carImage.texture = Resources.Load<Texture>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(reward.SubIndex).NameId);
                                button.transform.localScale = Vector3.one * 1.2f;
                                return button.gameObject;
                            }
                            else
                            {
                                traceImage.gameObject.SetActive(true);
                                traceImage.sprite = DriftRaceImage;
                                traceImage.transform.localScale = Vector3.one * 0.7f;
                            }
                        }
                    }
                    return button.gameObject;
                }
            case TypeGame.TIME:
                {
                    traceImage.gameObject.SetActive(true);
                    traceImage.sprite = TimeRaceImage;
                    traceImage.transform.localScale = Vector3.one * 0.7f;
                    return button.gameObject;
                }
            default:
                return button.gameObject;
        }
    }
    #endregion

    #region Methods

    private void InitBackButton()
    {
        Back.onClick.RemoveAllListeners();
        Back.onClick.AddListener(onClick_BackButton);
    }

    /// <summary>
    /// Leaves campaign mode by clearing IsACampain and reusing UIPanelController's own Back button
    /// handler. It also restores the top panel and drops the controller's reference to this panel.
    /// </summary>
    public void onClick_BackButton()
    {
        CampainManager.Instance.IsACampain = false;
        UIPanelController.Instance.Back.onClick.Invoke();
        UIPanelController.Instance.TopPanel.gameObject.SetActive(true);
        UIPanelController.Instance._CampainPanel = null;
    }

    private void InitArrowButtons()
    {
        // Prev is enabled only above chapter 0, and Next only below the last chapter defined in
        // GameData.
        Prev.interactable = currentChapter > 0;
        Next.interactable = currentChapter < GameData.Instance.GameDataBase.ChaptersCampain.Length - 1;
        if (Prev.interactable)
        {
            Prev.interactable = true;
        }

        if (Next.interactable)
        {
            Next.interactable = true;
        }
    }

    /// <summary>
    /// Bounds-checked here as well, since the handler can be invoked even when the arrow is shown
    /// as non-interactable.
    /// </summary>
    public void NextChapter()
    {
        if (currentChapter < GameData.Instance.GameDataBase.ChaptersCampain.Length - 1)
        {
            currentChapter = currentChapter + 1;
            Init();
        }
    }

    public void PrevChapter()
    {
        if (currentChapter > 0)
        {
            currentChapter = currentChapter - 1;
            Init();
        }
    }

    /// <summary>
    /// Adds the click handler, capturing buttonIndex by value for each button. It returns true only
    /// for an interactable quest whose first cup is still unearned.
    /// </summary>
    private bool InitQuestButton(int buttonIndex, Button buttonQuest)
    {
        buttonQuest.onClick.AddListener(() => onClick_QuestButton(buttonIndex));

        if (buttonQuest.interactable && !ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[buttonIndex].ApplyRewarded[0])
            return true;

        return false;
    }

    /// <summary>
    /// Unlock rule: quest 0 of chapter 0 is always open. Any other quest opens when the previous
    /// quest in the same chapter has its first cup earned. Quest 0 of a later chapter opens when
    /// the last quest of the previous chapter has its first cup earned.
    /// </summary>
    private bool QuestInteract(int index)
    {
        if (currentChapter == 0)
        {
            if (index == 0)
                return true;
            else
                return ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[index - 1].ApplyRewarded[0];
        }
        else
        {
            if (index == 0)
                return ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter - 1].
                    QuestData[ProfileData.Instance.PlayerData.CarrerProgress.
                    Chapters[currentChapter - 1].QuestData.Length - 1]
                    .ApplyRewarded[0];
            else
                return ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[index - 1].ApplyRewarded[0];
        }
    }

    /// <summary>
    /// Records the chosen quest in CampainManager, then fills the popup from GameData and the
    /// player's earned cups. This includes the name, track, slider, per-cup rewards and briefing
    /// text.
    /// </summary>
    private void onClick_QuestButton(int buttonIndex)
    {
        CampainManager.Instance.CurrentQuest = buttonIndex;

        var dataBase = GameData.Instance.GameDataBase;

        QuestPopUp.Background.SetActive(true);

        QuestPopUp.NameQuest.text = GetQuestName(currentChapter, buttonIndex);
        QuestPopUp.TextTrace.text = Localizator.Get(dataBase.GetTraceById(GetTraceId(currentChapter, buttonIndex)).Name);

        // The slider range runs from 0 to the third cup's score, so cup index 2 must exist in
        // every quest.
        QuestPopUp.RewardSlider.maxValue = dataBase.ChaptersCampain[currentChapter].QuestCampain[buttonIndex].Cups[2].ScoreToWin;
        QuestPopUp.RewardSlider.minValue = 0;
        QuestPopUp.RewardSlider.value = QuestPopUp.RewardSlider.minValue;

        for (int i = 0; i < QuestPopUp.Cups.Length; i++)
        {
            // QuestPopUp.Cups, the reward arrays and Takens are indexed in parallel with the
            // quest's cup list by i.
            var cup = dataBase.ChaptersCampain[currentChapter].QuestCampain[buttonIndex].Cups[i];

            QuestPopUp.Cups[i].cupsText.text = cup.ScoreToWin.ToString();

            foreach (var item in cup.Reward)
            {
                // A money reward shows the sprite moneys[SubIndex] and its amount. An experience
                // reward only sets the XP label. A car unlock swaps the sprite image for the car's
                // icon texture.
                if (item.Type == GiftType.Money)
                {
                    QuestPopUp.RewardImage[i].gameObject.SetActive(true);
                    QuestPopUp.RewardRawImage[i].gameObject.SetActive(false);
                    QuestPopUp.RewardImage[i].sprite = moneys[item.SubIndex];
                    QuestPopUp.RewardText[i].text = item.Value.ToString();
                }
                else if (item.Type == GiftType.Exp)
                {
                    QuestPopUp.RewardExpText[i].text = "XP " + item.Value.ToString();
                }
                else if (item.Type == GiftType.Unlockcar)
                {
                    QuestPopUp.RewardImage[i].gameObject.SetActive(false);
                    QuestPopUp.RewardRawImage[i].gameObject.SetActive(true);
                    QuestPopUp.RewardRawImage[i].texture = Resources.Load<Texture>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(item.SubIndex).NameId);
                    QuestPopUp.RewardText[i].text = Localizator.Get("unlockCar");
                }
            }
            Color color = Color.white;
            color.a = .3f;
            // Unearned cups and their reward images are dimmed to 30% and their taken marker is
            // hidden. Earned ones are drawn at full color with the marker shown.
            if (!ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[buttonIndex].ApplyRewarded[i])
            {
                Debug.Log(buttonIndex + ":buttonIndex " + i + ":cups");
                QuestPopUp.Cups[i].cupsImage.color = color;
                QuestPopUp.Takens[i].SetActive(false);
                foreach (var item in cup.Reward)
                {
                    if (item.Type != GiftType.Unlockcar)
                    {
                        QuestPopUp.RewardImage[i].color = color;
                    }
                    else
                    {
                        QuestPopUp.RewardRawImage[i].color = color;
                    }
                }
            }
            else
            {
                foreach (var item in cup.Reward)
                {
                    QuestPopUp.Cups[i].cupsImage.color = Color.white;

                    if (item.Type != GiftType.Unlockcar)
                    {
                        QuestPopUp.RewardImage[i].color = Color.white;
                    }
                    else
                    {
                        QuestPopUp.RewardRawImage[i].color = Color.white;
                    }
                }

                // The slider fills in thirds, and the loop runs upward, so it ends at the highest
                // earned cup. Example: maxValue 900 with cups 0 and 1 earned gives 300, then 600.
                QuestPopUp.RewardSlider.value = (QuestPopUp.RewardSlider.maxValue / 3) * (i + 1);

                QuestPopUp.Takens[i].SetActive(true);
            }
            Debug.Log(i);

            var quest = GameData.Instance.GameDataBase.ChaptersCampain[currentChapter].QuestCampain[buttonIndex];
            switch (quest.Type)
            {
                case TypeGame.DRIFT:
                    {
                        QuestPopUp.Briefing.text = Localizator.Get("campain_drift");
                        break;
                    }
                case TypeGame.TIME:
                    {
                        QuestPopUp.Briefing.text = Localizator.Get("campain_time");
                        break;
                    }
            }

            // The chapter navigation and quest panel are hidden while the popup is open.
            // onClick_CancelButton turns them back on.
            Prev.gameObject.SetActive(false);
            Next.gameObject.SetActive(false);
            QuestPanel.Panel.SetActive(false);
            Chapter.gameObject.SetActive(false);
            NameChapter.gameObject.SetActive(false);
        }
        QuestPopUp.ImageTrace.sprite = Resources.Load<Sprite>("Campain/MapsCareer" + GetTraceId(currentChapter, buttonIndex));

        // Track ids are paired onto minimaps: 1–2 use map 1, 3–4 map 2, 5–6 map 3, and 7–8 map 4.
        // For example, track 5 loads "Minimaps/3". Any other id leaves the previous minimap sprite
        // in place.
        switch (GetTraceId(currentChapter, buttonIndex))
        {
            case 1:
            case 2:
                QuestPopUp.ImageMap.sprite = Resources.Load<Sprite>("Minimaps/1");
                break;
                
            case 3:
            case 4:
                QuestPopUp.ImageMap.sprite = Resources.Load<Sprite>("Minimaps/2");
                break;
                
            case 5:
            case 6:
                QuestPopUp.ImageMap.sprite = Resources.Load<Sprite>("Minimaps/3");
                break;
            
            case 7:
            case 8:
                QuestPopUp.ImageMap.sprite = Resources.Load<Sprite>("Minimaps/4");
                break;
        }

        // A quest whose first cup is already earned is flagged as a replay of a completed quest in
        // CampainManager.
        if (ProfileData.Instance.PlayerData.CarrerProgress.Chapters[currentChapter].QuestData[buttonIndex].ApplyRewarded[0])
        {
            CampainManager.Instance.IsRestartCompleteQuest = true;
        }
        else
            CampainManager.Instance.IsRestartCompleteQuest = false;

        // The popup buttons are shared by every quest, so old listeners are cleared before binding
        // ones that capture this buttonIndex.
        QuestPopUp.Ok.onClick.RemoveAllListeners();
        QuestPopUp.Ok.onClick.AddListener(() => onClick_OkButton(buttonIndex));
        QuestPopUp.Back.onClick.RemoveAllListeners();
        QuestPopUp.Back.onClick.AddListener(() => onClick_CancelButton());
    }

    /// <summary>
    /// Starting a race requires at least one fuel and spends exactly one. The time limit and game
    /// type go to Regulation, the track and play mode to GameManager, and then the loader starts
    /// with the track id.
    /// </summary>
    private void onClick_OkButton(int buttonIndex)
    {
        if (!checkFuel())
            return;

        ProfileData.Instance.PlayerData.SpendFuel(1);

        Regulation.Instance.MaxTime = GetTimes(currentChapter,buttonIndex);
        Regulation.Instance.SetTypeGame(GetTypeGame(currentChapter, buttonIndex));

        int traceId = GetTraceId(currentChapter, buttonIndex);
        int typeGame = GetTypeGame(currentChapter, buttonIndex);

        Singleton<GameManager>.Instance.CurrentTraceId = traceId;
        // A game type value of 0 maps to TimeAttack, and every other value maps to Drift.
        Singleton<GameManager>.Instance.SetTypePlay(typeGame == 0 ? TypePlay.TimeAttack : TypePlay.Drift);

        Loader.Instance.startLoading(traceId);
    }

    private void onClick_CancelButton()
    {
        QuestPopUp.Background.SetActive(false);

        Prev.gameObject.SetActive(true);
        Next.gameObject.SetActive(true);
        QuestPanel.Panel.SetActive(true);
        Chapter.gameObject.SetActive(true);
        NameChapter.gameObject.SetActive(true);
    }

    /// <summary>
    /// With no fuel, this backs out through UIPanelController's Back button and shows the fuel
    /// panel instead of starting the race.
    /// </summary>
    private bool checkFuel()
    {
        if (ProfileData.Instance.PlayerData.FuelCount > 0)
            return true;
        else
        {
            UIPanelController.Instance.Back.onClick.Invoke();
            FuelPanel.Show();
            return false;
        }
    }

    private string GetBriefing(int chapterIndex, int questIndex)
    {
        return GameData.Instance.GameDataBase.ChaptersCampain[chapterIndex].QuestCampain[questIndex].Briefing;
    }

    private string GetQuestName(int chapterIndex, int questIndex)
    {
        // Builds a 1-based label. For example, chapter index 0 and quest index 2 give the
        // localized mission word followed by " 1-3".
        return Localizator.Get("campain_mission") + " " + (chapterIndex + 1) + "-" + (questIndex + 1);
    }

    /// <summary>
    /// The quest's SceneId serves as the track id for the trace name, the map sprites and the
    /// loader.
    /// </summary>
    private int GetTraceId(int chapterIndex, int questIndex)
    {
        return GameData.Instance.GameDataBase.ChaptersCampain[chapterIndex].QuestCampain[questIndex].SceneId;
    }

    private int GetLaps(int chapterIndex, int questIndex)
    {
        return GameData.Instance.GameDataBase.ChaptersCampain[chapterIndex].QuestCampain[questIndex].Laps;
    }

    private Times GetTimes(int chapterIndex, int questIndex)
    {
        return GameData.Instance.GameDataBase.ChaptersCampain[chapterIndex].QuestCampain[questIndex].MaxTime;
    }

    private int GetTypeGame(int chapterIndex, int questIndex)
    {
        return (int)GameData.Instance.GameDataBase.ChaptersCampain[chapterIndex].QuestCampain[questIndex].Type;
    }
    #endregion

    /// <summary>
    /// Editor helper. It grows Scheme by one entry, copies the existing entries over, and stores
    /// the current anchored positions of the first 12 quest slots in the new last entry.
    /// QuestPanel.dummy must therefore hold at least 12 slots.
    /// </summary>
    public void EditorAddVectorDummys()
    {
        var lenth = Scheme.Length;

        var cash = Scheme;

        Scheme = new Scheme[lenth + 1];

        for (int i = 0; i < cash.Length; i++)
        {
            Scheme[i] = cash[i];
        }

        Scheme[cash.Length].dummy = new Vector2[12];
        for (int i = 0; i < Scheme[cash.Length].dummy.Length; i++)
        {
            Scheme[cash.Length].dummy[i] = QuestPanel.dummy[i].anchoredPosition;
        } 
    }

    /// <summary>
    /// Editor helper that places one fresh quest button prefab at the local origin of every slot,
    /// so the layout can be previewed.
    /// </summary>
    public void EditorAddQuest()
    {
        var prefab = LoadedObject("UI/CampainQuest[Button]");

        for (int i = 0; i < QuestPanel.dummy.Length; i++)
        {
            var gameObject = Instantiate(prefab);

            gameObject.transform.SetParent(QuestPanel.dummy[i], false);
            gameObject.transform.localPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Editor helper that immediately destroys the first child of every slot. Each slot must have
    /// at least one child.
    /// </summary>
    public void EditorRemoveQuest()
    {
        for (int i = 0; i < QuestPanel.dummy.Length; i++)
        {
            DestroyImmediate(QuestPanel.dummy[i].transform.GetChild(0).gameObject);
        }
    }
}
