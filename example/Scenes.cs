/*
 * Builds both scenes in code: Register gives Engine a builder per scene index, and each builder
 * creates objects through small helpers and fills the game's public fields and listeners. Game
 * gets a scaled camera, the model, music, a canvas with the ads, parental gate and language
 * buttons, and a Game object whose children are CashRegister, Market and Table in that order.
 * Market and Table are built active, so every field is set, then hidden. Sprites use 100 pixels a
 * unit, so each sprite's bounds equal the width and height asked for in world units.
 */
using System;
using System.Linq;
using Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part of the scene files: scene 0 (Intro) and scene 1 (the game), with their
    /// objects and public fields filled in. Art is missing, so sprites and clips are blank.
    /// World units: the camera shows 14.4 across (targetWidth 720 at 50 pixels a unit); UI in pixels.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These are parallel to prices and to every clothe array built below, all made in this
        /// order; for example, id 4 is the necklace at 25.
        /// </summary>
        public static readonly string[] clotheNames = { "dress", "crown", "shoes", "skirt", "necklace", "handbag" };
        public static readonly float[] prices = { 15, 20, 5, 10, 25, 30 };
        /// <summary>
        /// A key's code is its index here: digits 0 to 9 are their own value, then point 10, equals
        /// 11, plus 12, minus 13, times 14 and divide 15.
        /// </summary>
        static readonly string[] keys = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "point", "equals", "plus", "minus", "times", "divide" };
        /// <summary>
        /// This is the on-screen layout, four keys per row from the top, translated to codes
        /// through keys.
        /// </summary>
        static readonly string[] keypad = { "7", "8", "9", "divide", "4", "5", "6", "times", "1", "2", "3", "minus", "0", "point", "equals", "plus" };

        public static void Register()
        {
            // Index 0 matches the Engine.LoadScene(0) in Main.
            Engine.RegisterScene(0, "Intro", BuildIntro);
            Engine.RegisterScene(1, "Game", BuildGame);
        }

        /// <summary>
        /// For example, Blank(2, 0.5f) is a 200 by 50 pixel texture at 100 pixels a unit, so the
        /// sprite measures 2 by 0.5 units.
        /// </summary>
        static Sprite Blank(float width, float height)
            => Sprite.Create(new Texture2D((int)(width * 100), (int)(height * 100)), new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f), 100);

        /// <summary>
        /// The clip is mono at 8000 samples a second. Clip("key", 0.1f) has 800 samples and length
        /// 0.1, which playAudioClip returns.
        /// </summary>
        static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);

        /// <summary>
        /// The parent is set first, so x and y end up relative to it; with a null parent they are
        /// world coordinates.
        /// </summary>
        static GameObject Node(string name, Transform parent, float x, float y, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>A sprite of the given size; with a tag or a touch it gets a collider of the same size.</summary>
        static GameObject Item(string name, Transform parent, float x, float y, float width, float height, int order, string tag = null, bool touchable = true)
        {
            GameObject go = Node(name, parent, x, y, typeof(SpriteRenderer));
            var renderer = go.GetComponent<SpriteRenderer>();
            renderer.sprite = Blank(width, height);
            renderer.sortingOrder = order;
            if (tag != null) go.tag = tag;
            // Only touchable decides whether a collider is added; a tag alone adds none.
            if (touchable) go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            return go;
        }

        static AudioSource Source(string name, Transform parent, AudioClip clip = null)
        {
            AudioSource source = Node(name, parent, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
            source.clip = clip;
            // Sources stay silent until code plays them.
            source.playOnAwake = false;
            return source;
        }

        static GameObject Panel(string name, Transform parent, float x, float y, float width, float height)
        {
            // With RectTransform among the components, the transform is a RectTransform that can
            // be cast to set the size in pixels.
            GameObject go = Node(name, parent, x, y, typeof(RectTransform), typeof(Image));
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        static Button UIButton(string name, Transform parent, float x, float y, Action onClick)
        {
            // Every UI button is 80 by 60 pixels; the lambda adapts the Action to the listener
            // type onClick takes.
            Button button = Panel(name, parent, x, y, 80, 60).AddComponent<Button>();
            button.onClick.AddListener(() => onClick());
            return button;
        }

        static T Text<T>(string name, Transform parent, float x, float y, string nameID = null) where T : TMP_Text
        {
            // With a nameID, the text sits on a 600 by 80 panel and gets a MultilanguageText with
            // that id; without one, it sits on a bare node.
            GameObject go = nameID == null ? Node(name, parent, x, y) : Panel(name, parent, x, y, 600, 80);
            T text = go.AddComponent<T>();
            if (nameID != null) go.AddComponent<MultilanguageText>().nameID = nameID;
            return text;
        }

        static void BuildIntro()
        {
            Camera();
            GameObject intro = Node("Intro", null, 0, 0, typeof(Intro));
            GameObject loading = Item("loading", intro.transform, 0, -3, 2, 0.5f, 0, touchable: false);
            loading.SetActive(false);
            intro.GetComponent<Intro>().loadingSprite = loading;
        }

        static GameObject Camera()
        {
            // The MainCamera tag lets Camera.main, used by Host.ToScreen, find this camera; at z
            // -10 it is in front of the sprites at z 0.
            GameObject camera = Node("Main Camera", null, 0, 0, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        static void BuildGame()
        {
            var camera = Camera().AddComponent<ScaleWidthCamera>();
            camera.pixelsToUnits = 50;
            camera.targetWidth = 720;
            Node("InitModel", null, 0, 0, typeof(InitModel));

            GameObject music = Node("MusicManager", null, 0, 0, typeof(AudioSource));
            music.GetComponent<AudioSource>().clip = Clip("music-default", 60);
            music.AddComponent<MusicManager>().tracks = new[] { Clip("music-market", 60), Clip("music-table", 60) };

            Transform canvas = Node("Canvas", null, 0, 0, typeof(RectTransform)).transform;
            BuildAds(canvas);
            UIButton("button-english", canvas, 60, 660, () => MultilanguageManager.instance.changeLanguage(MultilanguageManager.ENG));
            UIButton("button-spanish", canvas, 150, 660, () => MultilanguageManager.instance.changeLanguage(MultilanguageManager.SPA));

            GameObject game = Node("Game", null, 0, 0, typeof(Game));
            // The order of these three children is what GetChild(Game.MINIGAME_MARKET) in
            // GameControllerCashRegister and the names in Host.Screen rely on.
            Node("CashRegister", game.transform, 0, 0, typeof(GameControllerCashRegister));
            GameObject marketObject = Node("Market", game.transform, 0, 0, typeof(TouchHandler), typeof(AudioSource), typeof(GameControllerMarket));
            GameObject tableObject = Node("Table", game.transform, 0, 0, typeof(AudioSource), typeof(GameControllerTable));
            BuildMarket(marketObject.GetComponent<GameControllerMarket>(), canvas, camera);
            BuildTable(tableObject.GetComponent<GameControllerTable>(), canvas);
            // Only CashRegister stays active after the build.
            marketObject.SetActive(false);
            tableObject.SetActive(false);
        }

        static void BuildAds(Transform canvas)
        {
            GameObject adsObject = Node("GarnorexAds", null, 0, 0, typeof(RectTransform));
            var ads = adsObject.AddComponent<GarnorexAds>();
            // One blank icon is made per DEFAULT_PACKAGE_APPS entry, so the two arrays have the
            // same length.
            ads.spritesAppIcons = GarnorexAds.DEFAULT_PACKAGE_APPS.Select(p => Blank(1, 1)).ToArray();

            GameObject panel = Panel("more-apps-panel", canvas, 640, 360, 800, 500);
            // The four app buttons sit 160 pixels apart, at x = -240, -80, 80 and 240, and each
            // passes its own index to openMoreApps.
            ads.imagesAppPanel = Enumerable.Range(0, 4).Select(i =>
                UIButton("app-" + i, panel.transform, -240 + 160 * i, 0, () => GarnorexAds.instance.openMoreApps(i)).GetComponent<Image>()).ToArray();
            UIButton("button-close-apps", panel.transform, 360, 210, () => panel.SetActive(false));
            Text<TextMeshProUGUI>("more-apps-title", panel.transform, 0, 200, "more_apps");
            panel.SetActive(false);

            GameObject gate = Panel("parental-gate", canvas, 640, 360, 800, 500);
            gate.AddComponent<AudioSource>().clip = Clip("gate-key", 0.1f);
            var parental = gate.AddComponent<ParentalControl>();
            parental.modalLockPassTexts = Enumerable.Range(0, 3).Select(i => Text<TextMeshProUGUI>("gate-word-" + i, gate.transform, -200 + 200 * i, 150)).ToArray();
            for (int n = 0; n < 10; n++)
            {
                // The copy gives each listener its own digit; capturing n instead would hand all
                // ten listeners the loop's final value, 10.
                int key = n;
                UIButton("gate-" + n, gate.transform, -360 + 80 * n, -100, () => parental.pressKeyUnlockPanel(key));
            }
            // The more-apps panel only opens here, after the gate is passed.
            parental.addCompleteCallback(() =>
            {
                panel.SetActive(true);
                GarnorexAds.instance.updateRandomImage();
            });
            gate.SetActive(false);
            ads.parentalControl = parental;

            // The more-apps button opens the parental gate, not the panel.
            ads.buttonMoreApps = UIButton("button-more-apps", canvas, 1200, 660, () => parental.openUnlockPanel()).gameObject;
        }

        static void BuildMarket(GameControllerMarket market, Transform canvas, ScaleWidthCamera camera)
        {
            Transform root = market.transform;
            market.camera = camera;
            market.audioSource = market.GetComponent<AudioSource>();
            market.minigamePanel = Text<TextMeshProUGUI>("market-panel", canvas, 640, 620, "scan_clothes").gameObject;
            market.minigamePanel.SetActive(false);
            // Host.Screen looks this text up by the name "display".
            market.textMeshProDisplay = Text<TextMeshPro>("display", root, 3.4f, 3.3f);

            Transform keypadObject = Node("keypad", root, 0, 0).transform;
            market.audioSourceKey = keypadObject.gameObject.AddComponent<AudioSource>();
            market.audioSourceKey.clip = Clip("key", 0.1f);
            for (int i = 0; i < keypad.Length; i++)
            {
                // For example, keypad[3] is "divide", giving code 15, and keypad[0] is "7", giving
                // code 7.
                int code = Array.IndexOf(keys, keypad[i]);
                // The key at i goes to column i % 4 and row i / 4; "equals" at i = 14 is column 2,
                // row 3, so it sits at (3.8, 0).
                var touch = Item("key-" + keypad[i], keypadObject, 2f + 0.9f * (i % 4), 2.4f - 0.8f * (i / 4), 0.8f, 0.7f, 5).AddComponent<TouchEvent>();
                touch.onTouchClick.AddListener(() => market.pressKey(code));
            }

            GameObject box = Item("cash-box", root, 3.4f, GameControllerMarket.BOX_POS_Y, 3f, 1.2f, 5);
            box.AddComponent<TouchEvent>().onTouchClick.AddListener(market.buttonOpenBox);
            market.gameObjectCashBox = box;
            for (int i = 0; i < 3; i++)
                Item("drawer-bill-" + new[] { 20, 10, 5 }[i], box.transform, -0.9f + 0.9f * i, -0.35f, 0.7f, 0.45f, 6, "FixedBills").AddComponent<FixedBills>();

            GameObject card = Item("credit-card", root, 6.2f, 1.2f, 1.2f, 0.8f, 5);
            // The card reacts on touch end, while the keys and the box react on click.
            card.AddComponent<TouchEvent>().onTouchEnded.AddListener(market.passCreditCard);
            market.gameObjectCreditCard = card;

            market.shoppingBag = Item("shopping-bag", root, -6f, -2.8f, 1.5f, 1.5f, 2, touchable: false);
            GameObject handle = Node("scanner-handle", root, -1.2f, 1f);
            // The scanner sits under a handle node at (-1.2, 1). Its bag is the shopping bag,
            // where Scanner moves each scanned clothe.
            market.scanner = Item("scanner", handle.transform, 0, 0, 1f, 1f, 10, "Scanner").AddComponent<Scanner>();
            market.scanner.bag = market.shoppingBag.transform;

            market.itemsParent = Node("items", root, 0, 0).transform;
            // Clothes start hidden at (0, 1) under the Market root, and their index is their id.
            market.clothes = clotheNames.Select(n =>
            {
                GameObject clothe = Item("clothe-" + n, root, 0, 1f, 1f, 1f, 8);
                clothe.AddComponent<Clothes>();
                clothe.SetActive(false);
                return clothe;
            }).ToArray();
            market.pricesClothes = prices;
            market.clothesPriceSound = clotheNames.Select(n => Clip("price-" + n)).ToArray();

            market.handTuto = Item("hand-tuto", root, 0, 0, 0.6f, 0.6f, 20, touchable: false);
            market.wallet = Node("wallet", root, -8f, -1.5f);
            // Six piles run from y 1.2 down to -1.3 in steps of 0.5.
            foreach (int i in Enumerable.Range(0, 6)) Node("pile-" + i, market.wallet.transform, 0, 1.2f - 0.5f * i);
            // The first four bill sprites are 1.2 by 0.45 and the last two are 0.45 square,
            // matching the two deposit renderers below.
            market.spritesBills = Enumerable.Range(0, 6).Select(i => i < 4 ? Blank(1.2f, 0.45f) : Blank(0.45f, 0.45f)).ToArray();
            market.spriteRendererBill = Item("deposited-bill", root, 3.4f, -3.5f, 1.2f, 0.45f, 7, touchable: false).GetComponent<SpriteRenderer>();
            market.spriteRendererCoin = Item("deposited-coin", root, 4.4f, -3.5f, 0.45f, 0.45f, 7, touchable: false).GetComponent<SpriteRenderer>();

            market.fadeTransition = Node("fade", root, 0, 0, typeof(FadeLocalTransition)).GetComponent<FadeLocalTransition>();
            market.fadeTransition.fadeOutTexture = new Texture2D(1, 1);

            market.audioClipOpenCashRegister = Clip("open-register");
            market.audioClipCloseCashRegister = Clip("close-register");
            market.audioClipTransition = Clip("scan");
            market.audioClipPickScanner = Clip("pick-scanner");
            market.audioClipBackScanner = Clip("back-scanner");
            market.audioClipSlide = Clip("card-slide");
            market.audioClipTakeBill = Clip("take-bill");
            market.audioClipDepositBill = Clip("deposit-bill");
            market.audioClipDropBill = Clip("drop-bill");
            market.audioSourceMotorBand = Source("belt-motor", root, Clip("motor", 1));
            market.audioSourceSecond = Source("audio-second", root);
            market.audioSourceThird = Source("audio-third", root);
            market.audioSourceVoice = Source("audio-voice", root);
        }

        static void BuildTable(GameControllerTable table, Transform canvas)
        {
            Transform root = table.transform;
            table.audioSource = table.GetComponent<AudioSource>();
            table.minigamePanel = Text<TextMeshProUGUI>("table-panel", canvas, 640, 620, "table_title").gameObject;
            table.minigamePanel.SetActive(false);
            table.shoppingBag = Item("table-bag", root, -6f, -2.8f, 1.5f, 1.5f, 2, touchable: false);
            table.parentToys = Node("toys", root, 0, 0);
            table.animationPosition = Node("show-spot", root, 0, 0.5f).transform;
            // Five spots at x = -4, -2, 0, 2 and 4 match the five slots of clotheSequence.
            table.positions = Enumerable.Range(0, 5).Select(i => Node("spot-" + i, root, -4 + 2 * i, -1.8f).transform).ToArray();
            table.clothes = clotheNames.Select(n =>
            {
                GameObject clothe = Item("table-" + n, root, 0, 0, 1f, 1f, 8);
                clothe.SetActive(false);
                // The index of each TableClothe matches the clothe ids used by the market.
                return clothe.AddComponent<TableClothe>();
            }).ToArray();
            table.textWord = Text<TextMeshPro>("word", root, 0, 3f);
            table.audioClipShowClothe = Clip("show-clothe");
        }
    }
}
