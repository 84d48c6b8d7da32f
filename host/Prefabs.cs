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
        static GameObject item, betView, multiplayerView;
        static readonly string[] TrackScenes = { Loader.TRACK1_SCENE, Loader.TRACK2_SCENE, Loader.TRACK3_SCENE, Loader.TRACK4_SCENE, Loader.TRACK5_SCENE, Loader.TRACK6_SCENE };

        public static void Register()
        {
            item = Build.Asset("ItemPanel", () =>
            {
                var root = Build.Root("ItemPanel", typeof(ItemPanel));
                var panel = root.GetComponent<ItemPanel>();
                panel.StarsPanel = Build.Child(root, "StarsPanel");
                panel.Stars = Build.Child(panel.StarsPanel, "Stars", typeof(Text)).GetComponent<Text>();
                return Build.Prefab(root);
            });
            Resources.AddPrefab("UI/Panel[AutoStore]", AutoStore);
            Resources.AddPrefab("UI/Panel[Customization]", Customization);
            Resources.AddPrefab("UI/Panel[Upgrade]", Upgrade);
            betView = Build.Asset("BetView", () => Build.Prefab(Build.Root("BetView", typeof(BetView))));
            multiplayerView = Build.Asset("MultiplayerView", () => Build.Prefab(Build.Root("MultiplayerView", typeof(MapSelectionMultiplayerViewUI))));
            Resources.AddPrefab("UI/Panel[MapSelection]", MapSelection);
            Panel("UI/Panel[RightMoneyBar]", "BankUI");
            Panel("UI/Panel[Settings]");
            Resources.AddPrefab("UI/Panel[Leaderboard]", Leaderboard);
            Panel("UI/Panel[DailyGift]", "DailyGiftController");
            Resources.AddPrefab("UI/Panel[Tournament]", () =>
            {
                var root = Build.Root("Panel[Tournament]", typeof(UITournament));
                root.GetComponent<UITournament>().RewardPanel = new T_RewardPanel { PanelImage = Build.Button(root, "QuestReward").image };
                return Build.Prefab(root);
            });
            Panel("Campain/Panel[Campain]", "UICampainController");
            Panel("UI/Panel[Assessment]", "AssessmentPanel");
            Panel("UI/Canvas-prem popup", "PremPanel");
            Panel("UI/Quest[Farm]");
            Resources.AddPrefab("Tutorial/CanvasTutorial", () =>
            {
                var root = Build.Root("CanvasTutorial");
                Scenes.Tutorial(root);
                return Build.Prefab(root);
            });
            Panel("Chests/Box01", "ChestModelController");
            Panel("Chests/Box02", "ChestModelController");
            var data = JObject.Parse((Resources.Load("DB/GameData") as TextAsset).text);
            foreach (var car in data["Automobile"])
            {
                var nameId = (string)car["NameId"];
                Resources.AddPrefab("Cars/" + nameId, () => Car(nameId));
                foreach (var disk in car["Disks"] ?? new JArray())
                    Resources.AddPrefab("Disks/" + disk["Id"], () => Build.Prefab(Build.Root("Disk")));
            }
        }

        static void Panel(string path, params string[] types)
        {
            Resources.AddPrefab(path, () =>
            {
                var comps = Scenes.Types(types);
                var root = Build.Root(path.Substring(path.LastIndexOf('/') + 1), comps.Take(1).ToArray());
                foreach (var t in comps.Skip(1)) Build.Child(root, t.Name, t);
                foreach (var c in root.transform.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    var f = c.GetType().GetField("PrefabItem");
                    if (f != null && f.FieldType == typeof(GameObject)) f.SetValue(c, item);
                }
                return Build.Prefab(root);
            });
        }

        // Mode choice, then the track list: a TraceContainerUI per track of the data, each with its own buttons.
        static GameObject MapSelection()
        {
            var root = Build.Root("Panel[MapSelection]", typeof(Canvas), typeof(MapSelectionUI));
            var ui = root.GetComponent<MapSelectionUI>();
            var type = ui.ScrollViewType = Build.Child(root, "ScrollViewType");
            ui.singleGameButton = Build.Button(type, "Single", "gamemode_single", ui, "onClick_ChooseSingleMode");
            Build.Button(type, "Multiplayer", "gamemode_multiplayer", ui, "onClick_ChooseBetMode");
            Build.Button(type, "Campaign", "gamemode_campain", ui, "onClick_ChooseCampain");
            Build.Button(type, "Tournament", "tournament", ui, "onClick_ChooseTournament");
            var single = ui.ScrollViewSingle = Build.Child(root, "ScrollViewSingle");
            string[] modes = { "Drift", "gamemode_drift_menu", "Time", "gamemode_time_menu", "TrainingDrift", "gamemode_training_drift", "TrainingTime", "gamemode_training_time" };
            int[] ids = { (int)TypeGame.DRIFT, (int)TypeGame.TIME, (int)TypeGame.TRAINING_DRIFT, (int)TypeGame.TRAINING_TIME };
            for (int i = 0; i < ids.Length; i++)
                Build.Button(single, modes[2 * i], modes[2 * i + 1], ui, "onClick_selectMode", ids[i]);
            var level = ui.ScrollViewLevel = Build.Child(root, "ScrollViewLevel");
            Build.Set(ui, "left", Build.Button(level, "LeftTrack", ui, "onClick_leftTrack"));
            Build.Set(ui, "right", Build.Button(level, "RightTrack", ui, "onClick_rightTrack"));
            var scroll = (ScrollRect)Build.Add(Build.Child(level, "Tracks"), typeof(ScrollRect));
            scroll.content = (RectTransform)Build.Child(scroll, "Content").transform;
            Build.Set(ui, "tracksScroll", scroll);
            var data = JObject.Parse((Resources.Load("DB/GameData") as TextAsset).text);
            foreach (var t in data["Traces"])
            {
                int id = (int)t["Id"];
                var go = Build.Child(scroll.content, "Trace" + id, typeof(LayoutElement));
                Build.Child(go, "Card");
                var trace = (TraceContainerUI)Build.Add(go, typeof(TraceContainerUI));
                trace.traceId = id;
                trace.TraceSceneName = TrackScenes[(id - 1) / 2];
                Build.Set(trace, "place", Build.Child(Build.Child(go, "Place"), "PlaceText", typeof(Text)).GetComponent<Text>());
                Build.Set(trace, "status", Build.Child(Build.Child(go, "Status"), "StatusText", typeof(Text)).GetComponent<Text>());
                Build.Set(trace, "purchaseButton", Build.Button(go, "Buy" + id, trace, "onClick_purchase"));
                Build.Button(go, "Track" + id, trace, "onClick");
            }
            Build.Set(ui, "BetViewPrefab", betView);
            Build.Set(ui, "MultiplayerModeViewPrefab", multiplayerView);
            return Build.Prefab(root);
        }

        // The car store: the car list (ItemPanel per car), the stats bar and the rent bar whose buttons show a price (child 0) and a coin (child 1).
        static GameObject AutoStore()
        {
            var root = Build.Root("Panel[AutoStore]", typeof(AutoStoreUIController));
            var store = root.GetComponent<AutoStoreUIController>();
            store.PrefabItem = item;
            store.PanelStatistic = (UI.StatsBar)Build.Add(Build.Child(root, "Stats"), typeof(UI.StatsBar));
            var rent = store.PanelPricesAndRent = (RentBar)Build.Add(Build.Child(root, "RentBar"), typeof(RentBar));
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
            ui.defaultViewButton = Build.Button(root, "Colors", "Car_colors", ui, "OnInitialized", "Color");
            ui.DisksButton = Build.Button(root, "Disks", "Disks", ui, "OnInitialized", "Disk");
            ui.PanelPrice = Build.Child(root, "PanelPrice");
            ui.goldButton = Build.Button(ui.PanelPrice, "BuyForGold", ui, "onClick_purchase");
            ui.goldPrice = Build.Child(ui.goldButton, "GoldPrice", typeof(Text)).GetComponent<Text>();
            ui.moneyButton = Build.Button(ui.PanelPrice, "BuyForSilver", ui, "onClick_purchase");
            ui.moneyPrice = Build.Child(ui.moneyButton, "SilverPrice", typeof(Text)).GetComponent<Text>();
            return Build.Prefab(root);
        }

        // The upgrade panel: price and upgrade button in one view, timer and skip button in the other (UpgradeUi shows one of them).
        static GameObject Upgrade()
        {
            var root = Build.Root("Panel[Upgrade]", typeof(UpgradeUi));
            var ui = root.GetComponent<UpgradeUi>();
            ui.PanelPurchase = Build.Child(root, "PanelPurchase");
            ui.UpgradeButton = Build.Button(ui.PanelPurchase, "UpgradeButton");
            ui.PriceText = Build.Child(ui.PanelPurchase, "PriceText", typeof(Text)).GetComponent<Text>();
            ui.TimerPanel = Build.Child(root, "TimerPanel");
            ui.SkipButton = Build.Button(ui.TimerPanel, "SkipButton");
            ui.SkipPriceText = Build.Child(ui.TimerPanel, "SkipPriceText", typeof(Text)).GetComponent<Text>();
            ui.TimerText = Build.Child(ui.TimerPanel, "TimerText", typeof(Text)).GetComponent<Text>();
            return Build.Prefab(root);
        }

        // Mode buttons (drift, time), a button per track (ids 1..12 as the code counts them) and the close button.
        static GameObject Leaderboard()
        {
            var root = Build.Root("Panel[Leaderboard]", typeof(LeaderboardController));
            var board = root.GetComponent<LeaderboardController>();
            var modes = new[] { "DriftBoard", "TimeBoard" }.Select((n, i) => Build.Button(root, n, board, "onChooseMode", i).gameObject.AddComponent<CanvasGroup>()).ToArray();
            var tracks = Enumerable.Range(1, 12).Select(i => Build.Button(root, "TrackBoard" + i, board, "onChooseTrack", i).gameObject.AddComponent<CanvasGroup>()).ToArray();
            Build.Set(board, "modeButtons", modes);
            Build.Set(board, "trackButtons", tracks);
            Build.Button(root, "Close", board, "HideLeaderboard");
            return Build.Prefab(root);
        }

        static GameObject Car(string nameId)
        {
            var root = Build.Root(nameId, typeof(Rigidbody), typeof(BoxCollider), typeof(RCC_CarControllerV3), typeof(Car));
            root.GetComponent<Car>().NameId = nameId;
            root.tag = "Player";
            return Build.Prefab(root);
        }
    }
}
