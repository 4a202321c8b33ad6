/*
 * Builds a complete UI object tree in code. A visible "Screen" root holds the menu, game, HUD and
 * panels. An inactive "[Prefabs]" root holds template objects. Add<T> attaches each script and
 * fills its fields by name through reflection. Objects made without a parent are adopted by the
 * component they are assigned to, which is how most sub-objects get their place. The constructor
 * fills the public fields for callers, and History also passes the same arrays to the scoring
 * history component, so both share the same objects. AddAIs stands apart: it reaches the AI holder
 * through AIHolder.Instance rather than through a Scene instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Shared;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

namespace IXS.Host
{
    /// <summary>
    /// Unity's part: the game's scene as its editor would have made it, on a 1280 x 720 screen
    /// centred on (0, 0). It makes the GameObjects and components that the scripts expect and wires
    /// their serialized fields: arrays, script-typed fields and the prefabs, which are template
    /// objects under an inactive root. Fields that only need a blank object are left to the
    /// stand-in's placeholders.
    /// </summary>
    public class Scene
    {
        public const float Width = 1280f, Height = 720f;

        /// <summary>
        /// Set during construction: StartButton sits on the menu, and GameOver is the game-over
        /// panel's group, starting at alpha 0.
        /// </summary>
        public Button StartButton;
        public CanvasGroup GameOver;
        /// <summary>
        /// History fills Ranks, Scores and Crowns with five entries each, one per history row.
        /// </summary>
        public Text[] Ranks, Scores;
        public GameObject[] Crowns;

        /// <summary>
        /// Templates from TilePrefab, Slot, Token and History live here. The root is deactivated
        /// right after it is made, so these templates never run as live scene objects.
        /// </summary>
        private readonly Transform prefabs;

        /// <summary>
        /// Forgets the previous scene, then builds the scene; seats name the players' entries and
        /// shops, in seat order (up to five).
        /// </summary>
        public Scene(IList<string> seats)
        {
            Engine.Reset();
            var screen = Make("Screen", null).transform;
            prefabs = Make("[Prefabs]", null).transform;
            prefabs.gameObject.SetActive(false);

            var menu = Make("Menu", screen);
            // The menu's tweener is kept here so it can be handed to the game screen manager's
            // MenuTweener field below.
            var menuTween = Tweened(menu, 1f).GetComponent<zfUGUITweener>();
            menu.AddComponent<MenuManager>();
            Label("title", menu.transform, 0, 100, "IXS");
            StartButton = Make("start", menu.transform).AddComponent<Button>();

            var game = Make("Game", screen);
            Add<MainGameScreenManager>(game, "MenuTweener", menuTween);
            foreach (var type in new[] { typeof(GameHolder), typeof(MessageManager), typeof(AIHolder), typeof(SoundManager), typeof(ParameterHolder),
                typeof(ProfilePicsRepo), typeof(DataHolder), typeof(TutorialHelper), typeof(MapZoom), typeof(TileViewController), typeof(TokenAnimationHelper),
                typeof(garvoVoIdentityManager), typeof(Assets.Scripts.UI.ScoresManager) })
            {
                // Each of these scripts is added to the same "Game" object, in this order.
                game.AddComponent(type);
            }
            var bag = Make("Bag", screen, 600, -320);
            bag.AddComponent<TileAnimationHelper>().Bag = bag.transform;

            // Range(0, 79) yields 0 to 78, and Select passes each value as the id, so tile ids run
            // from 0 to 78. Tile templates are GameObjects, not Components, so Add leaves them
            // under the prefab root.
            var tiles = Enumerable.Range(0, 79).Select(TilePrefab).ToArray();
            Add<Prefabholder>(game, "Tiles", tiles, "GoldToken", Token("GoldToken"), "ScoreToken", Token("ScoreToken"));

            var hud = Make("HUD", screen, -560, 0);
            // Always makes five entries. Missing seats are named "seat N", counting from 1, and
            // any seats past five are ignored. y = 240 - 110 * i places them at 240, 130, 20, -90
            // and -200.
            Add<TurnOrderController>(hud, "players", Enumerable.Range(0, 5).Select(i => Entry(hud.transform, i < seats.Count ? seats[i] : "seat " + (i + 1), 240 - 110 * i)).ToArray());

            var scoring = Make("Scoring", screen, -100, 300);
            // The four card labels land at x = -250, -60, 130 and 320.
            Add<ScoringController>(scoring, "cardTexts", new[] { "A", "B", "C", "D" }.Select((card, i) => Label(card, scoring.transform, -250 + 190 * i, -40)).ToArray(),
                "roundText", Label("round", scoring.transform, 0, 0));
            // The prompt text is made without a parent, so Add places it under "Prompt".
            Add<ActionPromptController>(Make("Prompt", Make("PromptBar", screen, 0, 320).transform, 18, 62), "promptText", Label("text", null, 0, 0));

            var map = Make("Map", screen, 100, -20);
            Add<MapController>(map, "board", Make("board", map.transform).GetComponent<RectTransform>(), "title", Label("title", map.transform, 0, 240), "slotPrefab", Slot());

            var commerce = Make("Commerce", screen, 100, -300);
            var prices = Add<CommerceController>(commerce, "panel", commerce.AddComponent<CanvasGroup>());
            for (int i = 0; i < 3; i++)
            {
                // Each listener gets its own copy of the index. Capturing the loop variable
                // directly would make every button see 3 once the loop ends.
                int tile = i;
                Make("up " + (i + 1), commerce.transform, -60 + 60 * i, 20).AddComponent<Button>().onClick.AddListener(() => prices.RaisePrice(tile));
                Make("down " + (i + 1), commerce.transform, -60 + 60 * i, -20).AddComponent<Button>().onClick.AddListener(() => prices.LowerPrice(tile));
                Make("discard " + (i + 1), commerce.transform, -40 + 60 * i, 0).AddComponent<Button>().onClick.AddListener(() => prices.Discard(tile));
            }
            var drop = Make("ShopDrop", screen, 300, -250).AddComponent<TileShopDropController>();
            drop.AcceptDrop = true;
            drop.slotID = 2;
            // The hand slots are made without a parent. Transform[] matches Add's Component[]
            // test, so the slots end up under "Hand".
            Add<TileSlotController>(Make("Hand", screen, 100, -250), "slots", Enumerable.Range(0, 3).Select(i => Make("slot " + (i + 1), null, -60 + 60 * i, 0).transform).ToArray());

            var shops = Make("Shops", screen, 100, 160);
            Add<PlayerShopController>(shops, "playerShops", Enumerable.Range(0, 5).Select(i => Shop(shops.transform, i < seats.Count ? seats[i] : "seat " + (i + 1))).ToArray());

            var endTurn = Make("EndTurn", screen, 560, -300);
            // The Button passed as the "button" field is the same one fetched on the next line,
            // whose click calls EndTurn.
            var endTurnButton = Add<EndTurnButton>(endTurn, "button", endTurn.AddComponent<Button>());
            endTurnButton.GetComponent<Button>().onClick.AddListener(endTurnButton.EndTurn);
            Faded(Make("HotSeat", screen).AddComponent<HotSeatBlend>());
            History(screen);
            var profile = Make("Profile", screen, -300, 0);
            Tweened(profile, 0f);
            profile.AddComponent<zfTransitionQueueManager>();
            Add<SmallProfileManager>(profile, "playerName", Label("name", profile.transform, 0, 0));

            var over = Make("GameOver", screen, 300, 0);
            GameOver = Tweened(over, 0f);
            over.AddComponent<GameOverScreen>();
            Label("title", over.transform, 0, 300, "Game over");
            Make("Movement", screen).AddComponent<MovementLayerManager>();
            // The remaining panels are built last, once the menu and game objects exist.
            Screens(screen, menu.transform, game);
        }

        /// <summary>
        /// The menu's intro and kraken scenes, the input blocker, the help layer, the tutorial's box,
        /// the top bar, the question panel, the notifications and the achievements.
        /// </summary>
        private static void Screens(Transform screen, Transform menu, GameObject game)
        {
            // A plain value such as this float is stored as given; only Components are reparented
            // or treated as placeholders.
            Add<IntroAnimation>(Make("Intro", menu), "windSpeed", 1f);
            // The ".gameObject" step returns to the same object, so both components sit side by
            // side.
            Make("Kraken", menu).AddComponent<CanvasGroup>().gameObject.AddComponent<KrakenController>();
            Make("InputBlock", screen).AddComponent<Image>().gameObject.AddComponent<InputBlock>();
            Faded(Make("Help", screen).AddComponent<HelpLayer>());
            var tutorial = Tweened(Make("Tutorial", screen, 0, -200), 0f).gameObject.AddComponent<TutorialScreenManager>();
            tutorial.gameObject.AddComponent<Button>().onClick.AddListener(tutorial.Clicked);
            Make("TopPanel", screen, 0, 340).AddComponent<UI.Resource.TopPanelManager>();
            // The question panel is made inactive right after its script is added.
            Make("Question", screen).AddComponent<UI.YesNoActionPanelManager>().gameObject.SetActive(false);
            Make("Notification", screen, 0, 280).AddComponent<Assets.Scripts.UIScripts.NotificationsManager>();
            game.AddComponent<Assets.Scripts.UIScripts.AchievementsDisplayManager>();
            game.AddComponent<AchievementsManager>();
        }

        /// <summary>
        /// One AI component on the AI holder for each seat of the given kinds (easy, hard, random);
        /// null or any other kind gives no AI.
        /// </summary>
        public static List<IAIObject<IIXSAI, Game>> AddAIs(IEnumerable<string> kinds)
        {
            var holder = AIHolder.Instance.gameObject;
            // The list keeps one element per kind, in order, with null wherever no AI is made.
            // Comparisons are exact, so "Easy" or null gives null. The cast on the RandomAI branch
            // gives the nested conditionals a common type, so the EasyAI and HardAI branches
            // convert to the interface too.
            return kinds.Select(kind => kind == "easy" ? holder.AddComponent<EasyAI>() : kind == "hard" ? holder.AddComponent<HardAI>()
                : kind == "random" ? (IAIObject<IIXSAI, Game>)holder.AddComponent<RandomAI>() : null).ToList();
        }

        private static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            // The false argument keeps the local position rather than the world position, so the
            // coordinates below are relative to the parent.
            go.transform.SetParent(parent, false);
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            return go;
        }

        /// <summary>
        /// With no text given, the label starts empty.
        /// </summary>
        private static Text Label(string name, Transform parent, float x, float y, string text = "")
        {
            var label = Make(name, parent, x, y).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A panel that zfUGUITweener fades, starting at the given alpha.</summary>
        private static CanvasGroup Tweened(GameObject go, float alpha)
        {
            // Callers that need the tweener fetch it with GetComponent, since only the group is
            // returned.
            var group = go.AddComponent<CanvasGroup>();
            group.alpha = alpha;
            go.AddComponent<zfUGUITweener>();
            return group;
        }

        /// <summary>
        /// Adds the component and sets its serialized fields by name, as the editor would: objects
        /// made without a parent go under it, and the blank placeholders of those fields go away.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            // The arguments must alternate field name and value. An odd count makes fields[i + 1]
            // run past the end.
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Only objects without a parent are moved. Objects already placed elsewhere, such
                // as the history rows, keep their parent.
                if (fields[i + 1] is Component child && child.transform.parent == null)
                {
                    child.transform.SetParent(go.transform, false);
                }
                if (fields[i + 1] is Component[] children)
                {
                    foreach (var each in children.Where(c => c.transform.parent == null))
                    {
                        each.transform.SetParent(go.transform, false);
                    }
                }
                var field = Field(typeof(T), (string)fields[i]);
                // Whatever Component the field already holds has its whole GameObject destroyed,
                // so a field must not start out pointing at an object the scene still uses. Unity
                // carries out Destroy later, not at once.
                if (field.GetValue(component) is Component placeholder)
                {
                    UnityEngine.Object.Destroy(placeholder.gameObject);
                }
                // The value's runtime type must be assignable to the field, or reflection throws.
                field.SetValue(component, fields[i + 1]);
            }
            return component;
        }

        private static FieldInfo Field(Type type, string name)
        {
            // GetField does not return private fields that are declared on base classes, so the
            // search climbs the hierarchy one type at a time. If no type declares the name,
            // BaseType eventually becomes null and the next call fails.
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return field ?? Field(type.BaseType, name);
        }

        private GameObject TilePrefab(int id)
        {
            var tile = Make("Tile " + id, prefabs);
            tile.AddComponent<Image>();
            tile.AddComponent<Button>();
            // The id here matches the tile's index in the Tiles array.
            tile.AddComponent<TileDragController>().TileID = id;
            return tile;
        }

        /// <summary>A map slot: its image and four corner markers.</summary>
        private TileDropController Slot()
        {
            var slot = Make("slot", prefabs);
            slot.AddComponent<RawImage>();
            var corners = Enumerable.Range(0, 4).Select(i => Make("corner " + (i + 1), slot.transform).GetComponent<RectTransform>()).ToArray();
            foreach (var corner in corners)
            {
                corner.gameObject.AddComponent<Image>();
            }
            // The corners already sit under the slot, so Add leaves them in place.
            return Add<TileDropController>(slot, "corners", corners);
        }

        private GameObject Token(string name)
        {
            var token = Make(name, prefabs);
            token.AddComponent<Image>();
            Label("value", token.transform, 0, 0);
            return token;
        }

        /// <summary>
        /// A seat's entry in the player list: gold, score, and its board of three card slots; a click
        /// on it shows the seat's land.
        /// </summary>
        private static PlayerStatsController Entry(Transform hud, string name, float y)
        {
            var entry = Make(name, hud, 0, y);
            var board = Make("board", entry.transform, 60, 0);
            // The three card slots sit at x = 0, 25 and 50 within the board, which itself sits at
            // x = 60 in the entry.
            var slots = Enumerable.Range(0, 3).Select(i => Make("card " + (i + 1), board.transform, 25 * i, 0)).ToArray();
            var badge = Make("badge", entry.transform, -40, 0).AddComponent<Image>();
            // Each card slot carries an Image banner plus a title and a score label. The badge
            // carries the rank label inside it.
            var stats = Add<PlayerStatsController>(entry, "goldText", Label("gold", entry.transform, 0, 20), "scoreText", Label("score", entry.transform, 0, -20),
                "scoreBoard", board.GetComponent<RectTransform>(), "scoreCardBanner", slots.Select(s => s.AddComponent<Image>()).ToArray(),
                "scoreCardTitles", slots.Select(s => Label("title", s.transform, 0, 10)).ToArray(), "scoreCardScores", slots.Select(s => Label("score", s.transform, 0, -10)).ToArray(),
                "badgeImage", badge, "badgeRank", Label("rank", badge.transform, 0, 0));
            entry.AddComponent<Button>().onClick.AddListener(stats.ShowPlayerMap);
            return stats;
        }

        /// <summary>A seat's shop: three slots, each with its tile, its price marker and its discard marker.</summary>
        private static TileShopController Shop(Transform shops, string name)
        {
            var shop = Make(name, shops);
            var tween = Tweened(shop, 0f).GetComponent<zfUGUITweener>();
            var slots = Enumerable.Range(0, 3).Select(i =>
            {
                var slot = Make("slot " + (i + 1), shop.transform, -60 + 60 * i, 0);
                var price = Label("price", slot.transform, 0, -40);
                // The price and discard labels share the same spot. Faded starts both at alpha 0,
                // so neither shows at first.
                var discard = Label("discard", slot.transform, 0, -40, "x");
                // Running each slot through ToArray below makes every slot once. The array is then
                // reparented-free, since the slots already sit under the shop.
                return Add<TilePurchaseController>(slot, "priceMarker", Faded(price), "priceText", price, "deleteMarker", Faded(discard));
            }).ToArray();
            return Add<TileShopController>(shop, "tiles", slots, "shopTween", tween);
        }

        private static CanvasGroup Faded(Component marker)
        {
            var group = marker.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            return group;
        }

        /// <summary>The score panel that the game-over screen opens: one row per seat and the history columns.</summary>
        private void History(Transform screen)
        {
            // Sitting at y = -760, the panel lies below the screen, whose visible y runs from -360
            // to 360 on a 720-high screen centred on 0.
            var panel = Make("History", screen, -300, -760);
            var rows = Enumerable.Range(0, 5).Select(i => Make("row " + (i + 1), panel.transform)).ToArray();
            Ranks = rows.Select(r => Label("rank", r.transform, -60, 0)).ToArray();
            Scores = rows.Select(r => Label("score", r.transform, -20, 0)).ToArray();
            Crowns = rows.Select(r => Label("crown", r.transform, -100, 0, "crown").gameObject).ToArray();
            // Each time label sits inside its own "timer" object. That object gets the
            // CanvasGroup, which keeps its default alpha of 1.
            var timers = rows.Select(r => Label("time", Make("timer", r.transform, 20, 0).transform, 0, 0)).ToArray();
            foreach (var timer in timers)
            {
                timer.transform.parent.gameObject.AddComponent<CanvasGroup>();
            }
            var avatars = Enumerable.Range(0, 5).Select(i => Make("avatar " + (i + 1), panel.transform).AddComponent<RawImage>()).ToArray();
            foreach (var avatar in avatars)
            {
                avatar.gameObject.AddComponent<Button>();
            }

            // The card objects are made without a parent at y = 15, 0 and -15. Their Images,
            // passed below, make Add place them under the round-row template.
            var cards = Enumerable.Range(0, 3).Select(i => Make("card " + (i + 1), null, 0, 15 - 15 * i)).ToArray();
            var roundRow = Make("row", prefabs);
            Add<PlayerRoundHistory>(roundRow, "scoreCards", cards.Select(c => c.AddComponent<Image>()).ToArray(),
                "scoreCardTitles", cards.Select(c => Label("title", c.transform, 0, 0)).ToArray(), "scoreCardValues", cards.Select(c => Label("score", c.transform, 20, 0)).ToArray());
            var round = Make("round", prefabs);
            // Templates nest: the round template points at the row template, and both stay under
            // the prefab root.
            Add<RoundHistory>(round, "playerRoundHistoryPrefab", roundRow);
            var endRow = Make("row", prefabs);
            endRow.AddComponent<PlayerEndGameHistory>();
            var end = Make("end", prefabs);
            Add<EndGameHistory>(end, "playerEndGameHistoryPrefab", endRow);

            // The same Crowns, Scores and Ranks arrays exposed by this class go to the controller,
            // so changes through either one reach the same objects.
            Add<ScoringHistoryController>(panel, "crowns", Crowns, "avatars", avatars, "timers", timers, "endScorings", rows.Select(r => r.GetComponent<RectTransform>()).ToArray(),
                "endScore", Scores, "endRanking", Ranks, "roundHistoryPrefab", round, "endGameHistoryPrefab", end);
        }
    }
}
