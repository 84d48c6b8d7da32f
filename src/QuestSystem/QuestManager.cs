/*
 * Runs a numbered tutorial whose position is GameManager.Instance.CurrentTutorial.
 * InitializeTutorial shows the first briefing line of the matching TutorialQuests entry and hands
 * off to one handler. Steps 0 and 1 are driving traces, and steps 2 to 12 walk through garage
 * screens. Each garage handler raises one control above the briefing overlay with
 * InteractButtonDestroyed and parks the AnimCircle highlight on that control's "dummy" child. It
 * then attaches a click handler that undoes this, increments CurrentTutorial and starts a
 * GarageInit coroutine, which calls InitializeTutorial again for the next step. Trace steps
 * instead end through TutorialUltimatum, CompleteTutorial or RestartTutorial.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace QuestSystem
{
    /// <summary>
    /// Scene component acting as the tutorial driver. Its handlers share the briefing panel, the
    /// highlight circle and several cached UI singletons across steps.
    /// </summary>
    public class QuestManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it holds the most recently awakened instance. OnEnable goes
        /// through it rather than through this.
        /// </summary>
        [SerializeField]
        public static QuestManager Instance;

        /// <summary>
        /// Besides its widgets, the panel's Briefing text acts as step state. Every handler
        /// compares it with the localized briefing lines of the current quest.
        /// </summary>
        [SerializeField] public QuestBriefing QuestBriefPanel;

        /// <summary>
        /// Steps 4, 6 and 8 clear this flag, and the parameterless GarageInit loops every frame
        /// until it is true. Nothing in this class sets it to true, so the steps that wait on it
        /// continue only once it is set from outside.
        /// </summary>
        public bool IsReadyTutorial;
        private bool _isClick;

        /// <summary>
        /// The two counters are filled lazily from their singletons just before first use. Each
        /// method that touches them repeats the null check, so any of them can run first.
        /// </summary>
        private UITimeCounter _timeCounter;

        private ScoreCounter _scoreCounter;
        
        /// <summary>
        /// Its ActiveFihishParticles call receives the current step index, so each trace step gets
        /// its own finish effect.
        /// </summary>
        public ParticleTraceManager ParticleManager;

        /// <summary>
        /// Parent of the AutoStore button, recorded in step 2 or lazily in steps 5 and 7. Steps 8
        /// and 9 put the Go button back under it, so it must be set before those steps run.
        /// </summary>
        private Transform _mainLayout;
        private AutoStoreUIController _autoStoreUiController;

        /// <summary>
        /// Reading and writing use different stores. The getter asks GameManager.Instance, while
        /// the setter writes the string "true" or "false" under the PlayerPrefs key
        /// "ActiveTutorial". A value read back through this property therefore comes from
        /// GameManager, not from the key written here.
        /// </summary>
        public bool IsActiveTutorial
        {
            get { return GameManager.Instance.IsActiveTutorial; }
            set { PlayerPrefs.SetString("ActiveTutorial", value ? "true" : "false"); }
        }

        /// <summary>
        /// True only while the tutorial is active and the current step is 0 or 1, the two driving
        /// steps. For example, step 2 with an active tutorial gives false.
        /// </summary>
        public bool IsTraceTutorial
        {
            get
            {
                return (IsActiveTutorial && GameManager.Instance.CurrentTutorial == 0 ||
                        IsActiveTutorial && GameManager.Instance.CurrentTutorial == 1);
            }
        }

        /// <summary>
        /// Registers this instance before its OnEnable runs, which OnEnable depends on because it
        /// reads Instance.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            Animator animator = QuestBriefPanel.Panel.GetComponent<Animator>();
        }

        /// <summary>
        /// Chooses whether to start the tutorial when the object is enabled. It returns quietly
        /// while the game data, its database or the tutorial quest list is still null.
        /// </summary>
        private void OnEnable()
        {
            if (GameData.Instance == null || GameData.Instance.GameDataBase == null)
            {
                return;
            }

            if (GameData.Instance.GameDataBase.TutorialQuests == null)
            {
                return;
            }

            // The trace branch is checked first, so a non-trace step in the "My_" scene starts
            // nothing here. The car comes from quest 0 even when the current step is 1.
            if (Instance.IsTraceTutorial && SceneManager.GetActiveScene().name == "My_")
            {
                GameManager.Instance.SetInitCar(GameData.Instance.GameDataBase.TutorialQuests[0].CarId);
                Instance.InitializeTutorial();
            }
            else if (Instance.IsActiveTutorial && SceneManager.GetActiveScene().name == "showroom_test")
            {
                Instance.InitializeTutorial();
            }
        }

        /// <summary>
        /// Swaps the shared waypoint container over to a sub-range of its children and moves its
        /// spawn point onto dummySpawn. The old waypoints are switched off, and only the chosen
        /// children are re-enabled and listed.
        /// </summary>
        public void RCC_TraceInit(int min, int max, Transform dummySpawn)
        {
            RCC_AIWaypointsContainer rccTrace = RCC_AIWaypointsContainer.Instance;

            // The old list is replaced on the next line, so its waypoints must be hidden now or
            // they would stay active without being tracked.
            foreach (Transform trans in rccTrace.waypoints)
            {
                trans.gameObject.SetActive(false);
            }

            rccTrace.waypoints = new System.Collections.Generic.List<Transform>();
            rccTrace.min = min;
            rccTrace.max = max;

            // Counts downward from min to max inclusive, so min must be at least max. For example,
            // min 7 and max 4 add children 7, 6, 5 and 4 in that order. With min 3 and max 5 the
            // body never runs and the list stays empty.
            for (int i = min; i >= max; i--)
            {
                Transform waypoint = rccTrace.transform.GetChild(i);
                waypoint.gameObject.SetActive(true);
                rccTrace.waypoints.Add(waypoint);
            }

            // One race trigger flag per listed waypoint. The new array starts all false.
            rccTrace.TriggersRace = new bool[rccTrace.waypoints.Count];

            // The spawn takes x and z from dummySpawn but keeps its own height. A zero local
            // rotation makes it face the same way as its new parent.
            rccTrace.spawn.SetParent(dummySpawn);
            rccTrace.spawn.position = new Vector3(dummySpawn.position.x, rccTrace.spawn.position.y,
                dummySpawn.position.z);
            rccTrace.spawn.localRotation = Quaternion.Euler(Vector3.zero);
        }

        /// <summary>
        /// Restarts the tutorial at the current step after a short pause. Every call in this class
        /// passes 0, so in practice only the end-of-frame wait happens.
        /// </summary>
        private IEnumerator GarageInit(float time)
        {
            Debug.Log("tutor garage init start wait");
            // Resuming after the frame ends means objects passed to Destroy in the click handler
            // that started this have already been removed before the next step looks up its
            // controls.
            yield return new WaitForEndOfFrame();

            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            } 
            
            Debug.Log("tutor garage init end");
 
            // InitializeTutorial enables the panel's Canvas but does not activate its GameObject,
            // so the panel is switched on here afterwards.
            InitializeTutorial();
            QuestBriefPanel.Panel.SetActive(true);
        }

        /// <summary>
        /// Variant used after steps 5, 7 and 10. It polls IsReadyTutorial once per frame and then
        /// waits two more frames before starting the next step. If the flag is already true, only
        /// those two frames pass.
        /// </summary>
        private IEnumerator GarageInit()
        {
            while (!IsReadyTutorial)
            {
                Debug.Log("tutor wait for isReadyTutor");
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("tutor garage init fixed end");
            yield return new WaitForEndOfFrame();

            yield return new WaitForEndOfFrame();

            InitializeTutorial();
            QuestBriefPanel.Panel.SetActive(true);
        }

        /// <summary>
        /// Places the briefing text and the rider image. A negative x in riderScale mirrors the
        /// image, as step 4 does with (-1, 1, 1).
        /// </summary>
        private void BriefFormer(Vector2 textPosition, Vector2 riderPosition, Vector2 riderScale)
        {
            QuestBriefPanel.TextLine.rectTransform.anchoredPosition = textPosition;
            QuestBriefPanel.Image.rectTransform.anchoredPosition = riderPosition;
            QuestBriefPanel.Image.rectTransform.localScale = riderScale;
        }

        #region Traces

        private void TraceTutorialInit(GameDataBase gdb)
        {
            Debug.Log("TraceTutorialInit");

            QuestBriefPanel.Panel.SetActive(true);
            Debug.Log("TraceTutorialInit  " + GameManager.Instance.CurrentTutorial);

            // InitializeTutorial removes all runtime listeners just before this, so only one
            // advancing listener is registered per start.
            QuestBriefPanel.ButtonActiveQuest.onClick.AddListener(delegate
            {
                // The current line is located by comparing text, so if two briefing lines were
                // identical the first match would decide the position.
                for (int i = 0;
                    i < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length;
                    i++)
                {
                    if (QuestBriefPanel.Briefing.text ==
                        Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[i]))
                    {
                        // On the last line there is no break, but the loop ends anyway because i
                        // is already the final index.
                        if (i == gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length - 1)
                        {
                            QuestBriefPanel.Panel.SetActive(false);

                            // The car stays kinematic, frozen in place, until the final briefing
                            // line is dismissed.
                            GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = false;
                            if (_scoreCounter == null)
                            {
                                _scoreCounter = ScoreCounter.Instance;
                            }

                            if (_timeCounter == null)
                            {
                                _timeCounter = UITimeCounter.Instance;
                            }

                            ParticleManager.ActiveFihishParticles(GameManager.Instance.CurrentTutorial);
                            _timeCounter.TutorialStart();
      
                            
                            // The highlight moves onto the gas button's dummy at 1.2 times size,
                            // and IsAgitate is switched on for the mobile buttons.
                            QuestBriefPanel.AnimCircle.transform.SetParent(RCC_MobileButtons.Instance.GasDummy.transform);
                            QuestBriefPanel.AnimCircle.transform.localPosition = Vector3.zero;
                            QuestBriefPanel.AnimCircle.transform.localScale = Vector3.one * 1.2f;
                            RCC_MobileButtons.Instance.IsAgitate = true;

                        }
                        else
                        {
                            // The break after this is needed, because otherwise the loop would
                            // reach i + 1, match the text just set and advance again within the
                            // same click.
                            QuestBriefPanel.Briefing.text =
                                Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial]
                                    .Briefing[i + 1]);

                            QuestBriefPanel.TextButton.text = Localizator.Get("Brief_Next");

                            // When the line just shown is the last one, the button reads "ok"
                            // instead of "Brief_Next".
                            if (i + 1 == gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length - 1)
                            {
                                QuestBriefPanel.TextButton.text = Localizator.Get("ok");
                            }

                            break;
                        }
                    }
                }
            });
            
            // Sets the starting label. A quest with a single briefing line shows its last line
            // straight away, so the label starts as "ok".
            if (QuestBriefPanel.Briefing.text == Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length-1]))
            {
                QuestBriefPanel.TextButton.text = Localizator.Get("ok");
            }
            else
            {
                QuestBriefPanel.TextButton.text = Localizator.Get("Brief_Next");
            }
        }

        #endregion

        #region GarageAutoStore

        /// <summary>
        /// Step 2, which highlights the AutoStore button. It runs as a coroutine so that the panel
        /// shown on the first line is given one frame before the layout is changed.
        /// </summary>
        private IEnumerator GarageAutoStoreTutorial(GameDataBase gdb)
        {
            QuestBriefPanel.Panel.SetActive(true);
            QuestBriefPanel.ButtonActiveQuest.gameObject.SetActive(false);

            yield return null;

           
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    // The offset is added to the current position, so it builds up if this step
                    // runs more than once.
                    QuestBriefPanel.TextLine.rectTransform.anchoredPosition += new Vector2(0, 100);
                    _mainLayout = UIPanelController.Instance.AutoStore.transform.parent;

                    // Gives the AutoStore button its own sorting Canvas and raycaster, so it draws
                    // and receives clicks above the overlay.
                    InteractButtonDestroyed(true, UIPanelController.Instance.AutoStore.gameObject);

                    var dummy = UIPanelController.Instance.AutoStore.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;
                    QuestBriefPanel.AnimCircle.gameObject.SetActive(true);
                    QuestBriefPanel.ButtonActiveQuest.gameObject.SetActive(false);
                    
                    // The delegate is declared as null first so that the lambda can refer to
                    // itself and unregister on its first call. Later AutoStore clicks then no
                    // longer advance the tutorial.
                    UnityAction onAutoStore = null;
                    onAutoStore = () =>
                    {
                        UIPanelController.Instance.AutoStore.onClick.RemoveListener(onAutoStore);
                        InteractButtonDestroyed(false, UIPanelController.Instance.AutoStore.gameObject);
                        // Disables the Canvas on this manager's own GameObject. The next step's
                        // InitializeTutorial enables the Canvas on QuestBriefPanel.Panel.
                        GetComponent<Canvas>().enabled = false;
                       
                        GameManager.Instance.CurrentCar.gameObject.SetActive(true);
                        GameManager.Instance.CurrentTutorial++;
                        StartCoroutine(GarageInit(0));
                    };
                    UIPanelController.Instance.AutoStore.onClick.AddListener(onAutoStore);
                    break;
                }
            }
        }

        #endregion

        #region GarageAutoPurchase

        /// <summary>
        /// Step 3, which guides the player through getting the first car. The first car tile is
        /// raised, the rent button is pulled into the tutorial layer and restyled as a "buy"
        /// button, and a click grants the rent before advancing.
        /// </summary>
        private void GarageAutoPurchaseTutorial(GameDataBase gdb)
        {
            GameManager.Instance.CurrentCar.gameObject.SetActive(true);

            Debug.Log("3 tutor");
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    _autoStoreUiController = AutoStoreUIController.Instance;

                    // Selects car 1 as the initial car before the store item is shown.
                    GameManager.Instance.SetInitCar(1);

                    BriefFormer(new Vector2(250, 0), new Vector2(-587, 0),
                        Vector3.one);

                    _autoStoreUiController.ScrollView.transform.localPosition += new Vector3(300, 0, 0);

                    ItemPanel uiCar = _autoStoreUiController.ItemCars[0];

                    InteractButtonDestroyed(true, uiCar.gameObject);

                    // Clears the tile's runtime listeners so that clicking it does not open
                    // anything while it is highlighted.
                    uiCar.Panel.onClick.RemoveAllListeners();

                    RentBar.Instance.Full.hideCoin();

                    Button uiRentButton = RentBar.Instance.Full.btn;
                    RectTransform btnRT = uiRentButton.GetComponent<RectTransform>();
                    RectTransform txtRT = uiRentButton.transform.GetChild(0).GetComponent<RectTransform>();

                    // Re-parenting under TempButtons lifts the button out of the rent bar's
                    // layout, so its anchors and size are reset just below.
                    uiRentButton.transform.SetParent(QuestBriefPanel.TempButtons.transform);

                    var dummy = uiRentButton.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    btnRT.localScale = Vector2.one;
                    // Anchors the button to the top-right corner of TempButtons at offset (-90,
                    // -215). The label is anchored to the button's bottom-left corner, and its x
                    // of 75 is half of the 150 button width.
                    btnRT.anchorMax = btnRT.anchorMin = Vector2.one;
                    txtRT.anchorMin = txtRT.anchorMax = Vector2.zero;
                    btnRT.anchoredPosition = new Vector2(-90f, -215f);
                    btnRT.sizeDelta = new Vector2(150f, 28);
                    txtRT.anchoredPosition = new Vector2(75, 15f);
                    txtRT.sizeDelta = new Vector2(150, 16);
                    RentBar.Instance.Full.textPrice = Localizator.Get("buy");

                    QuestBriefPanel.ButtonActiveQuest.gameObject.SetActive(false);
                    
                    uiRentButton.onClick.RemoveAllListeners();
                    uiRentButton.onClick.AddListener(() =>
                    {
                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);
                        // Records a FULL rent with value 0 for the car keyed by the database's
                        // FirstCarId. This is done before the button is destroyed.
                        ProfileData.Instance.PlayerData
                            .CarsFixed[DataBase.PlayerData.GetCarKey(GameData.Instance.GameDataBase.FirstCarId)]
                            .UpdateRentData(RentType.FULL, 0);

                        // The button no longer belongs to the rent bar, so it is destroyed rather
                        // than returned.
                        Destroy(uiRentButton.gameObject);
                        InteractButtonDestroyed(false, uiCar.gameObject);

                        GameManager.Instance.CurrentTutorial++;
                        StartCoroutine(GarageInit(0));


                    });
                    
                    // The return stops the search once the step has been set up, so listeners are
                    // attached only once.
                    return;
                }
            }
        }

        #endregion

        #region GarageBack

        /// <summary>
        /// Step 4, which highlights the Back button with a mirrored rider. ActionBack stays
        /// registered on Back until step 5 removes it.
        /// </summary>
        private void GarageAutoBack(GameDataBase gdb)
        {
            Debug.Log("4 tutor");
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    InteractButtonDestroyed(true, UIPanelController.Instance.Back.gameObject);
                    var dummy = UIPanelController.Instance.Back.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    BriefFormer(Vector2.zero, Vector2.zero,
                        new Vector3(-1, 1, 1));

                    UIPanelController.Instance.Back.onClick.AddListener(ActionBack);
                    // Clearing the flag makes a later parameterless GarageInit wait until it is
                    // set true again.
                    IsReadyTutorial = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Click handler for step 4. It advances, lowers Back again, returns it to a fixed
        /// top-level position and starts the next step after a frame.
        /// </summary>
        private void ActionBack()
        {
            GameManager.Instance.CurrentTutorial++;
            InteractButtonDestroyed(false, UIPanelController.Instance.Back.gameObject);
            QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);
            // Being the last sibling makes Back draw above the other children of its parent.
            UIPanelController.Instance.Back.transform.SetAsLastSibling();
            UIPanelController.Instance.Back.GetComponent<RectTransform>().anchoredPosition = new Vector2(-110.5f, -32f);
            StartCoroutine(GarageInit(0));
        }

        #endregion

        #region GarageTuning

        /// <summary>
        /// Step 5, which highlights the customization button. It does nothing when the panel is
        /// missing or UIPanelController has no instance.
        /// </summary>
        private void GarageTuningOpen(GameDataBase gdb)
        {
            Debug.Log("5 tutor");
            if (QuestBriefPanel == null)
            {
                return;
            }

            if (UIPanelController.Instance != null)
            {
                // Removes step 4's handler so that later Back presses no longer advance the
                // tutorial.
                UIPanelController.Instance.Back.onClick.RemoveListener(ActionBack);

                for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
                {
                    if (QuestBriefPanel.Briefing.text ==
                        Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                    {
                        if (_mainLayout == null)
                        {
                            _mainLayout = UIPanelController.Instance.AutoStore.transform.parent;
                        }

                        InteractButtonDestroyed(true, UIPanelController.Instance.Custom.gameObject);
                        var dummy = UIPanelController.Instance.Custom.transform.Find("dummy");
                        QuestBriefPanel.AnimCircle.SetParent(dummy);
                        QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                        QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                        BriefFormer(new Vector2(300, 0), new Vector2(-587, 0),
                            Vector3.one);

                        UnityAction onCustom = null;
                        // Self-removing handler. After advancing, it dims the quest panel image to
                        // half alpha and waits for IsReadyTutorial before running step 6.
                        onCustom = () =>
                        {
                            UIPanelController.Instance.Custom.onClick.RemoveListener(onCustom);
                            Debug.Log("tutor tuning onclick start");
                            GameManager.Instance.CurrentTutorial++;
                            InteractButtonDestroyed(false, UIPanelController.Instance.Custom.gameObject);
                            QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                            // Color is a struct, so it is copied, changed and assigned back.
                            Color color = QuestBriefPanel.questPanelImage.color;
                            color.a = 0.5f;
                            QuestBriefPanel.questPanelImage.color = color;
                            StartCoroutine(GarageInit());
                            Debug.Log("tutor tuning onclick end");
                        };
                        UIPanelController.Instance.Custom.onClick.AddListener(onCustom);

                        return;
                    }
                }
            }
        }

        #endregion

        #region GarageAddColor

        /// <summary>
        /// Step 6, the paid colour choice. The colour panel is raised and shifted right, the price
        /// panel is moved into the tutorial layer, and both the money and gold buttons are rewired
        /// to the same finish sequence.
        /// </summary>
        private void GarageAddColor(GameDataBase gdb)
        {
            Debug.Log("tutor start garage add color gdb=" + (gdb == null) );
            if (gdb == null)
            {
                return;
            }

            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                Debug.Log("tutor quest find " + j);
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    Debug.Log("tutor quest found " + j);
                    // Puts the Go button last among its siblings so that it draws above them.
                    UIPanelController.Instance.Go.transform.SetAsLastSibling();
                    _customizationUi = CustomizationUI.Instance;

                    InteractButtonDestroyed(true, _customizationUi.PanelColor);

                    _customizationUi.PanelColor.GetComponent<RectTransform>().anchoredPosition +=
                        new Vector2(250f, 0);

                    _customizationUi.PanelPrice.transform.SetParent(QuestBriefPanel.TempButtons.transform);

                    // Only runtime listeners are cleared. This keeps the normal purchase handlers
                    // from running alongside the tutorial ones added below.
                    _customizationUi.moneyButton.onClick.RemoveAllListeners();
                    _customizationUi.goldButton.onClick.RemoveAllListeners();

                    var dummy = _customizationUi.moneyButton.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    // A Transform has one parent, so the highlight is cloned to mark the gold
                    // button at the same time.
                    var goAnimCircle = Instantiate(QuestBriefPanel.AnimCircle.gameObject);
                    var dummyGold = _customizationUi.goldButton.transform.Find("dummy");
                    goAnimCircle.transform.SetParent(dummyGold);
                    goAnimCircle.transform.localPosition = Vector3.zero;
                    goAnimCircle.transform.localScale = Vector3.one;


                    // Both handlers are identical. Each one confirms the choice, advances,
                    // triggers the Back button's click listeners, restores the panels and starts
                    // the next step.
                    _customizationUi.moneyButton.onClick.AddListener(() =>
                    {
                        _customizationUi.onClick_yes();
                        GameManager.Instance.CurrentTutorial++;
                        UIPanelController.Instance.Back.onClick.Invoke();

                        // This changes the world-space position, unlike the anchoredPosition used
                        // elsewhere, so the 200 units depend on the canvas scale.
                        QuestBriefPanel.TextLine.transform.position += new Vector3(0, 200f, 0);

                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                        InteractButtonDestroyed(false, _customizationUi.PanelColor);

                        StartCoroutine(GarageInit(0));
                        // The price panel was moved out of its owner, so it is destroyed rather
                        // than returned.
                        Destroy(_customizationUi.PanelPrice.gameObject);
                    });

                    _customizationUi.goldButton.onClick.AddListener(() =>
                    {
                        _customizationUi.onClick_yes();
                        GameManager.Instance.CurrentTutorial++;
                        UIPanelController.Instance.Back.onClick.Invoke();

                        QuestBriefPanel.TextLine.transform.position += new Vector3(0, 200f, 0);

                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                        InteractButtonDestroyed(false, _customizationUi.PanelColor);

                        StartCoroutine(GarageInit(0));
                        Destroy(_customizationUi.PanelPrice.gameObject);
                    });

                    Debug.Log("tutor quest end " + j);
                    IsReadyTutorial = false;
                    return;
                }
            }
        }

        #endregion

        #region GarageMenuGo

        /// <summary>
        /// Step 7, which highlights the Go button. The quest image is set to 75 percent alpha and
        /// the text is offset for this screen.
        /// </summary>
        private void GarageMenuGo(GameDataBase gdb)
        {
            Debug.Log("8 tutor");
            QuestBriefPanel.AnimCircle.gameObject.SetActive(true);
            Color color = QuestBriefPanel.questPanelImage.color;
            color.a = 0.75f;
            QuestBriefPanel.questPanelImage.color = color;

            BriefFormer(new Vector2(220, 0), new Vector2(-587, 0), new Vector2(1, 1));

            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    if (_mainLayout == null)
                    {
                        _mainLayout = UIPanelController.Instance.AutoStore.transform.parent;
                    }

                    InteractButtonDestroyed(true, UIPanelController.Instance.Go.gameObject);
                    var dummy = UIPanelController.Instance.Go.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    UnityAction onGo = null;
                    // Self-removing handler. It advances, lowers Go, nudges the text up 100 and
                    // waits for IsReadyTutorial before running step 8.
                    onGo = () =>
                    {
                        UIPanelController.Instance.Go.onClick.RemoveListener(onGo);
                        GameManager.Instance.CurrentTutorial++;

                        InteractButtonDestroyed(false, UIPanelController.Instance.Go.gameObject);
                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                        QuestBriefPanel.TextLine.rectTransform.anchoredPosition += new Vector2(0, 100f);

                        StartCoroutine(GarageInit());
                    };
                    UIPanelController.Instance.Go.onClick.AddListener(onGo);
                    return;
                }
            }
        }

        #endregion

        #region GarageChoiseMode

        /// <summary>
        /// Step 8, choosing a game mode. It presses the single-game button in code, lifts the first
        /// mode card into the tutorial layer and advances when the card's first Button is clicked.
        /// </summary>
        private void GarageChoiseMode(GameDataBase gdb)
        {
            IsReadyTutorial = false;
            Debug.Log("9 tutor");
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    _mapSelectionUi = MapSelectionUI.Instance;

                    // Invoking onClick runs the same listeners a real press would, so the
                    // single-game scroll view is filled before its first child is read.
                    _mapSelectionUi.singleGameButton.onClick.Invoke();

                    Transform typeMapRect = _mapSelectionUi.ScrollViewSingle.transform.GetChild(0);

                    BriefFormer(new Vector2(0, -100), new Vector2(0, 0), new Vector2(-1, 1));

                    typeMapRect.SetParent(QuestBriefPanel.TempButtons.transform);

                    // Takes the second-to-last child. A card with 4 children uses index 2, and the
                    // card needs at least two children or GetChild throws.
                    int second = typeMapRect.childCount - 2;

                    var dummy = typeMapRect.GetChild(second).Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    // GetComponentInChildren also checks the card itself, so the first Button
                    // found, searching depth-first, gets the handler.
                    typeMapRect.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        GameManager.Instance.CurrentTutorial++;

                        // Go returns under the layout recorded in step 2, 5 or 7. The card is
                        // destroyed because it was moved out of its scroll view.
                        UIPanelController.Instance.Go.transform.SetParent(_mainLayout.transform);
                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                        UIPanelController.Instance.Go.transform.SetAsLastSibling();

                        Destroy(typeMapRect.gameObject);

                        StartCoroutine(GarageInit(0));
                    });
                    return;
                }
            }
        }

        #endregion

        #region GarageChoiseTrace

        /// <summary>
        /// Step 9, picking a track. The first map card is lifted and its "Button_play" child is
        /// highlighted. The click hides the briefing panel and does not start the next step itself.
        /// </summary>
        private void GarageChoiseTrace(GameDataBase gdb)
        {
            Debug.Log("10 tutor");
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    _mapSelectionUi = MapSelectionUI.Instance;

                    ScrollRect scrollRect = _mapSelectionUi.ScrollViewLevel.transform.GetChild(0)
                        .GetComponent<ScrollRect>();
                    HorizontalLayoutGroup layoutGroup = scrollRect.content.GetComponent<HorizontalLayoutGroup>();

                    Transform mapRect = scrollRect.content.GetChild(0);

                    // Turning the layout group off keeps the remaining cards from shifting when
                    // the first one is moved out. It is not turned back on here.
                    layoutGroup.enabled = false;
                    mapRect.SetParent(QuestBriefPanel.TempButtons.transform);

                    var dummy = mapRect.GetChild(0).Find("Button_play").Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    mapRect.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        GameManager.Instance.CurrentTutorial++;

                        UIPanelController.Instance.Go.transform.SetParent(_mainLayout.transform);
                        UIPanelController.Instance.Go.transform.SetAsLastSibling();
                        QuestBriefPanel.AnimCircle.transform.SetParent(QuestBriefPanel.Panel.transform);
                        Destroy(mapRect.gameObject);
                        QuestBriefPanel.Panel.SetActive(false);
                    });

                    return;
                }
            }
        }

        #endregion

        #region GarageUpgrade

        /// <summary>
        /// Cached singletons. _customizationUi is filled in step 6, _mapSelectionUi in steps 8 and
        /// 9, and _upgradeUi in step 11, and step 12 relies on that last one.
        /// </summary>
        private CustomizationUI _customizationUi;
        private MapSelectionUI _mapSelectionUi;

        private RentBar _rentBar;
        private UpgradeUi _upgradeUi;
        private PanelPurchase _panelPurchase;

        /// <summary>
        /// Step 10, pointing at the Upgrade button. It waits one frame, shows the panel with the
        /// highlight hidden and waits two more frames before raising the button. No click handler
        /// is attached here; the step advances through ActionGarageUpgradeMenu, which step 11
        /// removes from the Upgrade button.
        /// </summary>
        private IEnumerator GarageUpgradeMenu(GameDataBase gdb)
        {
            Debug.Log("tutor start upgrage db=" + (gdb == null));
            yield return null;
            Debug.Log("11 tutor");
            Debug.Log("tutor upgrade brief panel " + (QuestBriefPanel == null));
            if (QuestBriefPanel != null)
            {
                QuestBriefPanel.Panel.SetActive(true);
                Debug.Log("tutor upgrade 0");
                QuestBriefPanel.AnimCircle.gameObject.SetActive(false);
                Debug.Log("tutor upgrade 00");
                // The Vector3 is narrowed to a Vector2, so the text ends up at (0, 100).
                QuestBriefPanel.TextLine.rectTransform.anchoredPosition = Vector3.zero + new Vector3(0, 100, 0);
                yield return null;
                yield return null;
                Debug.Log("tutor upgrade after pause");
                if (gdb != null)
                {
                    for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
                    {
                        Debug.Log("tutor upgrade find " + j);
                        if (QuestBriefPanel.Briefing.text ==
                            Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial]
                                .Briefing[j]))
                        {
                            Debug.Log("tutor upgrade found " + j);
                            QuestBriefPanel.ButtonActiveQuest.gameObject.SetActive(false);

                            Debug.Log("tutor upgrade 01");

                            Debug.Log("tutor upgrade 001");
                            InteractButtonDestroyed(true, UIPanelController.Instance.Upgrade.gameObject);
                            Debug.Log("tutor upgrade 1");

                            Debug.Log("tutor upgrade 2");
                            QuestBriefPanel.AnimCircle.gameObject.SetActive(true);
                            Debug.Log("tutor upgrade 3");
                            var dummy = UIPanelController.Instance.Upgrade.transform.Find("dummy");
                            Debug.Log("tutor upgrade 4");
                            QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                            Debug.Log("tutor upgrade 5");
                            QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                            Debug.Log("tutor upgrade 6");
                            QuestBriefPanel.AnimCircle.localScale = Vector3.one;
                            Debug.Log("tutor upgrade end " + j);

                            break;
                        }
                    }
                }
            }

            // Runs whether or not the step was set up, and frees unused assets and managed memory
            // after the scene changes.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Advances past step 10. It does nothing while the tutorial is inactive. It does not check
        /// which step is current, so every call while the tutorial is active adds one to
        /// CurrentTutorial.
        /// </summary>
        public void ActionGarageUpgradeMenu()
        {
            if (!IsActiveTutorial)
            {
                Debug.Log("tutor is not active ");
                return;
            }

            Debug.Log("tutor upgrade onclick ActionGarageUpgradeMenu");
            Debug.Log("tutor upgrade onclick 1");

            GameManager.Instance.CurrentTutorial++;

            BriefFormer(new Vector2(0, 50), new Vector2(-587, 0),
                Vector3.one);

            Debug.Log("tutor upgrade onclick 2");
            // These checks only log the first missing reference. Execution continues either way.
            if (UIPanelController.Instance == null)
            {
                Debug.Log("UIPanelController.Instance : Tutor");
            }
            else if (UIPanelController.Instance.Upgrade == null)
            {
                Debug.Log("UIPanelController.Instance.Upgrade : Tutor");
            }
            else if (UIPanelController.Instance.AutoStore == null)
            {
                Debug.Log("UIPanelController.Instance.AutoStore : Tutor");
            }

            if (UIPanelController.Instance != null && UIPanelController.Instance.Upgrade != null)
            {
                InteractButtonDestroyed(false, UIPanelController.Instance.Upgrade.gameObject);
            }

            Debug.Log("tutor upgrade onclick 3");
            // The highlight waits on the quest button until step 11 moves it to the price button.
            QuestBriefPanel.AnimCircle.transform.SetParent(QuestBriefPanel.ButtonActiveQuest.transform);

            Debug.Log("tutor upgrade onclick 4");
            QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;

            Debug.Log("tutor upgrade onclick 5");
            QuestBriefPanel.AnimCircle.localScale = Vector3.one;

            Debug.Log("tutor upgrade onclick 6");
            Debug.Log("tutor upgrade onclick 7");
            Debug.Log("tutor upgrade onclick 8");
            // Step 11 starts only after IsReadyTutorial becomes true.
            StartCoroutine(GarageInit());
            Debug.Log("tutor upgrade onclick 9");
        }


        /// <summary>
        /// Step 11, a free upgrade. The Motor panel, the purchase panel and the timer panel are
        /// lifted into the tutorial layer, the price is shown as "Free", and the button that holds
        /// the price text finishes the step.
        /// </summary>
        private void GarageUpgradeCar(GameDataBase gdb)
        {
            Debug.Log("12 tutor");
            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                if (QuestBriefPanel.Briefing.text ==
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing[j]))
                {
                    _upgradeUi = UpgradeUi.Instance;
                    UpgradePanels scrollView = _upgradeUi.UpgradePanels;

                    scrollView.Content.GetComponent<RectTransform>().anchoredPosition += new Vector2(250f, 0);
                    Transform panelUpgrade = scrollView.Motor;
                    panelUpgrade.SetParent(QuestBriefPanel.TempButtons.transform);
                    // From here on, Upgrade presses no longer call ActionGarageUpgradeMenu and so
                    // no longer advance the tutorial.
                    UIPanelController.Instance.Upgrade.onClick.RemoveListener(ActionGarageUpgradeMenu);

                    _upgradeUi.PanelPurchase.transform.SetParent(QuestBriefPanel.TempButtons.transform);
                    _upgradeUi.TimerPanel.transform.SetParent(QuestBriefPanel.TempButtons.transform);

                    _upgradeUi.CoinImage.enabled = false;
                    _upgradeUi.PriceText.text = Localizator.Get("Free");

                    Button btnPrice = _upgradeUi.PriceText.transform.parent.GetComponent<Button>();

                    var dummy = btnPrice.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;

                    QuestBriefPanel.ButtonActiveQuest.gameObject.SetActive(false);

                    QuestBriefPanel.TextLine.rectTransform.anchoredPosition += new Vector2(200f, 0);
                    
                    btnPrice.onClick.AddListener(() =>
                    {
                        GameManager.Instance.CurrentTutorial++;
                        _upgradeUi.onClick_yes();

                        QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);

                        PurchasePanel.Instance.hide();

                        // Returns the Motor panel to the start of the scroll content it was taken
                        // from.
                        panelUpgrade.SetParent(scrollView.Content);
                        panelUpgrade.SetAsFirstSibling();

                        StartCoroutine(GarageInit(0));
                    });
                    return;
                }
            }
        }

        #endregion

        #region GarageSkipUpgrade

        /// <summary>
        /// Step 12, skipping the upgrade timer and then pointing at the money button. It uses
        /// _upgradeUi as cached by step 11, so step 11 must have run on this instance first.
        /// </summary>
        private void GarageSkipUpgrade(GameDataBase gdb)
        {
            Debug.Log("13 tutor");

            _upgradeUi.TimerPanel.gameObject.SetActive(true);

            PurchasePanel.Instance.gameObject.SetActive(false);

            var upgradeTimerSkip = _upgradeUi.TimerPanel.transform.Find("Button_skip");

            // The skip button's first child is hidden and its second child's Text reads "Free".
            upgradeTimerSkip.GetChild(0).gameObject.SetActive(false);
            upgradeTimerSkip.GetChild(1).GetComponent<Text>().text = Localizator.Get("Free");
            var dummy = upgradeTimerSkip.Find("dummy");
            QuestBriefPanel.AnimCircle.transform.SetParent(dummy);
            QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
            QuestBriefPanel.AnimCircle.localScale = Vector3.one;

            BriefFormer(new Vector2(180, 10), new Vector2(-587, 0),
                Vector3.one);

            PurchasePanel.Instance.hide();

            for (int j = 0; j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length; j++)
            {
                QuestBriefPanel.Briefing.text =
                    Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial]
                        .Briefing[j]);

                if (j < gdb.TutorialQuests[GameManager.Instance.CurrentTutorial].Briefing.Length - 1)
                {
                    continue;
                }

                Button timerButton = upgradeTimerSkip.GetComponent<Button>();

                timerButton.onClick.AddListener(() =>
                {
                    GameManager.Instance.CurrentTutorial++;
                    
                    QuestBriefPanel.AnimCircle.SetParent(QuestBriefPanel.Panel.transform);
                    _upgradeUi.onClick_skip();
                    _upgradeUi.onClick_yes();
                    PurchasePanel.Instance.hide();
                    Destroy(_upgradeUi.PanelPurchase.gameObject);
                    Destroy(_upgradeUi.TimerPanel.gameObject);
                    // Triggers the Back button's click listeners, the same way step 6 does.
                    UIPanelController.Instance.Back.onClick.Invoke();

                    Debug.Log("cur " + GameManager.Instance.CurrentTutorial);
                    QuestBriefPanel.Briefing.text =
                        Localizator.Get(gdb.TutorialQuests[GameManager.Instance.CurrentTutorial]
                            .Briefing[0]);

                    // Takes the child at index 1 under the SystemPanel's parent. ActionBtnMoney
                    // later finds it under TempButtons as "Panel[Money]" and puts it back at index
                    // 1.
                    Transform systemPanel = UIPanelController.Instance.SystemPanel.transform.parent.GetChild(1);

                    var bankDummy = UIPanelController.Instance.BankPlus.transform.Find("dummy");
                    QuestBriefPanel.AnimCircle.transform.SetParent(bankDummy);
                    QuestBriefPanel.AnimCircle.anchoredPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.localScale = Vector3.one;
                    systemPanel.SetParent(QuestBriefPanel.TempButtons.transform);

                    UIPanelController.Instance.BankPlus.onClick.AddListener(ActionBtnMoney);

                    BriefFormer(new Vector2(180, 20), new Vector2(-668, 0),
                        Vector3.one);
                });
            }
            
            // Set as soon as step 12 is prepared, before the skip button is clicked.
            ProfileData.Instance.PlayerData.IsTutorialComplete = 2;
        }

        /// <summary>
        /// Final action of the garage flow. It restores the money panel to sibling index 1, hides
        /// the briefing, turns the tutorial flag off in PlayerPrefs, advances once more and
        /// unregisters itself from BankPlus.
        /// </summary>
        private void ActionBtnMoney()
        {
            QuestBriefPanel.AnimCircle.transform.SetParent(QuestBriefPanel.Panel.transform);
            Transform panelMoney = QuestBriefPanel.TempButtons.transform.Find("Panel[Money]");
            panelMoney.SetParent(UIPanelController.Instance.SystemPanel.transform.parent);
            panelMoney.SetSiblingIndex(1);

            QuestBriefPanel.Panel.SetActive(false);

            IsActiveTutorial = false;

            GameManager.Instance.CurrentTutorial++;

            UIPanelController.Instance.BankPlus.onClick.RemoveListener(ActionBtnMoney);
        }

        #endregion

        #region InitializeTutorial

        public void InitializeTutorial()
        {
            Debug.Log(IsActiveTutorial + " Current tutor: " + GameManager.Instance.CurrentTutorial );

            if (IsActiveTutorial && GameManager.Instance.CurrentTutorial < 13)
            {
                QuestBriefPanel.TextButton.text = Localizator.Get("Brief_Next");


                QuestBriefPanel.Briefing.text =
                    Localizator.Get(GameData.Instance.GameDataBase.TutorialQuests[
                            GameManager.Instance.CurrentTutorial]
                        .Briefing[0]);

                // Clears the previous step's runtime listeners from the quest button before the
                // handler adds its own, so listeners do not pile up between steps.
                QuestBriefPanel.ButtonActiveQuest.onClick.RemoveAllListeners();
                GameDataBase gdb = GameData.Instance.GameDataBase;

                QuestBriefPanel.Panel.GetComponent<Canvas>().enabled = true;

                // Steps 2 and 10 run as coroutines because they need frame delays before touching
                // the layout. Other values fall through to default and do nothing.
                switch (GameManager.Instance.CurrentTutorial)
                {
                    case 0:
                    case 1:
                        TraceTutorialInit(gdb);
                        break;
                    case 2:
                        StartCoroutine(GarageAutoStoreTutorial(gdb));
                        break;
                    case 3:
                        GarageAutoPurchaseTutorial(gdb);
                        break;
                    case 4:
                        GarageAutoBack(gdb);
                        break;
                    case 5:
                        GarageTuningOpen(gdb);
                        break;
                    case 6:
                        GarageAddColor(gdb);
                        break;
                    case 7:
                        GarageMenuGo(gdb);
                        break;
                    case 8:
                        GarageChoiseMode(gdb);
                        break;
                    case 9:
                        GarageChoiseTrace(gdb);
                        break;
                    case 10:
                        StartCoroutine(GarageUpgradeMenu(gdb));
                        break;
                    case 11:
                        GarageUpgradeCar(gdb);
                        break;
                    case 12:
                        GarageSkipUpgrade(gdb);
                        break;
                    default:
                        break;
                }
            }
        }

        public void ActivateDialogue()
        {
            QuestBriefPanel.Panel.SetActive(true);
        }

        public void DeactivateDialogue()
        {
            QuestBriefPanel.Panel.SetActive(false);
        }

        #endregion

        #region TutorialOnGame

        /// <summary>
        /// Decides whether a driving attempt passed. Indexes 0 and 1 freeze the car first. Index 0
        /// needs a score strictly above 100 in either counter, so 100 fails and 101 passes. Index 1
        /// needs a max combo of at least 2. Any other index returns false and leaves the car alone.
        /// </summary>
        public bool TutorialUltimatum(int index)
        {
            switch (index)
            {
                case 0:
                    GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = true;
                    return (ScoreCounter.Instance.GetTotalScore() > 100 ||
                            ScoreCounter.Instance._scoreCounter > 100);
                case 1:
                    int maxCombo = ScoreCounter.Instance.maxCombo;
                    GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = true;
                    return maxCombo > 1;
            }

            return false;
        }

        /// <summary>
        /// Shows the current quest's completion message and rewires the quest button.
        /// IsTraceTutorial is read after the step has advanced, so completing step 0 moves to step
        /// 1 and offers another drive, while completing step 1 moves to step 2 and leads to the
        /// garage scene.
        /// </summary>
        public void CompleteTutorial()
        {
            QuestBriefPanel.Panel.SetActive(true);

            QuestBriefPanel.Briefing.text =
                Localizator.Get(GameData.Instance.GameDataBase.TutorialQuests[
                    GameManager.Instance.CurrentTutorial].CompleteMessage);

            QuestBriefPanel.ButtonActiveQuest.onClick.RemoveAllListeners();

            // With 14 quests, step 13 is the last. Finishing it deactivates the tutorial instead
            // of advancing, while any earlier step simply advances.
            if (GameData.Instance.GameDataBase.TutorialQuests.Length - 1 != GameManager.Instance.CurrentTutorial)
            {
                GameManager.Instance.CurrentTutorial++;
            }
            else
            {
                IsActiveTutorial = false;
            }

            if (IsTraceTutorial)
            {
                RCC_MobileButtons.Instance.IsAgitate = false;
                QuestBriefPanel.AnimCircle.gameObject.SetActive(false);

                // Restarts driving for the new step. InitializeTutorial replaces this listener
                // with the briefing one, the score, combo and spawn marker are reset, and the
                // camera is pointed at the player car.
                QuestBriefPanel.ButtonActiveQuest.onClick.AddListener(delegate
                {
                    RCC_AIWaypointsContainer rccTrace = RCC_AIWaypointsContainer.Instance;
                    rccTrace.TargetScans();
                    InitializeTutorial();
                    Transform dummySpawn = rccTrace.spawn.GetChild(0);

                    if (_scoreCounter == null)
                    {
                        _scoreCounter = ScoreCounter.Instance;
                    }

                    if (_timeCounter == null)
                    {
                        _timeCounter = UITimeCounter.Instance;
                    }

                    _scoreCounter.SetTotalScore(0);
                    _scoreCounter.maxCombo = 0;
                    _scoreCounter.TextTotalScore.text =
                        string.Format(Localizator.Get("ingame_totalscore_numb"), _scoreCounter.GetTotalScore());

                    // Places the spawn marker back at its parent's origin, keeping only its
                    // height, and zeroes its rotation.
                    dummySpawn.localPosition = new Vector3(0, rccTrace.spawn.GetChild(0).localPosition.y, 0);
                    dummySpawn.localRotation = Quaternion.Euler(Vector3.zero);
                    dummySpawn.GetComponent<SideInspector>().UpdateAllTrigger();
                    Debug.Log("Alltriggers " + dummySpawn.GetComponent<SideInspector>().allTrigger);

                    RCC_Camera rccCamera = FindObjectOfType<RCC_Camera>();
                    rccCamera.SetPlayerCar(GameManager.Instance.CurrentCar.gameObject);

                    // The car stays frozen until the last briefing line is dismissed in
                    // TraceTutorialInit.
                    GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = true;
                });
            }
            else
            {
                Debug.Log("Close");

                QuestBriefPanel.ButtonActiveQuest.onClick.AddListener(delegate { StartCoroutine(LastDialogueTrace()); }
                );
            }
        }

        /// <summary>
        /// Hides the panel's Canvas and lets one frame pass before loading the garage scene. It
        /// selects car 1 and calls JsonManager.Serialize(true).
        /// </summary>
        private IEnumerator LastDialogueTrace()
        {
            QuestBriefPanel.AnimCircle.transform.SetParent(QuestBriefPanel.ButtonActiveQuest.transform);
            QuestBriefPanel.Panel.GetComponent<Canvas>().enabled = false;
            yield return null;


            Loader.Instance.LoadScene("showroom_test");
            GameManager.Instance.SetInitCar(1);
            JsonManager.Serialize(true);
        }

        /// <summary>
        /// Repeats the current step after a failed drive without advancing it. The score and combo
        /// are reset, and for trace steps the quest button rebuilds the step and starts driving at
        /// once, hiding the briefing that InitializeTutorial has just shown.
        /// </summary>
        public void RestartTutorial()
        {
            QuestBriefPanel.Panel.SetActive(true);

            QuestBriefPanel.Briefing.text = Localizator.Get(GameData.Instance.GameDataBase.TutorialQuests[
                GameManager.Instance.CurrentTutorial].RestartMessage);

            if (_scoreCounter == null)
            {
                _scoreCounter = ScoreCounter.Instance;
            }

            if (_timeCounter == null)
            {
                _timeCounter = UITimeCounter.Instance;
            }

            _scoreCounter.SetTotalScore(0);
            _scoreCounter.maxCombo = 0;
            _scoreCounter.TextTotalScore.text =
                string.Format(Localizator.Get("ingame_totalscore_numb"), _scoreCounter.GetTotalScore());

            if (IsTraceTutorial)
            {
                QuestBriefPanel.ButtonActiveQuest.onClick.AddListener(delegate
                {
                    RCC_AIWaypointsContainer rccTrace = RCC_AIWaypointsContainer.Instance;

                    rccTrace.TargetScans();

                    InitializeTutorial();
                    Transform dummySpawn = rccTrace.spawn.GetChild(0);
                    dummySpawn.localPosition = new Vector3(0, rccTrace.spawn.GetChild(0).localPosition.y, 0);
                    dummySpawn.localRotation = Quaternion.Euler(Vector3.zero);
                    dummySpawn.GetComponent<SideInspector>().UpdateAllTrigger();
                    Debug.Log("Alltriggers " + dummySpawn.GetComponent<SideInspector>().allTrigger);

                    RCC_Camera rccCamera = FindObjectOfType<RCC_Camera>();
                    rccCamera.SetPlayerCar(GameManager.Instance.CurrentCar.gameObject);

                    GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = true;

                    QuestBriefPanel.Panel.SetActive(false);

                    GameManager.Instance.CurrentCar.GetComponent<Rigidbody>().isKinematic = false;
                    if (_scoreCounter == null)
                    {
                        _scoreCounter = ScoreCounter.Instance;
                    }

                    if (_timeCounter == null)
                    {
                        _timeCounter = UITimeCounter.Instance;
                    }

                    ParticleManager.ActiveFihishParticles(GameManager.Instance.CurrentTutorial);
                    // Starts the timer through its AnimStart coroutine here, where the briefing
                    // path in TraceTutorialInit calls TutorialStart.
                    StartCoroutine(_timeCounter.AnimStart());
                    QuestBriefPanel.AnimCircle.transform.SetParent(RCC_MobileButtons.Instance.GasDummy.transform);

                    QuestBriefPanel.AnimCircle.transform.localPosition = Vector3.zero;
                    QuestBriefPanel.AnimCircle.transform.localScale = Vector3.one * 1.2f;
                    RCC_MobileButtons.Instance.IsAgitate = true;
                });
            }
        }

        #endregion

        /// <summary>
        /// When isActive is true, adds a Canvas that overrides sorting with order 10 plus a
        /// GraphicRaycaster, so the target draws and takes clicks above canvases with a lower
        /// order. When false, both components are destroyed.
        /// </summary>
        private void InteractButtonDestroyed(bool isActive, GameObject target)
        {
            if (isActive)
            {
                Canvas canvas = target.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 10;
                target.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }
            else
            {
                // The raycaster goes first because GraphicRaycaster requires a Canvas on the same
                // object.
                Destroy(target.GetComponent<GraphicRaycaster>());
                Destroy(target.GetComponent<Canvas>());
            }
        }
    }
}
