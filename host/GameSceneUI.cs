// GameScene's canvas: the HUD (bars, level, ammo, quick-use and window buttons), the dead panel,
// the alert, the debug panel and the windows of GuiScript.windows (inventory, map, pause menu,
// trade at 3, NPC dialog at 4, multiplayer, daily gift), every button wired to its handler.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScene
    {
        static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject Ui(string name, GameObject parent) { return Ui(name, parent.transform); }

        static Text Label(GameObject parent, string name, string text = "")
        {
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A button; with a caption it has a Text child that the scripts may relabel.</summary>
        static GameObject Btn(GameObject parent, string name, UnityAction onClick, string caption = null)
        {
            var go = Ui(name, parent);
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            if (caption != null) Label(go, "Text", caption);
            return go;
        }

        static Image Img(GameObject parent, string name) { return Ui(name, parent).AddComponent<Image>(); }

        static RectTransform Rect(GameObject parent, string name) { return (RectTransform)Ui(name, parent).transform; }

        static Sprite Icon(string name)
        {
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
        }

        static Sprite[] Icons(string prefix, int count, System.Func<int, string> name = null)
        {
            var icons = new Sprite[count];
            for (int i = 0; i < count; i++) icons[i] = Icon(prefix + (name != null ? name(i) : i.ToString()));
            return icons;
        }

        /// <summary>A window of GuiScript: closed at start, popping up when shown.</summary>
        static GameObject Window(GameObject canvas, string name)
        {
            var go = Ui(name, canvas);
            go.AddComponent<UIPanelPop>();
            go.SetActive(false);
            return go;
        }

        static void BuildCanvas(GameScript game, LANMultiplayerScript lan, PlayerScript player, Light light, ChunkedCityScript city)
        {
            var canvas = Ui("Canvas", (Transform)null);
            var gui = canvas.AddComponent<GuiScript>();
            canvas.AddComponent<UIWindowManager>();
            gui.audio_click = canvas.AddComponent<AudioSource>();
            gui.audio_alert = canvas.AddComponent<AudioSource>();
            gui.playerIcons_Male = Icons("male_head_", Heads);
            gui.playerIcons_Female = Icons("female_head_", Heads);
            gui.itemIcons_Weapons = Icons("", 24, i => ((Weapons)i).ToString());
            gui.itemIcons_Generic = Icons("", 33, i => ((GenericItems)i).ToString());
            gui.zombieIcons = Icons("zombie_", 6, i => ((ZombieTypes)i).ToString());

            var hud = Ui("HUD", canvas);
            gui.playerImage = Img(hud, "PlayerImage");
            player.profile_HealthBar = Ui("HealthBar", hud).AddComponent<UIUnitFrame_Bar>();
            player.profile_StaminaBar = Ui("StaminaBar", hud).AddComponent<UIUnitFrame_Bar>();
            player.profile_Level = Label(hud, "Level");
            gui.ammo_image = Img(hud, "Ammo");
            gui.ammo_label = Label(gui.ammo_image.gameObject, "AmmoCount");
            player.enemy_UI = Ui("Enemy", hud);
            player.enemy_Icon = Img(player.enemy_UI, "EnemyIcon");
            player.enemy_HealthBar = Ui("EnemyHealthBar", player.enemy_UI).AddComponent<UIUnitFrame_Bar>();
            player.enemy_Level = Label(player.enemy_UI, "EnemyLevel");
            lan.label_online = Label(hud, "Online");

            gui.windowPanel = Ui("WindowPanel", canvas);
            var inventory = BuildInventory(canvas);
            var map = BuildMap(canvas, city);
            var menu = BuildMenu(canvas, light);
            var trade = BuildTrade(canvas);
            var dialog = BuildNpcDialog(canvas);
            var multiplayer = BuildMultiplayer(canvas, lan);
            gui.window_dailygift = BuildDailyGift(canvas);
            gui.windows = new[] { inventory.gameObject, map.gameObject, menu.gameObject, trade.gameObject, dialog.gameObject,
                multiplayer.gameObject, gui.window_dailygift.gameObject };

            game.hud_button_map = Btn(hud, "Map", map.Click_Show);
            game.hud_button_heal = Btn(hud, "Heal", player.UseMedikit);
            game.hud_button_healStrong = Btn(hud, "HealStrong", player.UseMedikitLarge);
            game.hud_button_water = Btn(hud, "Water", player.UseWater);
            game.hud_button_lemonade = Btn(hud, "Lemonade", player.UseLemonade);
            Btn(hud, "Inventory", inventory.Click_Show);
            Btn(hud, "Menu", menu.ShowWindow);
            Btn(hud, "Multiplayer", multiplayer.ShowDialog);

            var debug = Ui("DebugPanel", canvas).AddComponent<DebugPanel>();
            Btn(debug.gameObject, "BeamToStory", debug.Click_BeamToStory);

            game.panel_dead = Ui("DeadPanel", canvas);
            Label(game.panel_dead, "Title", "You are dead.");
            Btn(game.panel_dead, "Respawn", game.Click_Respawn);
            game.panel_dead.SetActive(false);

            var alert = Ui("Alert", canvas);
            alert.AddComponent<Text>();
            gui.alert = (RectTransform)alert.transform;
            alert.SetActive(false);
        }

        static InventoryWindowScript BuildInventory(GameObject canvas)
        {
            var go = Window(canvas, "InventoryWindow");
            var inventory = go.AddComponent<InventoryWindowScript>();
            inventory.label_level = Label(go, "LevelValue");
            inventory.icon_weapon = Img(go, "WeaponIcon");
            inventory.label_nextLevel = Label(go, "NextLevel");
            inventory.label_money = Label(go, "Money");
            inventory.label_ammo_pistol = Label(go, "AmmoPistol");
            inventory.label_ammo_shotgun = Label(go, "AmmoShotgun");
            inventory.label_ammo_rifle = Label(go, "AmmoRifle");

            var items = Ui("Items", go);
            for (int i = 0; i < 24; i++)
            {
                var slot = Btn(items, "Item (" + i + ")", null).AddComponent<InventoryWindowItemScript>();
                slot.inventoryWindow = inventory;
                slot.icon = Img(slot.gameObject, "Icon");
            }

            var skills = Ui("Skills", go);
            inventory.skills_available = Label(skills, "Available");
            inventory.skill_health = Label(skills, "Health");
            inventory.skill_stamina = Label(skills, "Stamina");
            inventory.skill_melee = Label(skills, "Melee");
            inventory.skill_guns = Label(skills, "Guns");
            Btn(skills, "SkillHealth", inventory.Click_SkillUpgrade_Health);
            Btn(skills, "SkillStamina", inventory.Click_SkillUpgrade_Stamina);
            Btn(skills, "SkillMelee", inventory.Click_SkillUpgrade_Melle);
            Btn(skills, "SkillGuns", inventory.Click_SkillUpgrade_Guns);

            var quests = Ui("Quests", go);
            inventory.quest_buttons = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                int index = i;
                inventory.quest_buttons[i] = Btn(quests, "Quest (" + i + ")", () => inventory.Click_Quest(index), "");
            }
            Btn(go, "Close", inventory.Click_Close);

            inventory.window_details = Ui("Details", go);
            inventory.details_title = Label(inventory.window_details, "Title");
            inventory.details_text = Label(inventory.window_details, "Text");
            // ShowDetails relabels this button before it shows the details: it is not in them.
            inventory.details_button_use = Btn(go, "Use", inventory.Click_Details_Equip, "");
            inventory.details_button_use.SetActive(false);
            Btn(inventory.window_details, "Drop", inventory.Click_Details_Drop);
            Btn(inventory.window_details, "CloseDetails", inventory.Click_Details_Close);
            inventory.window_details.SetActive(false);

            inventory.window_quest = Ui("QuestDetails", go);
            inventory.quest_title = Label(inventory.window_quest, "Title");
            inventory.quest_text = Label(inventory.window_quest, "Text");
            inventory.quest_dismissButton = Btn(inventory.window_quest, "Dismiss", inventory.Click_Quest_Dismiss);
            Btn(inventory.window_quest, "CloseQuest", inventory.Click_Quest_Close);
            inventory.window_quest.SetActive(false);
            return inventory;
        }

        static MapScript BuildMap(GameObject canvas, ChunkedCityScript city)
        {
            var go = Window(canvas, "MapWindow");
            var map = go.AddComponent<MapScript>();
            map.city = city;
            map.btn_ZoomIn = Btn(go, "ZoomIn", map.Click_Zoom_In).GetComponent<Button>();
            map.btn_ZoomOut = Btn(go, "ZoomOut", map.Click_Zoom_Out).GetComponent<Button>();
            Btn(go, "Close", map.Click_Close);
            // A sprite for each chunk prefab, and the church's at 9.
            map.chunkSprites = Icons("chunk_", 10);

            map.panel_Close = Ui("Near", go);
            map.chunks = new Image[9];
            for (int i = 0; i < 9; i++) map.chunks[i] = Img(map.panel_Close, "Chunk (" + i + ")");
            map.chunkLabelsX = new Text[3];
            map.chunkLabelsY = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                map.chunkLabelsX[i] = Label(map.panel_Close, "LabelX " + i);
                map.chunkLabelsY[i] = Label(map.panel_Close, "LabelY " + i);
            }
            map.marker_Close = Rect(map.panel_Close, "PlayerMarker");
            map.panel_Far = Ui("Far", go);
            map.marker_Far = Rect(map.panel_Far, "PlayerMarker");
            map.questmarker_near = new RectTransform[5];
            map.questmarker_far = new RectTransform[5];
            for (int i = 0; i < 5; i++)
            {
                map.questmarker_near[i] = Rect(map.panel_Close, "QuestMarker " + i);
                map.questmarker_far[i] = Rect(map.panel_Far, "QuestMarker " + i);
            }
            var safehouse = Ui("SafehouseMarker", (Transform)null);
            safehouse.AddComponent<Image>();
            map.prefab_SafehouseMarker = Engine.MakeAsset(safehouse);
            return map;
        }

        static MenuWindowScrips BuildMenu(GameObject canvas, Light light)
        {
            var go = Window(canvas, "MenuWindow");
            var menu = go.AddComponent<MenuWindowScrips>();
            go.AddComponent<UIWindow>().escapeKeyAction = UIWindow.EscapeKeyAction.Toggle;
            menu.directionalLight = light;
            menu.panel_Menu = Ui("MenuPanel", go);
            Btn(menu.panel_Menu, "Resume", menu.Click_Resume);
            Btn(menu.panel_Menu, "Settings", menu.Click_Settings);
            Btn(menu.panel_Menu, "Exit", menu.Click_Exit);
            menu.panel_Settings = Ui("SettingsPanel", go);
            menu.btn_text_shadows = Btn(menu.panel_Settings, "Shadows", menu.Click_Settings_Shadows, "").GetComponentInChildren<Text>(true);
            menu.btn_text_sound = Btn(menu.panel_Settings, "Sound", menu.Click_Settings_Sound, "").GetComponentInChildren<Text>(true);
            Btn(menu.panel_Settings, "Back", menu.Click_Settings_Back);
            menu.panel_Settings.SetActive(false);
            return menu;
        }

        static TradeWindowScript BuildTrade(GameObject canvas)
        {
            var go = Window(canvas, "TradeWindow");
            var trade = go.AddComponent<TradeWindowScript>();
            trade.label_money = Label(go, "Money");
            trade.label_ammo_pistol = Label(go, "AmmoPistol");
            trade.label_ammo_shotgun = Label(go, "AmmoShotgun");
            trade.label_ammo_rifle = Label(go, "AmmoRifle");
            Btn(go, "Close", trade.Click_Close);

            // The slot scripts read the index from the name's second word: "Buy (3)" is slot 3.
            var buy = Ui("BuyList", go);
            var sell = Ui("SellList", go);
            trade.tab_upgrade_header = Ui("UpgradeTab", go);
            trade.tab_upgrade_content = Ui("UpgradeList", go);
            for (int i = 0; i < 24; i++)
            {
                var b = Btn(buy, "Buy (" + i + ")", null).AddComponent<TradeWindowBuyItemScript>();
                b.tradeWindow = trade;
                b.icon = Img(b.gameObject, "Icon");
                var s = Btn(sell, "Sell (" + i + ")", null).AddComponent<TradeWindowSellItemScript>();
                s.tradeWindow = trade;
                s.icon = Img(s.gameObject, "Icon");
                var u = Btn(trade.tab_upgrade_content, "Upgrade (" + i + ")", null).AddComponent<TradeWindowUpgradeItemScript>();
                u.tradeWindow = trade;
                u.icon = Img(u.gameObject, "Icon");
            }

            trade.window_details = Ui("Details", go);
            trade.details_title = Label(trade.window_details, "Title");
            trade.details_text = Label(trade.window_details, "Text");
            trade.window_details_btnBuy = Btn(trade.window_details, "Buy", trade.Click_Buy);
            trade.window_details_btnSell = Btn(trade.window_details, "Sell", trade.Click_Sell);
            trade.window_details_btnUpgrade = Btn(trade.window_details, "Upgrade", trade.Click_Upgrade);
            Btn(trade.window_details, "CloseDetails", trade.Click_CloseDetails);
            trade.window_details.SetActive(false);
            return trade;
        }

        static NpcDialogWindow BuildNpcDialog(GameObject canvas)
        {
            var go = Window(canvas, "NpcDialogWindow");
            var dialog = go.AddComponent<NpcDialogWindow>();
            dialog.title = Label(go, "Title");
            dialog.text = Label(go, "Text");
            dialog.btn_ok = Btn(go, "OK", dialog.Click_OK, "");
            dialog.btn_label_ok = dialog.btn_ok.GetComponentInChildren<Text>(true);
            dialog.btn_cancel = Btn(go, "Cancel", dialog.Click_Cancel, "");
            dialog.btn_label_cancel = dialog.btn_cancel.GetComponentInChildren<Text>(true);
            return dialog;
        }

        static MultiplayerWindow BuildMultiplayer(GameObject canvas, LANMultiplayerScript lan)
        {
            var go = Window(canvas, "MultiplayerWindow");
            var window = go.AddComponent<MultiplayerWindow>();
            Btn(go, "Close", window.Click_Close);
            window.panel_prorequired = Ui("ProRequired", go);
            Label(window.panel_prorequired, "Text", "PRO required");
            Btn(window.panel_prorequired, "GetPRO", window.Click_GetPRO);

            window.panel_default = Ui("Lan", go);
            lan.panel_lobby = Ui("Lobby", window.panel_default);
            Btn(lan.panel_lobby, "Host", lan.StartMultiplayer);
            Btn(lan.panel_lobby, "Refresh", lan.RefreshList);
            lan.list_availableSessions = Ui("Sessions", lan.panel_lobby);
            var session = Ui("Session", (Transform)null);
            Label(session, "PlayerName");
            Btn(session, "Join", null);
            lan.list_item_prefab = Engine.MakeAsset(session);
            lan.panel_host = Ui("HostPanel", window.panel_default);
            Label(lan.panel_host, "Text", "Hosting a game");
            Btn(lan.panel_host, "Stop", lan.StopMultiplayer);
            lan.panel_host.SetActive(false);
            lan.panel_client = Ui("ClientPanel", window.panel_default);
            Label(lan.panel_client, "Text", "Joined a game");
            Btn(lan.panel_client, "Leave", lan.LeaveMultiplayer);
            lan.panel_client.SetActive(false);
            return window;
        }

        static DailyGiftWindow BuildDailyGift(GameObject canvas)
        {
            var go = Window(canvas, "DailyGiftWindow");
            var gift = go.AddComponent<DailyGiftWindow>();
            Label(go, "Title", "Daily gift");
            gift.item_icon = Img(go, "ItemIcon");
            gift.button_Collect = Btn(go, "Collect", gift.Click_Collect);
            gift.button_Ad = Btn(go, "CollectAd", gift.Click_CollectAd);
            return gift;
        }
    }
}
