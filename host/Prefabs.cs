/*
 * Builds in code the GameObjects that the game asks Resources for by path. Register makes a few
 * shared assets right away and registers a factory for each panel, popup and chest path. It also
 * adds a prefab per car and per disk listed in the DB/GameData JSON. Each factory creates a root
 * carrying the panel's component, adds named children and buttons through Build, and hands them to
 * the component, either directly or by field name through Build.Set. The factories read the static
 * fields that Register fills, and data is set only at the end of Register, so MapSelection's
 * factory needs Register to have finished. SlotName and AnimatorClip are small behaviours that
 * some of these prefabs carry.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuestSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The prefabs that Resources.Load<GameObject> asks for, each with the components it carries.
    public static class Prefabs
    {
        /// <summary>
        /// These assets are shared between factories and each is built once in Register. item is
        /// the ItemPanel prefab that both the car store and customization use as PrefabItem, while
        /// betView and multiplayerView go into the map selection.
        /// </summary>
        static GameObject item, betView, multiplayerView;
        /// <summary>
        /// The parsed DB/GameData JSON: its Automobile entries give the car and disk paths, and its
        /// Traces entries give the track cards.
        /// </summary>
        static JObject data;

        public static void Register()
        {
            // Built before the store and customization factories that take it as PrefabItem; its
            // Stars text sits under StarsPanel.
            item = Build.Asset("ItemPanel", () =>
            {
                var root = Build.Root("ItemPanel", typeof(ItemPanel));
                var panel = root.GetComponent<ItemPanel>();
                panel.StarsPanel = Build.Child(root, "StarsPanel");
                panel.Stars = Build.Child<Text>(panel.StarsPanel, "Stars");
                return Build.Prefab(root);
            });
            Resources.AddPrefab("UI/Panel[AutoStore]", AutoStore);
            Resources.AddPrefab("UI/Panel[Customization]", Customization);
            Resources.AddPrefab("UI/Panel[Upgrade]", Upgrade);
            betView = Build.Asset("BetView", typeof(BetView));
            multiplayerView = Build.Asset("MultiplayerView", MultiplayerView);
            Resources.AddPrefab("UI/Panel[MapSelection]", MapSelection);
            Resources.AddPrefab("UI/Panel[RightMoneyBar]", Bank);
            Resources.AddPrefab("UI/Panel[Settings]", Settings);
            Resources.AddPrefab("UI/Panel[Leaderboard]", Leaderboard);
            Resources.AddPrefab("UI/Panel[DailyGift]", DailyGift);
            Resources.AddPrefab("UI/Panel[Tournament]", () =>
            {
                var root = Build.Root("Panel[Tournament]", typeof(UITournament));
                // The reward panel's image is the QuestReward button's own image; LeagueBoard then
                // adds the leaderboard as an inactive child.
                root.GetComponent<UITournament>().RewardPanel = new T_RewardPanel { PanelImage = Build.Button(root, "QuestReward").image };
                root.GetComponent<UITournament>().LeaderboardPanel = LeagueBoard(root);
                return Build.Prefab(root);
            });
            Resources.AddPrefab("Campain/Panel[Campain]", Campaign);
            Resources.AddPrefab("UI/CampainQuest[Button]", () =>
            {
                // The button's own Image is its target graphic, and SlotName makes the button
                // rename itself after the slot it is parented under.
                var root = Build.Root("CampainQuest[Button]", typeof(Image), typeof(Button), typeof(SlotName));
                root.GetComponent<Button>().targetGraphic = root.GetComponent<Image>();
                // Three hidden children named after their types, in the order Image, RawImage,
                // Image, so two of them share the name Image.
                foreach (var t in new[] { typeof(Image), typeof(RawImage), typeof(Image) }) Build.Child(root, t.Name, t).SetActive(false);
                return Build.Prefab(root);
            });
            Resources.AddPrefab("UI/Panel[Assessment]", Assessment);
            Resources.AddPrefab("UI/Canvas-prem popup", () =>
            {
                var root = Build.Root("Canvas-prem popup", typeof(PremPanel));
                var prem = root.GetComponent<PremPanel>();
                // Purchase and close both call into the PremPanel; the close button is also stored
                // in its closeButton field.
                Build.Button(root, "BuyPremium", prem, "onClick_purchase");
                Build.Set(prem, "closeButton", Build.Button(root, "ClosePremium", prem, "hide"));
                return Build.Prefab(root);
            });
            Panel("UI/Quest[Farm]");
            Resources.AddPrefab("Tutorial/CanvasTutorial", () =>
            {
                var root = Build.Root("CanvasTutorial");
                // The content comes from Scenes.Tutorial, which gets the bare root.
                Scenes.Tutorial(root);
                return Build.Prefab(root);
            });
            // The two chest paths share one builder and differ only in the root's name.
            Resources.AddPrefab("Chests/Box01", () => Chest("Box01"));
            Resources.AddPrefab("Chests/Box02", () => Chest("Box02"));
            // Kept in data so that MapSelection can later read its Traces.
            data = JObject.Parse((Resources.Load("DB/GameData") as TextAsset).text);
            foreach (var car in data["Automobile"])
            {
                // A fresh local per car, so each Cars lambda builds the car it was registered for.
                var nameId = (string)car["NameId"];
                Resources.AddPrefab("Cars/" + nameId, () => Car(nameId));
                // A car without a Disks key gets null from the JObject indexer and falls back to
                // an empty array, so it adds no disk prefabs; each disk prefab is just an empty
                // root named by its Id.
                foreach (var disk in car["Disks"] ?? new JArray())
                    Resources.AddPrefab("Disks/" + disk["Id"], () => Build.Prefab(Build.Root((string)disk["Id"])));
            }
        }

        /// <summary>
        /// The root is named after the last path segment, so "UI/Quest[Farm]" gives "Quest[Farm]".
        /// A path without '/' keeps its whole text, because LastIndexOf returns -1 and the
        /// substring starts at 0.
        /// </summary>
        static void Panel(string path) => Resources.AddPrefab(path, () => Build.Prefab(Build.Root(path.Substring(path.LastIndexOf('/') + 1))));

        // The bank: a tab per panel; gold (in-app, first purchase doubled) and silver (for gold) lots, special offers, premium items.
        static GameObject Bank()
        {
            var root = Build.Root("Panel[RightMoneyBar]", typeof(BankUI));
            var bank = root.GetComponent<BankUI>();
            // Parallel arrays indexed alike: 0 is Silver, 1 Gold, 2 Offers and 3 Premiums. tabs
            // holds the field names for the tab buttons, clicks holds their methods, and panels
            // holds the field names for their panels.
            string[] tabs = { "Silver", "Gold", "Offer", "Premiums" }, panels = { "panelSilver", "panelGold", "panelOffers", "panelPremiums" };
            string[] clicks = { "onClick_silver", "onClick_gold", "onClick_offers", "onClick_premiums" };
            var panel = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // For example, button "SilverTab" goes into the field Silver and calls
                // onClick_silver; panel[i] is kept for the items added below.
                Build.Set(bank, tabs[i], Build.Button(root, tabs[i] + "Tab", bank, clicks[i]));
                Build.Set(bank, panels[i], panel[i] = Build.Child(root, panels[i]));
            }
            var lots = new InitializeInAppPrice[3];
            // Lots 1..3 go on the gold panel and lots 4..6 on the silver one. Id 2 lands in
            // panel[1] and is stored as lots[1], while id 5 lands in panel[0] and stays outside
            // lots.
            for (int id = 1; id <= 6; id++)
            {
                var lot = Build.Child<InitializeInAppPrice>(panel[id <= 3 ? 1 : 0], "Lot" + id);
                Build.Set(lot, "productId", id);
                Build.Set(lot, "priceField", Build.Child<Text>(lot, "Price" + id));
                Build.Set(lot, "countField", Build.Child<Text>(lot, "Count" + id));
                Build.Button(lot.gameObject, "Buy" + id, lot, "onClick");
                if (id <= 3) lots[id - 1] = lot;
            }
            // Only the three gold lots are handed to the FirstPurchaseBonus on the gold panel.
            Build.Set(Build.Add(panel[1], typeof(FirstPurchaseBonus)), "lots", lots);
            // Both popup prefabs are built here once, and every special offer below references the
            // same two.
            var offerPopup = OfferPopup("OfferPopup", typeof(OfferPopUpManager)).GetComponent<OfferPopUpManager>();
            var specialPopup = OfferPopup("SpecialOfferPopup", typeof(SpecialOfferBankPopup)).GetComponent<SpecialOfferBankPopup>();
            for (int id = 1; id <= 4; id++)
            {
                var offer = Build.Child<SpecialOfferInBank>(panel[2], "SpecialOffer" + id);
                Build.Set(offer, "offerId", id);
                Build.Set(offer, "offerPopupPrefab", offerPopup);
                Build.Set(offer, "SpecialOfferPopupPrefab", specialPopup);
                Build.Set(offer, "price", Build.Child<Text>(offer, "OfferPrice" + id));
                Build.Button(offer.gameObject, "Special" + id, offer, "onClick");
            }
            foreach (var id in new[] { 7, 8 })
            {
                // This local item is a PremiumBankItem and hides the static ItemPanel field inside
                // the loop; ids 7 and 8 continue the product numbering after the six lots.
                var item = Build.Child<PremiumBankItem>(panel[3], "PremiumItem" + id);
                item.productId = id;
                item.daysField = Build.Child<Text>(item, "Days" + id);
                item.priceField = Build.Child<Text>(item, "PremiumPrice" + id);
                Build.Button(item.gameObject, "Premium" + id, item, "onClick_open");
            }
            return Build.Prefab(root, false);
        }

        // An offer's popup: its purchase button, and the close button that deletes it.
        public static GameObject OfferPopup(string name, Type type) => Build.Asset(name, () =>
        {
            var root = Build.Root(name, type);
            var popup = root.GetComponent(type);
            // details receives three null entries; no Text children are made for them.
            Build.Set(popup, "details", new Text[3]);
            Build.Button(root, "BuyOffer", popup, "onClick_purchase");
            var close = Build.Button(root, "CloseOffer");
            // The close button carries a ClosePrefabPanel aimed at the popup root and calls its
            // ClosePrefabPanelDel on click; the same button is stored as the popup's closeButton.
            var del = (ClosePrefabPanel)Build.Add(close.gameObject, typeof(ClosePrefabPanel));
            del.deleteThisPrefab = root.transform;
            Build.OnClick(close, del, "ClosePrefabPanelDel");
            Build.Set(popup, "closeButton", close);
            return Build.Prefab(root);
        });

        // Mode choice, then the track list: a TraceContainerUI per track of the data, each with its own buttons.
        static GameObject MapSelection()
        {
            var root = Build.Root("Panel[MapSelection]", typeof(Canvas), typeof(MapSelectionUI));
            var ui = root.GetComponent<MapSelectionUI>();
            // ScrollViewType holds four mode buttons, each calling a different chooser on the
            // MapSelectionUI; only Single is also stored, as singleGameButton.
            var type = ui.ScrollViewType = Build.Child(root, "ScrollViewType");
            ui.singleGameButton = Build.Button(type, "Single", "gamemode_single", ui, "onClick_ChooseSingleMode");
            Build.Button(type, "Multiplayer", "gamemode_multiplayer", ui, "onClick_ChooseBetMode");
            Build.Button(type, "Campaign", "gamemode_campain", ui, "onClick_ChooseCampain");
            Build.Button(type, "Tournament", "tournament", ui, "onClick_ChooseTournament");
            var single = ui.ScrollViewSingle = Build.Child(root, "ScrollViewSingle");
            var modesRect = Build.Child(single, "Modes");
            // Pairs of button name and second Build.Button argument, read as modes[2i] and
            // modes[2i+1] against ids[i]: i = 1 gives Time, gamemode_time_menu and TypeGame.TIME.
            string[] modes = { "Drift", "gamemode_drift_menu", "Time", "gamemode_time_menu", "TrainingDrift", "gamemode_training_drift", "TrainingTime", "gamemode_training_time" };
            int[] ids = { (int)TypeGame.DRIFT, (int)TypeGame.TIME, (int)TypeGame.TRAINING_DRIFT, (int)TypeGame.TRAINING_TIME };
            // Every mode button passes its TypeGame id to onClick_selectMode and gets an empty
            // dummy child.
            for (int i = 0; i < ids.Length; i++)
                Build.Child(Build.Button(modesRect, modes[2 * i], modes[2 * i + 1], ui, "onClick_selectMode", ids[i]), "dummy");
            var level = ui.ScrollViewLevel = Build.Child(root, "ScrollViewLevel");
            Build.Set(ui, "left", Build.Button(level, "LeftTrack", ui, "onClick_leftTrack"));
            Build.Set(ui, "right", Build.Button(level, "RightTrack", ui, "onClick_rightTrack"));
            var scroll = Build.Child<ScrollRect>(level, "Tracks");
            scroll.content = (RectTransform)Build.Child(scroll, "Content", typeof(HorizontalLayoutGroup)).transform;
            // Tracks is created after the arrows but moved to be ScrollViewLevel's first child,
            // ahead of LeftTrack and RightTrack.
            scroll.transform.SetAsFirstSibling();
            Build.Set(ui, "tracksScroll", scroll);
            // One card per Traces entry, in the JSON's order, parented under the scroll content.
            foreach (var t in data["Traces"])
            {
                int id = (int)t["Id"];
                var go = Build.Child(scroll.content, "Trace" + id, typeof(LayoutElement));
                var card = Build.Child(go, "Card");
                Build.Child(Build.Child(card, "Button_play"), "dummy");
                var trace = (TraceContainerUI)Build.Add(go, typeof(TraceContainerUI));
                trace.traceId = id;
                // Two trace ids share one track scene because (id - 1) / 2 is integer division:
                // ids 1 and 2 use Scenes.Tracks[0], and ids 3 and 4 use Scenes.Tracks[1].
                trace.TraceSceneName = Scenes.Tracks[(id - 1) / 2];
                Build.Set(trace, "place", Build.Child<Text>(Build.Child(go, "Place"), "PlaceText"));
                Build.Set(trace, "status", Build.Child<Text>(Build.Child(go, "Status"), "StatusText"));
                // The buy button is Buy<id> and the play button is Track<id>, so button names stay
                // distinct across cards; Button_play itself holds only a dummy child.
                Build.Set(trace, "purchaseButton", Build.Button(go, "Buy" + id, trace, "onClick_purchase"));
                Build.Button(card, "Track" + id, trace, "onClick");
            }
            Build.Set(ui, "BetViewPrefab", betView);
            Build.Set(ui, "MultiplayerModeViewPrefab", multiplayerView);
            Build.NoClick(ui, "onClick_GoBet");
            Build.NoClick(ui, "onClick_purchaceYes");
            return Build.Prefab(root);
        }

        // The bet modes: drift or time, for silver or gold.
        static GameObject MultiplayerView()
        {
            var root = Build.Root("MultiplayerView", typeof(MapSelectionMultiplayerViewUI));
            var view = root.GetComponent<MapSelectionMultiplayerViewUI>();
            string[] names = { "BetDrift", "BetTime", "BetDriftGold", "BetTimeGold" };
            for (int i = 0; i < names.Length; i++)
                Build.Button(root, names[i], view, "onClick_selectMode", (int)TypeGame.BET_DRIFT + i);
            return Build.Prefab(root);
        }

        // The tournament leaderboard: a section per league (1..10, top 50, top 10, top 1) with its rows, its title opens its rewards.
        static GameObject LeagueBoard(GameObject parent)
        {
            // The board lives inside the tournament panel rather than as a prefab of its own, and
            // it is made inactive before it is returned.
            var go = Build.Child(parent, "TournamentLeaderboard");
            var board = (TournamentLeaderboard.TournamentLeaderboardPanel)Build.Add(go, typeof(TournamentLeaderboard.TournamentLeaderboardPanel));
            var container = Build.Child(go, "Leagues");
            Build.Set(board, "leaderboardContainer", container);
            Build.Set(board, "myRewardsViews", RewardViews(go, "MyReward"));
            // Thirteen league sections with ids 1..13, one LeagueTitle each, collected in order
            // for leaguesViews.
            var views = new TournamentLeaderboard.LeagueTitle[13];
            for (int id = 1; id <= 13; id++)
            {
                var section = Build.Child(container, "League" + id);
                var title = views[id - 1] = (TournamentLeaderboard.LeagueTitle)Build.Add(section, typeof(TournamentLeaderboard.LeagueTitle));
                title.leagueId = id;
                var rows = Build.Child(section, "Rows" + id);
                // Five rows per league, Row0..Row4 under Rows<id>.
                Build.Set(title, "rows", Enumerable.Range(0, 5).Select(i => Build.Child<LeaderboardTableRow>(rows, "Row" + i)).ToArray());
                var rewards = Build.Child<TournamentLeaderboard.RewardsContainer>(section, "Rewards" + id);
                // Reward names carry the league id, for example League3Reward0 with
                // League3RewardValue0 and League3RewardIcon0, so no two sections clash.
                Build.Set(rewards, "rewardViews", RewardViews(rewards.gameObject, "League" + id + "Reward"));
                Build.Set(title, "rewardsContainer", rewards);
                // Clicking LeagueTitle<id> calls that title's own onClick.
                Build.Button(section, "LeagueTitle" + id, title, "onClick");
            }
            Build.Set(board, "leaguesViews", views);
            go.SetActive(false);
            return go;
        }

        // Gold, silver and detail, each a group of its value and icon.
        static TournamentLeaderboard.RewardView[] RewardViews(GameObject parent, string name) => Enumerable.Range(0, 3).Select(i =>
        {
            // Group i is named name + i and holds name + "Value" + i and name + "Icon" + i; with
            // "MyReward" that gives MyReward0, MyRewardValue0 and MyRewardIcon0.
            var view = Build.Child(parent, name + i);
            return new TournamentLeaderboard.RewardView { textField = Build.Child<Text>(view, name + "Value" + i), icon = Build.Child<Image>(view, name + "Icon" + i) };
        }).ToArray();

        // The car store: the car list (ItemPanel per car), the stats bar and the rent bar whose buttons show a price (child 0) and a coin (child 1).
        static GameObject AutoStore()
        {
            var root = Build.Root("Panel[AutoStore]", typeof(AutoStoreUIController));
            var store = root.GetComponent<AutoStoreUIController>();
            // The shared ItemPanel prefab from Register, which customization also uses.
            store.PrefabItem = item;
            store.PanelStatistic = Build.Child<UI.StatsBar>(root, "Stats");
            var rent = store.PanelPricesAndRent = Build.Child<RentBar>(root, "RentBar");
            // Builds button <name> inside <name>Group and gives it a Text child, then an Image
            // child, so the price is child 0 and the coin is child 1. Only the button is stored in
            // the RentButton.
            RentButton Rent(string name)
            {
                var b = Build.Button(Build.Child(rent, name + "Group"), name);
                Build.Child(b, name + "Price", typeof(Text));
                Build.Child(b, name + "Coin", typeof(Image));
                return new RentButton { btn = b };
            }
            rent.For5Track = Rent("Rent5");
            rent.For10Track = Rent("Rent10");
            rent.Full = Rent("Buy");
            rent.Details = Rent("BuyForDetails");
            rent.Offer = Rent("Offer");
            return Build.Prefab(root);
        }

        // Paint and rims: the two views the scene switches with OnInitialized("Color"/"Disk"), the buy buttons with their prices.
        static GameObject Customization()
        {
            var root = Build.Root("Panel[Customization]", typeof(CustomizationUI));
            var ui = root.GetComponent<CustomizationUI>();
            ui.PrefabItem = item;
            // Both view buttons call OnInitialized, each with a different argument; Colors is also
            // stored as the default view button.
            ui.defaultViewButton = Build.Button(root, "Colors", "Car_colors", ui, "OnInitialized", "Color");
            ui.DisksButton = Build.Button(root, "Disks", "Disks", ui, "OnInitialized", "Disk");
            ui.PanelPrice = Build.Child(root, "PanelPrice");
            // Both buy buttons call the same onClick_purchase, and each price text sits inside its
            // own button.
            ui.goldButton = Build.Button(ui.PanelPrice, "BuyForGold", ui, "onClick_purchase");
            ui.goldPrice = Build.Child<Text>(ui.goldButton, "GoldPrice");
            ui.moneyButton = Build.Button(ui.PanelPrice, "BuyForSilver", ui, "onClick_purchase");
            ui.moneyPrice = Build.Child<Text>(ui.moneyButton, "SilverPrice");
            Build.NoClick(ui, "onClick_yes");
            return Build.Prefab(root);
        }

        // Upgrades: the detail panels (Motor first), the price on the upgrade button and the timer panel with its skip button (coin, price);
        // the panel adds their calls itself.
        static GameObject Upgrade()
        {
            var root = Build.Root("Panel[Upgrade]", typeof(UpgradeUi));
            var ui = root.GetComponent<UpgradeUi>();
            // UpgradePanels is written to field by field and never created here; Motor is
            // Content's first child.
            ui.UpgradePanels.Content = Build.Child(root, "Content").transform;
            ui.UpgradePanels.Motor = Build.Child(ui.UpgradePanels.Content, "Motor").transform;
            ui.PanelPurchase = Build.Child(root, "PanelPurchase");
            ui.UpgradeButton = Build.Button(ui.PanelPurchase, "UpgradeButton");
            ui.PriceText = Build.Child<Text>(ui.UpgradeButton, "PriceText");
            // Children of the upgrade button, in order: PriceText, then a dummy.
            Build.Child(ui.UpgradeButton, "dummy");
            ui.TimerPanel = Build.Child(root, "TimerPanel");
            ui.TimerText = Build.Child<Text>(ui.TimerPanel, "TimerText");
            ui.SkipButton = Build.Button(ui.TimerPanel, "Button_skip");
            // Skip button children, in order: the SkipCoin image, SkipPriceText, then a dummy, so
            // the coin is child 0 and the price is child 1.
            Build.Child(ui.SkipButton, "SkipCoin", typeof(Image));
            ui.SkipPriceText = Build.Child<Text>(ui.SkipButton, "SkipPriceText");
            Build.Child(ui.SkipButton, "dummy");
            foreach (var m in new[] { "onClick_upgrade", "onClick_skip", "onClick_yes" }) Build.NoClick(ui, m);
            return Build.Prefab(root);
        }

        // The campaign map: chapter arrows, a slot per quest (Quest1..3) where the map puts its button, and the quest popup (Ok, Cancel).
        static GameObject Campaign()
        {
            var root = Build.Root("Panel[Campain]", typeof(UICampainController));
            var ui = root.GetComponent<UICampainController>();
            // The Mask child's Image is the SoftMaskScript's only target, and the same child
            // carries the MenuMaskTransformer.
            var mask = (MenuMaskTransformer)Build.Add(Build.Child(root, "Mask", typeof(Image)), typeof(MenuMaskTransformer));
            mask.MaskScript = (UnityEngine.UI.Extensions.SoftMaskScript)Build.Add(mask.gameObject, typeof(UnityEngine.UI.Extensions.SoftMaskScript));
            mask.MaskScript.target = new Graphic[] { mask.GetComponent<Image>() };
            ui.MaskTransformer = mask;
            // moneys gets two null sprites and each of the two schemes gets three zero vectors;
            // nothing here fills them.
            ui.moneys = new Sprite[2];
            ui.Back = Build.Button(root, "CampaignBack");
            ui.QuestPanel = new QuestPanel { Panel = Build.Child(root, "Quests", typeof(Image)) };
            // Three slots, Quest1..Quest3, under Quests, stored as RectTransforms at indexes 0..2.
            ui.QuestPanel.dummy = Enumerable.Range(1, 3).Select(i => (RectTransform)Build.Child(ui.QuestPanel.Panel, "Quest" + i).transform).ToArray();
            ui.Scheme = new[] { new Scheme { dummy = new Vector2[3] }, new Scheme { dummy = new Vector2[3] } };
            var pop = Build.Child(root, "QuestPopUp");
            ui.QuestPopUp = new QuestPopUp
            {
                Background = pop, NameQuest = Build.Child<Text>(pop, "NameQuest"), TextTrace = Build.Child<Text>(pop, "TextTrace"), Briefing = Build.Child<Text>(pop, "QuestBriefing"),
                ImageMap = Build.Child<Image>(pop, "ImageMap"), ImageTrace = Build.Child<Image>(pop, "ImageTrace"), RewardSlider = Build.Child<Slider>(pop, "RewardSlider"),
                Ok = Build.Button(pop, "Ok"), Back = Build.Button(pop, "Cancel"),
            };
            // Indexes 0..2 of Cups, Takens and the reward arrays are assigned here, not created,
            // so those arrays must already hold at least three slots.
            for (int i = 0; i < 3; i++)
            {
                ui.QuestPopUp.Cups[i] = new CupsPanel { cupsImage = Build.Child<Image>(pop, "Cup" + i), cupsText = Build.Child<Text>(pop, "CupScore" + i) };
                ui.QuestPopUp.Takens[i] = Build.Child(pop, "Taken" + i);
                ui.QuestPopUp.RewardImage[i] = Build.Child<Image>(pop, "RewardImage" + i);
                ui.QuestPopUp.RewardRawImage[i] = Build.Child<RawImage>(pop, "RewardCar" + i);
                ui.QuestPopUp.RewardText[i] = Build.Child<Text>(pop, "Reward" + i);
                ui.QuestPopUp.RewardExpText[i] = Build.Child<Text>(pop, "RewardExp" + i);
            }
            // The popup starts hidden, while the panel itself stays active.
            pop.SetActive(false);
            return Build.Prefab(root, false);
        }

        // The campaign finish: Next (its label says Restart when the quest is replayed) and Map in the button group;
        // the animation, enabled by the code after the rewards, counts the score in three steps.
        public static GameObject CampaignFinish()
        {
            var root = Build.Root("CampainFinish", typeof(CompainFinish));
            var finish = root.GetComponent<CompainFinish>();
            // A Clip drives the counting: it waits while FinishAnimation's Animator is disabled,
            // then calls FirstCount, SecondCount and ThirdCount on the CompainFinish, one per 1.5
            // of time scaled by the animator speed.
            var clip = root.AddComponent<Clip>();
            clip.target = finish;
            clip.animator = finish.Animator = Build.Child<Animator>(root, "FinishAnimation");
            // Disabled here, so no count runs until code enables the animator. At speed 1 the
            // counts then come about 1.5, 3 and 4.5 seconds later; at speed 2, about 0.75, 1.5 and
            // 2.25.
            finish.Animator.enabled = false;
            clip.events = new[] { "FirstCount", "SecondCount", "ThirdCount" };
            clip.interval = 1.5f;
            finish.ButtonGroups = Build.Child<CanvasGroup>(root, "Buttons");
            finish.Next = Build.Button(finish.ButtonGroups.gameObject, "Next");
            finish.NextButtonText = Build.Child<Text>(finish.Next, "NextButtonText");
            finish.ToMap = Build.Button(finish.ButtonGroups.gameObject, "Map");
            return Build.Prefab(root, false);
        }

        // The settings: quality low, medium or high, the volume down and up with its value, steering by buttons or gyroscope, smoke on or off.
        static GameObject Settings()
        {
            var root = Build.Root("Panel[Settings]", typeof(SettingsUI));
            var ui = root.GetComponent<SettingsUI>();
            Build.Label(root, "SettingsTitle", "settings");
            Build.Label(root, "Graphics", "settings_graphics");
            Build.Label(root, "GraphicsLevel", "settings_graphics_level");
            // Index i of Low, Medium and High is the argument to onClick_quality (0..2), and the
            // second string uses the lowercased level, so QualityMedium uses
            // settings_graphics_level_medium.
            Build.Set(ui, "qualityButtons", new[] { "Low", "Medium", "High" }
                .Select((l, i) => Build.Button(root, "Quality" + l, "settings_graphics_level_" + l.ToLower(), ui, "onClick_quality", i)).ToArray());
            Build.Label(root, "Volume", "settings_sounds_volume");
            // The volume buttons pass -0.1 and +0.1 to the same onClick_volume, and VolumeValue,
            // built between them, holds the value text.
            Build.Button(root, "VolumeDown", ui, "onClick_volume", -0.1f);
            Build.Set(ui, "volumeField", Build.Child<Text>(root, "VolumeValue"));
            Build.Button(root, "VolumeUp", ui, "onClick_volume", 0.1f);
            Build.Label(root, "Input", "settings_input");
            // Buttons sends 0 and Gyro sends 1 to onClick_controls, and both are stored together
            // in controlButtons.
            Build.Set(ui, "controlButtons", new[] { Build.Button(root, "Buttons", "settings_buttons", ui, "onClick_controls", 0),
                Build.Button(root, "Gyro", "settings_gyro", ui, "onClick_controls", 1) });
            var smoke = Build.Button(root, "Smoke", "settings_smoke", ui, "onClick_smoke");
            // smokeCheck is the object of the SmokeCheck label inside the smoke button, not the
            // label component.
            Build.Set(ui, "smokeCheck", Build.Label(smoke.gameObject, "SmokeCheck", "yes").gameObject);
            return Build.Prefab(root);
        }

        // Mode buttons (drift, time), a button per track (ids 1..12 as the code counts them) and the close button.
        static GameObject Leaderboard()
        {
            var root = Build.Root("Panel[Leaderboard]", typeof(LeaderboardController));
            var board = root.GetComponent<LeaderboardController>();
            // Each mode and track button gets a CanvasGroup, and those groups, not the buttons,
            // fill modeButtons and trackButtons; the mode buttons pass 0 for drift and 1 for time.
            var modes = new[] { "DriftBoard", "TimeBoard" }.Select((n, i) => Build.Button(root, n, board, "onChooseMode", i).gameObject.AddComponent<CanvasGroup>()).ToArray();
            // Track buttons pass ids 1..12, so TrackBoard5 calls onChooseTrack with 5.
            var tracks = Enumerable.Range(1, 12).Select(i => Build.Button(root, "TrackBoard" + i, board, "onChooseTrack", i).gameObject.AddComponent<CanvasGroup>()).ToArray();
            Build.Set(board, "modeButtons", modes);
            Build.Set(board, "trackButtons", tracks);
            Build.Button(root, "Close", board, "HideLeaderboard");
            var table = Build.Child(root, "Table", typeof(ScrollRect), typeof(LeaderboardTable));
            var scroll = table.GetComponent<ScrollRect>();
            // The table is its own viewport; its content, Rows, carries the CustomLayout that the
            // table gets as layout.
            scroll.viewport = (RectTransform)table.transform;
            scroll.content = (RectTransform)Build.Child(table, "Rows", typeof(CustomLayout)).transform;
            Build.Set(table.GetComponent<LeaderboardTable>(), "scroll", scroll);
            Build.Set(table.GetComponent<LeaderboardTable>(), "layout", scroll.content.GetComponent<CustomLayout>());
            // A fixed pool of 100 rows, Row0..Row99, built up front under Rows.
            Build.Set(table.GetComponent<LeaderboardTable>(), "rowsPool", Enumerable.Range(0, 100)
                .Select(i => Build.Child<LeaderboardTableRow>(scroll.content, "Row" + i)).ToArray());
            Build.Set(board, "table", table.GetComponent<LeaderboardTable>());
            return Build.Prefab(root);
        }

        // A chest model: three card places whose animators play the opening up to "PushMe", the camera and the card model.
        static GameObject Chest(string name)
        {
            var root = Build.Root(name, typeof(ChestModelController), typeof(Animator));
            var chest = root.GetComponent<ChestModelController>();
            // Each of the three card places has an Animator and an AnimatorClip, which moves it to
            // PushMe on its own because AnimatorClip defaults to that state.
            var places = Enumerable.Range(0, 3).Select(i => Build.Child(root, "CardPlace" + i, typeof(Animator), typeof(AnimatorClip))).ToArray();
            Build.Set(chest, "animator", root.GetComponent<Animator>());
            Build.Set(chest, "cardsAnimators", places.Select(p => p.GetComponent<Animator>()).ToArray());
            // lastCardAnimator is the third place's Animator, the same object as
            // cardsAnimators[2].
            Build.Set(chest, "lastCardAnimator", places[2].GetComponent<Animator>());
            Build.Set(chest, "CardsDummy", places.Select(p => p.transform).ToArray());
            // The card prefab is requested from Build.Asset on every Chest call; its price text
            // sits under CardPrice as CardPriceText.
            var card = Build.Asset("Card", () =>
            {
                var c = Build.Root("Card", typeof(CardModelController), typeof(MeshRenderer));
                c.GetComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
                Build.Set(c.GetComponent<CardModelController>(), "cardTitle", Build.Child<Text>(c, "CardTitle"));
                Build.Set(c.GetComponent<CardModelController>(), "cardValue", Build.Child<Text>(c, "CardValue"));
                Build.Set(c.GetComponent<CardModelController>(), "openPrice", Build.Child<Text>(Build.Child(c, "CardPrice"), "CardPriceText"));
                return Build.Prefab(c);
            }).GetComponent<CardModelController>();
            // All six colour fields point at the same card prefab.
            foreach (var f in new[] { "blueCard", "cyanCard", "greenCard", "orangeCard", "redCard", "violetCard" }) Build.Set(chest, f, card);
            Build.Set(chest, "cam", Build.Child<Camera>(root, "ChestCamera"));
            return Build.Prefab(root);
        }

        // The daily gift: a line per day made from its template, the take and take-double buttons (the panel adds their calls itself).
        static GameObject DailyGift()
        {
            var root = Build.Root("Panel[DailyGift]", typeof(DailyGiftController));
            var daily = root.GetComponent<DailyGiftController>();
            var days = Build.Child(root, "Days");
            // The Day text is the template, and its parent, Days, is the content.
            Build.Set(daily, "content", days.transform);
            Build.Set(daily, "dayTemplate", Build.Child<Text>(days, "Day"));
            Build.Set(daily, "takeButton", Build.Button(root, "Take"));
            Build.Set(daily, "take2XButton", Build.Button(root, "TakeDouble"));
            Build.NoClick(daily, "onClick_take");
            Build.NoClick(daily, "onClick_take2X");
            return Build.Prefab(root);
        }

        // The rate-us popup: the question with yes and no, then five stars, rate and close (the panel adds their calls itself).
        static GameObject Assessment()
        {
            var root = Build.Root("Panel[Assessment]", typeof(AssessmentPanel));
            var panel = root.GetComponent<AssessmentPanel>();
            panel.HeaderText = Build.Child<Text>(root, "RateHeader");
            panel.StarsPanel = Build.Child(root, "Stars");
            // Star1..Star5 under Stars fill Star at indexes 0..4.
            panel.Star = Enumerable.Range(1, 5).Select(i => Build.Button(panel.StarsPanel, "Star" + i)).ToArray();
            panel.Yes = Build.Button(root, "Yes");
            panel.No = Build.Button(root, "No");
            panel.Rate = Build.Button(root, "Rate");
            panel.Close = Build.Button(root, "CloseRate");
            panel.Mask = (UnityEngine.UI.Extensions.SoftMaskScript)Build.Add(root, typeof(UnityEngine.UI.Extensions.SoftMaskScript));
            // The mask's only target is a new Image added to the stars panel itself.
            panel.Mask.target = new Graphic[] { panel.StarsPanel.AddComponent<Image>() };
            return Build.Prefab(root);
        }

        static GameObject Car(string nameId)
        {
            // Carries what Player looks up on the current car: a Collider for Checkpoint and an
            // RCC_CarControllerV3 for Drive; the root is also tagged Player.
            var root = Build.Root(nameId, typeof(Rigidbody), typeof(BoxCollider), typeof(RCC_CarControllerV3), typeof(Car));
            root.GetComponent<Car>().NameId = nameId;
            root.tag = "Player";
            return Build.Prefab(root);
        }
    }

    // A button that the code parents under a named slot takes the slot's name (what the player sees it as).
    public class SlotName : MonoBehaviour
    {
        void Start()
        {
            // A quest button placed under slot Quest2 becomes Quest2 at Start, so Player.Click can
            // find it by that name; without a parent it keeps its own name.
            if (transform.parent != null) gameObject.name = transform.parent.name;
        }
    }

    // What the animator controller does on its own: after the clip's length (at the animator's speed) it is in the clip's last state.
    public class AnimatorClip : MonoBehaviour
    {
        public string state = "PushMe";
        public float length = 3f;
        /// <summary>
        /// Time scaled by the animator speed since this component started updating; it is never
        /// reset.
        /// </summary>
        float t;

        void Update()
        {
            var animator = GetComponent<Animator>();
            // Once t reaches length, Play is called again on every later Update. At speed 1.5 the
            // default length of 3 is reached after 2 seconds. The Animator must be on the same
            // object, as Chest adds the two together.
            if ((t += Time.deltaTime * animator.speed) >= length) animator.Play(state);
        }
    }
}
