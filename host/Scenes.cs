/*
 * Builds the game's scenes and prefabs in code. Register ties each Loader scene name to a builder
 * method, and the six track scenes share Track. Each builder makes roots with Build.Root and adds
 * children and components with Build.Child and Build.Add. It links objects to members named by
 * string through Build.Set, wires buttons to methods by name, and mostly ends with Build.Scene
 * over its roots. Popups, RaceHelpers and Tutorial are shared pieces, while Finish, FinishBet and
 * LevelReward return prefabs that Track hands to Build.Asset.
 */
using System.Linq;
using QuestSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    // The scenes the code loads by name, each with the components it carries.
    public static class Scenes
    {
        /// <summary>
        /// Every track scene is built by the same Track method; the one track-specific step there
        /// is the tutorial check against TRACK1_SCENE.
        /// </summary>
        public static readonly string[] Tracks = { Loader.TRACK1_SCENE, Loader.TRACK2_SCENE, Loader.TRACK3_SCENE, Loader.TRACK4_SCENE, Loader.TRACK5_SCENE, Loader.TRACK6_SCENE };

        public static void Register()
        {
            SceneManager.AddBuilder(Loader.PRELOAD_SCENE, Preload);
            SceneManager.AddBuilder(Loader.INITIALIZATION, Initialization);
            SceneManager.AddBuilder(Loader.LOADING_SCENE, Loading);
            SceneManager.AddBuilder(Loader.GARAGE_SCENE, Garage);
            // One entry per name in Tracks, all pointing to Track, so another track needs only a
            // new name in that array.
            foreach (var track in Tracks)
                SceneManager.AddBuilder(track, Track);
        }

        /// <summary>
        /// The permission view sits under the canvas next to FirstSceneManager, is handed to it as
        /// permissionRequiredView and left inactive; Ok and Settings are also handed over as
        /// GameObjects, while Exit is just wired to onClick_exit.
        /// </summary>
        static void Preload()
        {
            var canvas = Build.Root("Canvas", typeof(Canvas));
            var first = Build.Child<FirstSceneManager>(canvas, "FirstSceneManager");
            var view = Build.Child(canvas, "PermissionRequired");
            Build.Label(view, "PermissionText", "read_external_storage_is_required");
            // Build.Button returns the Button, and okButton takes its GameObject, hence the
            // .gameObject.
            Build.Set(first, "okButton", Build.Button(view, "Ok", "ok", first, "onClick_permission").gameObject);
            Build.Set(first, "settingsButton", Build.Button(view, "Settings", "go_to_settings", first, "onClick_settings").gameObject);
            Build.Button(view, "Exit", "exit", first, "onClick_exit");
            Build.Set(first, "permissionRequiredView", view);
            view.SetActive(false);
            Build.Scene(canvas);
        }

        static void Initialization()
        {
            // One root carries all 22 manager components, so GetComponent on managers finds any of
            // them, as the next lines do.
            var managers = Build.Root("GameManager", typeof(GameManager), typeof(JsonManager), typeof(GameData), typeof(ProfileData), typeof(Localizator),
                typeof(FirebaseController), typeof(GPSConnect), typeof(In_app_purchasing), typeof(FuelController), typeof(DailyBonusChecker),
                typeof(TournamentManager), typeof(QualityManager), typeof(NotificationsManager), typeof(UpgrateTimersManager), typeof(PremiumController),
                typeof(AudioSource), typeof(SoundSystem), typeof(CampainManager), typeof(TournamentController), typeof(TournamentQuestController),
                typeof(TempPlayerDB), typeof(Regulation));
            // SoundSystem plays through the AudioSource added to the same root.
            managers.GetComponent<SoundSystem>().Source = managers.GetComponent<AudioSource>();
            var rules = managers.GetComponent<Regulation>();
            // Regulation's three score factors are set here in code, on the Regulation the
            // managers root carries.
            rules.MSecToScoreValue = 0.1f;
            rules.DriftToScoreValue = 1f;
            rules.ComboToScoreValue = 100;

            var canvas = Build.Root("Canvas", typeof(Canvas));
            var init = Build.Child<InitializationManager>(canvas, "InitializationManager");
            var bar = Build.Child(canvas, "LoadingBar");
            Build.Label(bar, "LoadingLabel", "loading");
            Build.Child(bar, "Tip", typeof(Text), typeof(TipsLoader));
            Build.Child(canvas, "Version", typeof(Text), typeof(ShowAppVersion));
            Build.Set(init, "loadingPercentage", Build.Child<Text>(bar, "LoadingPercentage"));
            // Only the loading bar is listed for disabling; the version text and the update view
            // are not in the array.
            Build.Set(init, "objectsForDisabling", new[] { bar });
            var update = Build.Child(canvas, "UpdateRequired");
            Build.Label(update, "UpdateText", "update_is_required");
            Build.Button(update, "GooglePlay", "go_to_googleplay", init, "onClick_openGooglePlay");
            Build.Set(init, "updateIsRequiredView", update);
            // The update view starts hidden and is reachable through updateIsRequiredView, its
            // GooglePlay button calling onClick_openGooglePlay.
            update.SetActive(false);
            Build.Child<Loader>(canvas, "Loader");
            // The debug overlay goes under the managers root before Build.Wire, so it is part of
            // the tree that call receives.
            DebugOverlay(managers);
            Build.Wire(false, managers);
            // The managers root is wired and activated here rather than handed to Build.Scene,
            // which gets the canvas alone.
            managers.SetActive(true);
            Build.Scene(canvas);
        }

        /// <summary>
        /// Holds the Loader's three screens: garage loading with a tip, race loading with mode and
        /// track texts, and the tournament screen; this builder wires and activates the canvas
        /// itself instead of calling Build.Scene.
        /// </summary>
        static void Loading()
        {
            var canvas = Build.Root("Canvas", typeof(Canvas));
            var loader = Build.Child<Loader>(canvas, "Loader");
            var garage = Build.Child(canvas, "GarageLoading");
            Build.Label(garage, "LoadingLabel", "loading");
            Build.Child(garage, "Tip", typeof(Text), typeof(TipsLoader));
            Build.Set(loader, "garageLoadingScreen", garage);
            var race = Build.Child(canvas, "RaceLoading");
            Build.Set(loader, "raceLoadingScreen", race);
            Build.Child(race, "Tip", typeof(Text), typeof(TipsLoader));
            Build.Set(loader, "gameModeField", Build.Child<Text>(race, "GameMode"));
            Build.Set(loader, "gameModeDescField", Build.Child<Text>(race, "GameModeDesc"));
            Build.Set(loader, "trackName", Build.Child<Text>(race, "TrackName"));
            Build.Set(loader, "trackDir", Build.Child<Text>(race, "TrackDir"));
            var tournament = Build.Child(canvas, "TournamentLoading", typeof(TournamentLoadingScreen));
            Build.Set(loader, "tournamentScreen", tournament.GetComponent<TournamentLoadingScreen>());
            Build.Wire(true, canvas);
            // The tournament screen is hidden only after Build.Wire, so it is still active when
            // wired.
            tournament.SetActive(false);
            canvas.SetActive(true);
        }

        static void Garage()
        {
            var canvas = Build.Root("Canvas", typeof(Canvas));
            var garage = Build.Child(canvas, "Garage");
            var main = Build.Child(garage, "MainPanel", typeof(Canvas));
            // Build.Add returns a Component, so the cast is needed to reach UIPanelController's
            // fields.
            var ui = (UIPanelController)Build.Add(main, typeof(UIPanelController));
            // GarageCounters is read from the freshly added controller; each counter gets a Text
            // under MainPanel named by its ID.
            foreach (var counter in ui.GarageCounters)
                counter.body = Build.Child<Text>(main, counter.ID);
            ui.fuelCounter = Build.Child<Text>(main, "FuelCount");
            var buttons = Build.Child<Buttons>(main, "CarButtons");
            var system = Build.Child(garage, "SystemPanel");
            var top = Build.Child(garage, "Panel[Money]");
            // At this point Garage has MainPanel, SystemPanel and Panel[Money]; index 1 makes the
            // order MainPanel, Panel[Money], SystemPanel, and PanelBars is added after them.
            top.transform.SetSiblingIndex(1);
            ui.SystemPanel = (RectTransform)system.transform;
            ui.TopPanel = (RectTransform)top.transform;
            ui.PanelBars = (RectTransform)Build.Child(garage, "PanelBars").transform;
            // Column 0 is both the button's name and the public UIPanelController field it fills;
            // column 1 is the text key passed to Build.Button, null for the car arrows, Back and
            // BankPlus.
            string[,] keys = { { "AutoStore", "autoshop" }, { "Custom", "castom" }, { "Upgrade", "upgrade" }, { "Go", "go" },
                { "FakeButtonTournament", "tournament" }, { "OpenChest", "open_chests" }, { "PrevCar", null }, { "NextCar", null },
                { "Back", null }, { "Settings", "settings" }, { "Daily", "daily_take" }, { "Leaderboard", "leaderboard" }, { "Fuel", "fuel" },
                { "FreeGold", "free" }, { "Silver", "money" }, { "Gold", "gold" }, { "BankPlus", null } };
            for (int i = 0; i < keys.GetLength(0); i++)
            {
                // Rows 0 to 7 (AutoStore to NextCar) go under MainPanel, rows 8 to 13 (Back to
                // FreeGold) under SystemPanel, rows 14 to 16 (Silver, Gold, BankPlus) under
                // Panel[Money]; moving a row across those bounds changes its parent.
                var button = Build.Button(i < 8 ? main : i < 14 ? system : top, keys[i, 0], keys[i, 1]);
                Build.Child(button, "dummy");
                // GetField finds only a public field of this exact name; a column-0 name with no
                // such field makes GetField return null and SetValue throw.
                typeof(UIPanelController).GetField(keys[i, 0]).SetValue(ui, button);
            }
            // Must follow the loop, which sets ui.Fuel; passing false keeps the counter's local
            // position and scale rather than its world ones.
            ui.fuelCounter.transform.SetParent(ui.Fuel.transform, false);
            ui.FakeButtonTournament.gameObject.SetActive(false);
            // The car arrows call Buttons.ChoiseCar with the strings PREV and FORWARD.
            Build.OnClick(ui.PrevCar, buttons, "ChoiseCar", "PREV");
            Build.OnClick(ui.NextCar, buttons, "ChoiseCar", "FORWARD");
            Build.Child<UI.StatsBar>(main, "StatsBar");
            Build.Child<BestResultsUI>(main, "BestResults");
            var offers = Build.Child<OffersButtonsController>(main, "Offers");
            var offerButton = Build.Child<OfferButton>(offers, "OfferButton");
            // Each offer button gets both popup prefabs, a plain offer and a special bank offer,
            // each made by Prefabs.OfferPopup with its manager type.
            Build.Set(offerButton, "offerPopupPrefab", Prefabs.OfferPopup("OfferPopup", typeof(OfferPopUpManager)).GetComponent<OfferPopUpManager>());
            Build.Set(offerButton, "SpecialOfferPopupPrefab", Prefabs.OfferPopup("SpecialOfferPopup", typeof(SpecialOfferBankPopup)).GetComponent<SpecialOfferBankPopup>());
            Build.Button(offerButton.gameObject, "Offer", offerButton, "onClick");
            Build.Set(offers, "offerButton", offerButton);
            // the no_ads product (ProductId 10 of the data)
            Build.Set(offers, "NoADS", Build.Button(offers.gameObject, "NoAds", In_app_purchasing.Instance, "BuyProduct", 10));
            Build.Child<RentInfoUI>(main, "RentInfo");
            Build.Set(Build.Child<PremiumTimer>(top, "PremiumTimer"), "timerText", Build.Child<Text>(top, "PremiumTime"));
            Build.Child<Profile_UI>(top, "Profile");

            // Local helper: each panel is a canvas child named after its type, so RewardPanel
            // lives at Canvas/RewardPanel.
            T Panel<T>() where T : Component => Build.Child<T>(canvas, typeof(T).Name);
            var reward = Panel<RewardPanel>();
            var fuel = Panel<FuelPanel>();
            Panel<ErrorPanel>();
            // Canvas children end up as Garage, RewardPanel, FuelPanel, ErrorPanel,
            // NotEnoughMoneyUI, PurchasePanel, ChestsPopup, PurchaseUI, LoadingOverlay,
            // TournamentRewardsPanel, Loader, Tutorial; calling Popups here puts its two popups
            // between ErrorPanel and ChestsPopup.
            Popups(canvas);
            var chests = Panel<ChestsPopup>();
            Panel<PurchaseUI>();
            Build.Add(Build.Child(canvas, "LoadingOverlay", typeof(CanvasGroup)), typeof(LoadingOverlay));
            Chests(chests);
            Fuel(fuel);
            ServerGift(Build.Child<TournamentRewardsPanel>(canvas, "TournamentRewardsPanel"));
            Build.Set(reward, "textValueField", Build.Child<Text>(reward, "RewardValue"));
            // showAdvButton is a public field set directly, unlike textValueField, which goes
            // through Build.Set.
            reward.showAdvButton = Build.Button(reward.gameObject, "DoubleReward", reward, "onClick_doubleReward");
            Build.OnClick(ui.OpenChest, chests, "Show");
            // The free-gold reward logic sits on the FreeGold button's own object, with that
            // button as btn and a timer text inside it; the button's click goes to
            // AdvRewardButton.onClick.
            var adv = (AdvRewardButton)Build.Add(ui.FreeGold.gameObject, typeof(AdvRewardButton));
            Build.Set(adv, "btn", ui.FreeGold);
            Build.Set(adv, "timer", Build.Child<Text>(ui.FreeGold, "FreeGoldTimer"));
            Build.OnClick(ui.FreeGold, adv, "onClick");
            Build.Child<Loader>(canvas, "Loader");

            Tutorial(Build.Child(canvas, "Tutorial"));

            // The EventSystem is on the World root, not the canvas; Spawn on the same root
            // instantiates the car as its child.
            var world = Build.Root("World", typeof(Spawn), typeof(reflectionCustom), typeof(BuyManager), typeof(EventSystem));
            Build.Child(world, "TournamentCamera", typeof(Camera)).tag = "TournamentCamera";
            // the garage camera circles the car's place; the garage and the tournament each have their light
            var view = Build.Child<MenuCameraController>(world, "GarageCamera");
            // Target is the World root, the parent Spawn gives the car it instantiates.
            view.Camera = (Camera)Build.Add(view.gameObject, typeof(Camera));
            view.Target = world.transform;
            var lights = Build.Child<GarageTournamentManager>(world, "Lights");
            Build.Set(lights, "garageLight", Build.Child(lights, "GarageLight"));
            var tournamentLight = Build.Child(lights, "TournamentLight");
            Build.Set(lights, "tournamentLight", tournamentLight);
            // The garage light stays on and the tournament light off, so the scene opens with the
            // garage lighting.
            tournamentLight.SetActive(false);
            // Both roots go to Build.Scene, world first.
            Build.Scene(world, canvas);
        }

        // The purchase confirmation and the not-enough-money popup, which the code opens through their static Show.
        static void Popups(GameObject canvas)
        {
            // Both the garage and every track call this, so each carries its own copy of these two
            // popups.
            var notEnough = Build.Child<NotEnoughMoneyUI>(canvas, "NotEnoughMoneyUI");
            Build.Label(notEnough.gameObject, "NotEnoughText", "not_enough_money");
            // closeButton is the same button whose click calls hide.
            Build.Set(notEnough, "closeButton", Build.Button(notEnough.gameObject, "CloseNotEnough", notEnough, "hide"));
            var purchase = Build.Child<PurchasePanel>(canvas, "PurchasePanel");
            Build.Set(purchase, "closeButton", Build.Button(purchase.gameObject, "ClosePurchase", purchase, "hide"));
        }

        // The chests popup: the choice of a chest, its rewards and price, then the three cards to take and the buttons to open more.
        static void Chests(ChestsPopup popup)
        {
            var choose = Build.Child(popup, "ChooseChest");
            Build.Button(choose, "ClassicChest", "chest_classic", popup, "onClick_openChestSimple");
            Build.Button(choose, "PremiumChest", "chest_premium", popup, "onClick_openChestGold");
            var rewards = Build.Child(popup, "ChestRewards");
            var layout = Build.Child(rewards, "ChestRewardsList");
            var item = Build.Child<ChestRewardItemUI>(layout, "ChestReward");
            Build.NoClick(item, "onClick");
            Build.Set(item, "textField", Build.Child<Text>(item.gameObject, "ChestRewardValue"));
            // Both buy buttons call onClick_purchaseChest; gold is the premium one and silver the
            // classic one, as the fields table below maps them.
            var gold = Build.Button(rewards, "BuyPremiumChest", popup, "onClick_purchaseChest", true);
            var silver = Build.Button(rewards, "BuyClassicChest", popup, "onClick_purchaseChest", true);
            var cards = Build.Child(popup, "ChestCards");
            // more[0] is the premium and more[1] the classic, matching OpenMoreGold and
            // OpenMoreSilver below.
            var more = new[] { Build.Button(cards, "OpenMorePremium", popup, "onClick_openMore"), Build.Button(cards, "OpenMoreClassic", popup, "onClick_openMore") };
            var mine = new ChestRewardItemUI[3];
            var prices = new Text[3];
            var chosen = new Text[3];
            // Three cards, index-aligned across mine, prices and chosen: card i's item,
            // CardPriceText i and YourChoice i share index i.
            for (int i = 0; i < 3; i++)
            {
                var card = Build.Button(cards, "Card" + i);
                mine[i] = (ChestRewardItemUI)Build.Add(card.gameObject, typeof(ChestRewardItemUI));
                Build.OnClick(card, mine[i], "onClick");
                prices[i] = Build.Child<Text>(Build.Child(cards, "CardPrice" + i), "CardPriceText" + i);
                chosen[i] = Build.Child<Text>(cards, "YourChoice" + i);
            }
            // Member name and value pairs for the popup; OpenCardButtons is taken from the card
            // items, so it holds the same three card buttons.
            object[,] fields = { { "StepChoseChestType", choose }, { "StepShowRewards", rewards }, { "StepShowMyRewards", cards },
                { "backButton", Build.Button(popup.gameObject, "CloseChests", popup, "hide") }, { "layout", layout.transform },
                { "goldButton", gold }, { "silverButton", silver }, { "goldPrice", Build.Child<Text>(gold.gameObject, "PremiumChestPrice") },
                { "silverPrice", Build.Child<Text>(silver.gameObject, "ClassicChestPrice") }, { "chestNameField", Build.Child<Text>(rewards, "ChestName") },
                { "itemTemplate", item }, { "myRewards", mine }, { "OpenCardButtons", mine.Select(c => c.GetComponent<Button>()).ToArray() }, { "CardsPrices", prices }, { "YourChose", chosen },
                { "OpenMoreGold", more[0] }, { "OpenMoreSilver", more[1] }, { "OpenMoreGoldPrice", Build.Child<Text>(more[0].gameObject, "OpenMorePremiumPrice") },
                { "OpenMoreSilverPrice", Build.Child<Text>(more[1].gameObject, "OpenMoreClassicPrice") },
                { "skipAnimationButton", Build.Button(cards, "SkipAnimation", popup, "onClick_skipAnimation") }, { "chooseCard", Build.Child<Text>(cards, "ChooseCard") } };
            // Sets each pair in table order; each string must match a member name of ChestsPopup.
            for (int i = 0; i < fields.GetLength(0); i++) Build.Set(popup, (string)fields[i, 0], fields[i, 1]);
        }

        // The fuel panel: count, timer, refill price and its buttons (the panel adds their calls itself).
        static void Fuel(FuelPanel panel)
        {
            // Each pair is a FuelPanel member and the name of the Text child that fills it.
            foreach (var (field, name) in new[] { ("fuelCountText", "FuelPanelCount"), ("timerText", "FuelTimer"), ("priceText", "RefillPrice") })
                Build.Set(panel, field, Build.Child<Text>(panel, name));
            Build.Set(panel, "refillButton", Build.Button(panel.gameObject, "Refill"));
            Build.Set(panel, "closeButton", Build.Button(panel.gameObject, "CloseFuel"));
            Build.NoClick(panel, "onClick_refill");
        }

        // The panel of a gift the server left for the player: a slot of value and icon per reward, and its ok button.
        static void ServerGift(Component panel)
        {
            // Three slots, each with a ServerGiftValue text and an Image, so textValueField[i] and
            // imageValueField[i] belong to slot i; the garage passes its TournamentRewardsPanel as
            // panel.
            var slots = Enumerable.Range(0, 3).Select(i => Build.Child(panel, "ServerGift" + i)).ToArray();
            Build.Set(panel, "textValueField", slots.Select((s, i) => Build.Child<Text>(s, "ServerGiftValue" + i)).ToArray());
            Build.Set(panel, "imageValueField", slots.Select(s => (Image)Build.Add(s, typeof(Image))).ToArray());
            Build.Button(panel.gameObject, "ServerGiftOk", panel, "onClick_yes");
        }

        /// <summary>
        /// Builds every track scene: a world with the car spawn, four checkpoints as waypoints,
        /// camera and trace manager, and a race canvas with score, time, pause menu, finish
        /// prefabs, popups and race helpers.
        /// </summary>
        static void Track()
        {
            var world = Build.Root("World", typeof(reflectionCustom));
            var spawn = Build.Child(world, "Spawn", typeof(Spawn));
            var track = Build.Child<RCC_AIWaypointsContainer>(world, "Waypoints");
            track.spawn = spawn.transform;
            track.angle = 160f;
            // Checkpoints 0 to 3 sit at (-100,0,-50), (100,0,-50), (100,0,50), (-100,0,50): the
            // corners of a 200 by 100 rectangle in waypoint order, each followed by an adjacent
            // corner.
            for (int i = 0; i < 4; i++)
            {
                var point = Build.Child(track, "Checkpoint" + i, typeof(BoxCollider), typeof(CarSideDetection));
                point.tag = "checkPoint";
                // The checkpoint's id equals its index in waypoints.
                point.GetComponent<CarSideDetection>().SetId(i);
                point.transform.position = new Vector3(i == 1 || i == 2 ? 100f : -100f, 0f, i < 2 ? -50f : 50f);
                track.waypoints.Add(point.transform);
            }
            Build.Child(world, "Camera", typeof(Camera), typeof(RCC_Camera));
            var traceManager = Build.Child(world, "TraceManager", typeof(AudioSource), typeof(TraceManager)).GetComponent<TraceManager>();
            var particles = Build.Child<ParticleTraceManager>(world, "FinishParticles");
            particles.ParticleFinish = new[] { Build.Child(particles, "Finish0"), Build.Child(particles, "Finish1") };
            // Both finish particle objects start inactive.
            foreach (var p in particles.ParticleFinish) p.SetActive(false);

            var canvas = Build.Root("Canvas", typeof(Canvas));
            Build.Child<Loader>(canvas, "Loader");
            // GasDummy gets a separate Gas child of the canvas, not a child of MobileButtons.
            Build.Child<RCC_MobileButtons>(canvas, "MobileButtons").GasDummy = Build.Child(canvas, "Gas");
            var score = Build.Child<ScoreCounter>(canvas, "Score");
            score.NoGoodSideDialog = Build.Child(score, "WrongWay");
            score.NoGoodSideDialog.SetActive(false);
            Build.Child<UITimeCounter>(canvas, "Time");
            var race = Build.Child<RaceCanvasManager>(canvas, "RaceCanvas");
            // Finish and FinishBet are handed over as builder methods, the tournament finish as a
            // type and the campaign one from Prefabs; the level reward is given as its
            // LevelRewardsChecker component.
            Build.Set(race, "finishPrefabSingleMode", Build.Asset("Finish", Finish));
            Build.Set(race, "finishPrefabBetMode", Build.Asset("FinishBet", FinishBet));
            Build.Set(race, "finishPrefabTournamentMode", Build.Asset("FinishTournament", typeof(FinishTournament)));
            Build.Set(race, "CampainFinishPrefab", Build.Asset("CampainFinish", Prefabs.CampaignFinish));
            Build.Set(race, "levelRewardPrefab", Build.Asset("LevelReward", LevelReward).GetComponent<LevelRewardsChecker>());
            // The in-game bank asset gets its bar prefab from Resources at UI/Panel[RightMoneyBar]
            // before RaceCanvasManager takes it.
            var bank = Build.Asset("InGameBank", typeof(InGameBank)).GetComponent<InGameBank>();
            Build.Set(bank, "bankPrefab", Resources.Load<GameObject>("UI/Panel[RightMoneyBar]"));
            Build.Set(race, "inGameBankPrefab", bank);
            var pause = Build.Child<RaceUIPauseButton>(canvas, "Pause");
            // The pause object gets a Button added here, whose click calls clickMyButton.
            Build.OnClick((Button)Build.Add(pause.gameObject, typeof(Button)), pause, "clickMyButton");
            pause.pauseMenu = Build.Child(canvas, "PauseMenu", typeof(PauseM));
            Build.Button(pause.pauseMenu, "Continue", pause, "ContinueButton");
            // Returning to the garage goes through TraceManager.GoToGarage, not the pause
            // component.
            Build.Button(pause.pauseMenu, "ToGarage", traceManager, "GoToGarage");
            pause.pauseMenu.SetActive(false);
            Build.Child<InputScaner>(canvas, "InputScaner");
            Popups(canvas);
            RaceHelpers(canvas);
            // Relies on the active scene being the one under construction, so only the first track
            // gets a tutorial canvas.
            if (SceneManager.GetActiveScene().name == Loader.TRACK1_SCENE) Tutorial(Build.Child(canvas, "Tutorial"));
            Build.Scene(world, canvas);
        }

        // The single race's finish: Finish_UI with its score controller (shown by Finish_UI), the results table of ten rows and the restart.
        static GameObject Finish()
        {
            var root = Build.Root("Finish", typeof(Finish_UI));
            var finish = root.GetComponent<Finish_UI>();
            var score = Build.Child(root, "FinalScore", typeof(FinalScoreController));
            var final = score.GetComponent<FinalScoreController>();
            var table = Build.Child<TableController>(score, "Table");
            var rows = Build.Child(table, "Rows");
            // Ten result rows go under Rows while the ten place texts sit under Table itself;
            // places[i] goes with Row i by index.
            var places = new Text[10];
            for (int i = 0; i < 10; i++)
            {
                Build.Child(rows, "Row" + i, typeof(TableRowController));
                places[i] = Build.Child<Text>(table, "Place" + i);
            }
            // PlayerRow is added after Row0 to Row9, making it the eleventh child of Rows.
            Build.Set(table, "animatedRow", Build.Child<TableRowController>(rows, "PlayerRow"));
            Build.Set(table, "rowsContainer", rows.transform);
            Build.Set(table, "placeFields", places);
            Build.Set(final, "table", table);
            Build.Set(finish, "finalScoreController", final);
            // premButton takes a CanvasGroup added to the premium button's object, not the button.
            Build.Set(final, "premButton", Build.Button(score, "premium", final, "onClick_premium").gameObject.AddComponent<CanvasGroup>());
            var adv = Build.Button(score, "doubleReward", final, "onClick_doubleReward");
            adv.gameObject.AddComponent<CanvasGroup>();
            Build.Set(final, "showAdvButton", adv);
            // The Clip gets the score controller as target, the ScoreAnimation animator, which the
            // chained assignment also puts into scoreAnimation, and five event names in order.
            var clip = score.AddComponent<Clip>();
            clip.target = final;
            Build.Set(final, "scoreAnimation", clip.animator = Build.Child<Animator>(score, "ScoreAnimation"));
            clip.events = new[] { "timeAnimation", "firstScoreAnimation", "secondScoreAnimation", "cupScoreAnimation", "animationEnded" };
            // Restart is the one entry of ToRestart here; FinishBet sets an empty array instead.
            finish.ToRestart = new[] { Build.Button(root, "Restart", finish, "onClick_Restart") };
            // The score view is built inactive.
            score.SetActive(false);
            return Build.Prefab(root);
        }

        // The bet's finish: Finish_UI with the bet's score controller (the bet view, a new opponent, upgrades) and the garage; no restart.
        static GameObject FinishBet()
        {
            var root = Build.Root("FinishBet", typeof(Finish_UI));
            var finish = root.GetComponent<Finish_UI>();
            // An empty array rather than null, with no restart button built.
            finish.ToRestart = new Button[0];
            Build.NoClick(finish, "onClick_Restart");
            var bet = Build.Child(root, "FinalScoreBet", typeof(FinalScoreControllerBet));
            var betScore = bet.GetComponent<FinalScoreControllerBet>();
            Build.Set(betScore, "premButtons", new[] { Build.Button(bet, "premium", betScore, "onClick_premium").gameObject.AddComponent<CanvasGroup>() });
            Build.Set(finish, "finalScoreControllerBet", betScore);
            bet.SetActive(false);
            // The value Build.Prefab returns is dropped, and root itself is returned.
            Build.Prefab(root);
            // Passing true also searches inactive objects, needed because FinalScoreBet was just
            // deactivated; index 0 throws if no BetView lies under it.
            Build.Set(bet.GetComponentsInChildren<BetView>(true)[0], "betSlider", null);
            return root;
        }

        // The race's map (the map turns with the car and moves under it, the opponent on the map), the speed bar and the combo letters.
        static void RaceHelpers(GameObject canvas)
        {
            var mini = Build.Child<MiniMap>(canvas, "MiniMap");
            var container = Build.Child(mini, "Container");
            // The opponent marker is nested in Map, itself in Container, so moving the map moves
            // the marker with it.
            var map = Build.Child(container, "Map", typeof(Image));
            Build.Set(mini, "container", container.transform);
            Build.Set(mini, "map", map.transform);
            Build.Set(mini, "opponentImage", Build.Child(map, "Opponent", typeof(Image)).transform);
            Build.Child(Build.Child(canvas, "Speedometer"), "SpeedBar", typeof(Image), typeof(ColorForSpeedUI));
            var combo = Build.Child(canvas, "Sensational");
            // Fourteen Text letters, Letter0 to Letter13, become UITextAnim.TextCombo in that
            // order.
            var letters = Enumerable.Range(0, 14).Select(i => Build.Child<Text>(combo, "Letter" + i)).ToArray();
            ((UITextAnim)Build.Add(combo, typeof(UITextAnim))).TextCombo = letters;
        }

        // The FPS counter that GameManager.SecretTrigger shows and hides, with the quest state under it.
        static void DebugOverlay(GameObject managers)
        {
            var fps = Build.Child(managers, "FPSCounter", typeof(GUIFpsCounter));
            var tour = Build.Child<DebugTour>(fps, "DebugTour");
            // Four texts, DebugTour0 to DebugTour3, in order.
            tour.Texts = Enumerable.Range(0, 4).Select(i => Build.Child<Text>(tour, "DebugTour" + i)).ToArray();
            // The counter starts inactive; GameManager holds it as FPSCounter.
            fps.SetActive(false);
            managers.GetComponent<GameManager>().FPSCounter = fps;
        }

        // The level-up popup: the new level, a box with its value per reward kind, and its ok button.
        static GameObject LevelReward()
        {
            var root = Build.Root("LevelReward", typeof(LevelRewardsChecker), typeof(Animator));
            var level = root.GetComponent<LevelRewardsChecker>();
            Build.Set(level, "levelNumberField", Build.Child<Text>(root, "NewLevel"));
            // Each kind gives both member and child names: Gold fills goldContainer with the
            // GoldReward box and goldValue with its GoldRewardValue text.
            foreach (var kind in new[] { "Gold", "Silver", "Fuel" })
            {
                var box = Build.Child(root, kind + "Reward");
                Build.Set(level, kind.ToLower() + "Container", box);
                Build.Set(level, kind.ToLower() + "Value", Build.Child<Text>(box, kind + "RewardValue"));
            }
            Build.Button(root, "CloseLevelReward", level, "hide");
            return Build.Prefab(root);
        }

        // The tutorial's dialogue canvas (scene object in the garage and the first track, and the prefab Tutorial/CanvasTutorial).
        public static void Tutorial(GameObject root)
        {
            Build.Add(root, typeof(Canvas));
            var quest = (QuestManager)Build.Add(root, typeof(QuestManager));
            // The briefing is a plain QuestBriefing object, not a component, assigned to
            // QuestBriefPanel before its parts are filled.
            var brief = quest.QuestBriefPanel = new QuestBriefing();
            brief.Panel = Build.Child(root, "Briefing", typeof(Canvas), typeof(Animator));
            brief.Briefing = Build.Child<Text>(brief.Panel, "BriefingText");
            brief.ButtonActiveQuest = Build.Button(brief.Panel, "Next");
            // Next's label is a separate Text under the button, held as TextButton.
            brief.TextButton = Build.Child<Text>(brief.ButtonActiveQuest.gameObject, "NextLabel");
            // The briefing panel starts hidden.
            brief.Panel.SetActive(false);
        }
    }
}
