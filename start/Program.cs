/*
 * Builds the game's one scene in code and drives it from a console. Boot creates the gun assets
 * and the best-line asset, registers them with Resources, registers Build as the "Game" scene's
 * builder and loads it. Build runs again on each later load of that scene, and the statics it
 * reads give every rebuild the same assets. Main reads one command per line, Run turns it into
 * frames, a tap or a button press, and Screen prints the resulting state as text. Objects are
 * named after their view type and field or handler, and Press matches those names and Screen
 * prints them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the "Game" scene in code as the engine would load it, runs frames,
/// sends taps and button presses and prints the screen.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Set once in Boot and read by Build, so each rebuild of the scene gives its views these same
    /// objects instead of new ones.
    /// </summary>
    static GameObject s_BestLine;
    static Sprite s_VibrationOn;
    static Sprite s_VibrationOff;

    /// <summary>
    /// Paired by index: the pack at c_PackIds[i] is worth c_PackDiamonds[i], so "diamonds_200"
    /// credits 200. Build gives these arrays to both the shop's IAPButtons and PurchaseDelegate, so
    /// the ids the buttons buy are the ones OnPurchaseCompleted finds with IndexOf.
    /// </summary>
    public static readonly string[] c_PackIds = { "diamonds_50", "diamonds_200", "diamonds_500" };
    public static readonly int[] c_PackDiamonds = { 50, 200, 500 };

    /// <summary>Keeps the preferences in the given file, registers the assets and loads the scene.</summary>
    public static void Boot(string _PrefsPath)
    {
        PlayerPrefs.Load(_PrefsPath);
        s_BestLine = new GameObject("BestLine");
        s_VibrationOn = new Sprite { name = "vibration on" };
        s_VibrationOff = new Sprite { name = "vibration off" };
        List<UnityEngine.Object> prefabs = new List<UnityEngine.Object> { s_BestLine };
        List<UnityEngine.Object> guns = new List<UnityEngine.Object>();
        // Aligned by index with prices. A price of 0 makes a gun free (m_Buyable false), so Base,
        // Revolver and Shotgun are free, Minigun costs 100 and Laser 300, and m_Order = i keeps
        // the free ones first.
        string[] names = { "Base", "Revolver", "Shotgun", "Minigun", "Laser" };
        int[] prices = { 0, 0, 0, 100, 300 };
        for(int i = 0; i < names.Length; i++)
        {
            SkinData skin = ScriptableObject.CreateInstance<SkinData>();
            skin.m_SkinName = names[i];
            skin.m_Order = i;
            skin.m_Buyable = prices[i] > 0;
            skin.m_Price = prices[i];
            skin.m_SkinPrefab = new GameObject(names[i]);
            // Kinematic until Gun.Update launches it. In the stub physics a force changes velocity
            // by force / mass per second. With mass 1.5 and the unit recoil direction (0.6, 0.8),
            // a shot of power 600 adds (360, 480) of force, which over one 1/60 s step adds (4,
            // 5.33) to the velocity, besides gravity.
            Rigidbody2D body = skin.m_SkinPrefab.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.mass = 1.5f;
            skin.m_SkinPrefab.AddComponent<Gun>().m_RecoilDirection = new Vector2(0.6f, 0.8f);
            // A selection slot: the root Button is what gets pressed. Its hidden Pill child holds
            // the Price text, which Screen would print after the nearest Button ancestor, as
            // "Laser/Price".
            skin.m_SkinPreview = new GameObject(names[i]);
            skin.m_SkinPreview.AddComponent<Button>();
            GameObject pill = Obj("Pill", skin.m_SkinPreview.transform);
            Txt("Price", pill.transform);
            pill.SetActive(false);
            // Screen prints an image showing this sprite as "[Laser preview]".
            skin.m_WhitePreview = new Sprite { name = names[i] + " preview" };
            prefabs.Add(skin.m_SkinPrefab);
            prefabs.Add(skin.m_SkinPreview);
            guns.Add(skin);
        }
        // Both folders are filled before the scene is built and woken, so they already exist when
        // its scripts first run.
        Resources.Register("Prefabs", prefabs.ToArray());
        Resources.Register("Guns", guns.ToArray());
        // LoadScene runs Build and then sends Awake and OnEnable. The Frame after it runs each
        // Start, so the first screen Main prints already shows started views.
        Host.scenes["Game"] = Build;
        Host.LoadScene("Game");
        Host.Frame();
    }

    /// <summary>
    /// Run by Host.LoadScene for each load of "Game". Each view is a root object named after its
    /// type, and its texts and buttons are children named "Type.field" or "Type.Handler", such as
    /// "MoneyView.m_MoneyText". Press commands and the printed screen use these names.
    /// </summary>
    static void Build()
    {
        GameManager game = View<GameManager>();
        game.m_BestLinePrefab = s_BestLine;
        View<StatsManager>();

        MoneyView money = View<MoneyView>();
        money.m_MoneyText = Txt(money, "m_MoneyText");
        money.m_AddedMoneyText = Txt(money, "m_AddedMoneyText");
        CurrencyView currency = View<CurrencyView>();
        currency.m_CurrencyText = Txt(currency, "m_CurrencyText");
        BulletView bullets = View<BulletView>();
        bullets.m_CountText = Txt(bullets, "m_CountText");
        ScoreView score = View<ScoreView>();
        score.m_ScoreText = Txt(score, "m_ScoreText");
        score.m_NewRecordText = Txt(score, "m_NewRecordText");
        score.m_NewRecordText.text = "NEW RECORD";
        // Rises from 0 to 1 at its middle and falls back to 0 at its end.
        score.m_Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        UpgradeView upgrade = View<UpgradeView>();
        // Screen's Visible check hides every text and image under this view whenever the group's
        // alpha is 0 or less.
        upgrade.gameObject.AddComponent<CanvasGroup>();
        // A root object rather than a child of the view, so it is named "UpgradeView.Play" but
        // sits outside the view's CanvasGroup.
        Btn(null, upgrade.Play);
        upgrade.m_TapToPlayText = Txt(upgrade, "m_TapToPlayText");
        upgrade.m_TapToPlayText.text = "TAP TO PLAY";
        // Each call wires four fields by name; "FirstShot" is the one bound to UpgradeCanonPower.
        Upgrade(upgrade, "BulletCount", upgrade.UpgradeBulletCount);
        Upgrade(upgrade, "BulletPower", upgrade.UpgradeBulletPower);
        Upgrade(upgrade, "FirstShot", upgrade.UpgradeCanonPower);
        Upgrade(upgrade, "OfflineEarning", upgrade.UpgradeOfflineEarning);
        upgrade.m_BestScoreText = Txt(upgrade, "m_BestScoreText");

        RewardView reward = View<RewardView>();
        reward.m_Description = Txt(reward, "m_Description");
        reward.m_Quantity = Txt(reward, "m_Quantity");
        Btn(reward.transform, reward.OnCollectButton);
        Btn(reward.transform, reward.OnCollectDoubleButton);

        SkinUnlockedView unlocked = View<SkinUnlockedView>();
        // The cast holds because every GameObject in the engine stub gets a RectTransform as its
        // transform.
        unlocked.m_SkinContainer = (RectTransform)Obj("SkinUnlockedView.m_SkinContainer", unlocked.transform).transform;
        Btn(unlocked.transform, unlocked.OnEquipButton);
        Btn(unlocked.transform, unlocked.OnReturnButton);

        InfoView info = View<InfoView>();
        info.m_Description = Txt(info, "m_Description");
        Btn(info.transform, info.CloseView);

        ConfirmationView confirmation = View<ConfirmationView>();
        confirmation.m_Description = Txt(confirmation, "m_Description");
        Btn(confirmation.transform, confirmation.OnConfirm);
        Btn(confirmation.transform, confirmation.OnCancel);

        ProgressionView progression = View<ProgressionView>();
        progression.m_ProgressionBar = Obj("ProgressionView.m_ProgressionBar", progression.transform);
        Transform bar = progression.m_ProgressionBar.transform;
        progression.m_GunImage = Obj("ProgressionView.m_GunImage", bar).AddComponent<Image>();
        progression.m_FillBar = Obj("ProgressionView.m_FillBar", bar).AddComponent<Image>();
        // Uses the name-and-parent overload because the text's parent is the bar, not the view.
        progression.m_PercentText = Txt("ProgressionView.m_PercentText", bar);

        SkinView skins = View<SkinView>();
        skins.m_Group = (RectTransform)Obj("SkinView.m_Group", skins.transform).transform;
        skins.m_SkinSelector = (RectTransform)Obj("SkinView.m_SkinSelector", skins.m_Group).transform;
        Btn(skins.transform, skins.OnReturnButton);

        OptionsView options = View<OptionsView>();
        options.m_SettingsMenu = Obj("OptionsView.m_SettingsMenu", options.transform);
        Transform menu = options.m_SettingsMenu.transform;
        options.m_VibrationOn = s_VibrationOn;
        options.m_VibrationOff = s_VibrationOff;
        // The Image is where the vibration on and off sprites show; Screen prints it as
        // "[vibration on]" or "[vibration off]".
        options.m_VibrationButton = Btn(menu, options.OnVibrationsButton).gameObject;
        options.m_VibrationButton.AddComponent<Image>();
        options.m_NoAdsButton = Btn(menu, options.OnNoAdsButton).gameObject;
        options.m_RestoreButton = Btn(menu, options.OnRestoreButton).gameObject;
        options.m_PolicyButton = Btn(menu, options.OnPolicyButton).gameObject;
        // FindObjectsOfType skips inactive objects, so this button is neither listed nor pressable
        // until something activates it.
        options.m_PolicyButton.SetActive(false);
        Btn(options.transform, options.OnSettingsButton);
        Btn(options.transform, options.OnGunButton);
        Btn(options.transform, options.OnIAPButton);

        IAPView shop = View<IAPView>();
        Btn(shop.transform, shop.OnReturnButton);
        Btn(shop.transform, shop.SelectDiamondMenu);
        Btn(shop.transform, shop.SelectMultiplierMenu);
        Btn(shop.transform, shop.SelectTimewarpMenu);
        shop.m_DiamondGroup = Obj("IAPView.m_DiamondGroup", shop.transform);
        for(int i = 0; i < c_PackIds.Length; i++)
        {
            // Named per product, such as "IAPButton.diamonds_50", so each pack can be pressed by
            // name. Its Price text prints as "IAPButton.diamonds_50/Price".
            IAPButton pack = Shop<IAPButton>("IAPButton." + c_PackIds[i], shop.m_DiamondGroup);
            pack.m_ProductId = c_PackIds[i];
            pack.m_PriceText = Txt("Price", pack.transform);
        }
        shop.m_MultiplierGroup = Obj("IAPView.m_MultiplierGroup", shop.transform);
        float[] values = { 2, 3 };
        int[] multiplierPrices = { 50, 150 };
        for(int i = 0; i < values.Length; i++)
        {
            // values[i] prints as "2" or "3", giving "MultiplierButton.x2" at 50 and
            // "MultiplierButton.x3" at 150.
            MultiplierButton multiplier = Shop<MultiplierButton>("MultiplierButton.x" + values[i], shop.m_MultiplierGroup);
            multiplier.m_Value = values[i];
            multiplier.m_Price = multiplierPrices[i];
            multiplier.m_PriceText = Txt("Price", multiplier.transform);
        }
        shop.m_TimewarpGroup = Obj("IAPView.m_TimewarpGroup", shop.transform);
        int[] hours = { 2, 8 };
        int[] timewarpPrices = { 20, 60 };
        for(int i = 0; i < hours.Length; i++)
        {
            // Gives "TimewarpButton.2h" at 20 and "TimewarpButton.8h" at 60.
            TimewarpButton timewarp = Shop<TimewarpButton>("TimewarpButton." + hours[i] + "h", shop.m_TimewarpGroup);
            timewarp.m_HourCount = hours[i];
            timewarp.m_Price = timewarpPrices[i];
            timewarp.m_PriceText = Txt("Price", timewarp.transform);
        }

        PurchaseDelegate purchase = View<PurchaseDelegate>();
        purchase.m_DiamondProductIds = c_PackIds;
        purchase.m_DiamondCounts = c_PackDiamonds;

        GameObject cameraObject = Obj("MainCamera", null);
        cameraObject.transform.position = new Vector3(0, 0, -10);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<FixedWidthCamera>();
        MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();
        mainCamera.m_Background = Obj("MainCamera.m_Background", cameraObject.transform).AddComponent<MeshRenderer>();
        mainCamera.m_Background.material = new Material();
        mainCamera.m_TransitionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        mainCamera.m_MovingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        mainCamera.m_BestScoreEffect = Obj("MainCamera.m_BestScoreEffect", cameraObject.transform).AddComponent<ParticleSystem>();
        mainCamera.m_MoneyEffect = Obj("MainCamera.m_MoneyEffect", cameraObject.transform).AddComponent<ParticleSystem>();
    }

    static GameObject Obj(string _Name, Transform _Parent)
    {
        GameObject go = new GameObject(_Name);
        // SetParent keeps the world position, and a new object starts at the origin. A child of
        // the camera at (0, 0, -10) therefore gets local position (0, 0, 10) and stays at the
        // origin.
        go.transform.SetParent(_Parent);
        return go;
    }

    static T View<T>() where T : Component, new()
    {
        return Obj(typeof(T).Name, null).AddComponent<T>();
    }

    static Text Txt(string _Name, Transform _Parent)
    {
        return Obj(_Name, _Parent).AddComponent<Text>();
    }

    static Text Txt(Component _View, string _Field)
    {
        // "ScoreView" and "m_ScoreText" give a child named "ScoreView.m_ScoreText".
        return Txt(_View.GetType().Name + "." + _Field, _View.transform);
    }

    /// <summary>A button named after its handler, View.Handler.</summary>
    static Button Btn(Transform _Parent, UnityAction _OnClick)
    {
        // Named from the delegate's target type and method name, so upgrade.Play gives
        // "UpgradeView.Play".
        Button button = Obj(_OnClick.Target.GetType().Name + "." + _OnClick.Method.Name, _Parent).AddComponent<Button>();
        button.onClick.AddListener(_OnClick);
        return button;
    }

    /// <summary>An upgrade's button, level, price and overlay, set on the UpgradeView's fields named after it.</summary>
    static void Upgrade(UpgradeView _View, string _Name, UnityAction _OnClick)
    {
        // "FirstShot" reads the fields m_FirstShotButton, m_FirstShotLevel, m_FirstShotPrice and
        // m_FirstShotOverlay. GetField with no flags finds only public instance fields, so each
        // must be public and spelled exactly; a missing one yields null and SetValue then throws.
        string field = "m_" + _Name;
        typeof(UpgradeView).GetField(field + "Button").SetValue(_View, Btn(_View.transform, _OnClick));
        typeof(UpgradeView).GetField(field + "Level").SetValue(_View, Txt(_View, field + "Level"));
        typeof(UpgradeView).GetField(field + "Price").SetValue(_View, Txt(_View, field + "Price"));
        typeof(UpgradeView).GetField(field + "Overlay").SetValue(_View, Obj("UpgradeView." + field + "Overlay", _View.transform).AddComponent<Image>());
    }

    /// <summary>A shop button: a Button beside the script that wires it.</summary>
    static T Shop<T>(string _Name, GameObject _Group) where T : Component, new()
    {
        // The Button goes on first, so the object is a pressable button under the shop name as
        // well as carrying the script returned.
        GameObject go = Obj(_Name, _Group.transform);
        go.AddComponent<Button>();
        return go.AddComponent<T>();
    }

    // ==========================================================

    /// <summary>Clicks the first button of that name that is shown and can be pressed.</summary>
    static bool Press(string _Name)
    {
        // Scans only active objects, in creation order, and moves past same-named buttons whose
        // Press returns false.
        foreach(Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            if(button.gameObject.name == _Name && button.Press()) return true;
        return false;
    }

    /// <summary>Runs one command: tap, press NAME or wait SECONDS; returns the screen.</summary>
    public static string Run(string _Command)
    {
        // Splits once, so everything after the first space is the argument.
        string[] words = _Command.Trim().Split(' ', 2);
        switch(words[0])
        {
            case "tap":
                Host.Tap();
                break;
            case "press":
                // No frame runs when the press fails; a bare "press" reports an empty name.
                if(words.Length < 2 || !Press(words[1])) return (words.Length < 2 ? "" : words[1]) + " is not shown or can't be pressed";
                // One frame after the click lets Update, coroutines, destroys and any pending
                // scene load react before the screen is read.
                Host.Frame();
                break;
            case "wait":
                // Converts seconds to frames at 60 per second, rounded, and reads them with the
                // invariant culture: "wait 0.5" runs 30 frames, "wait" alone 60, and a zero or
                // negative time none.
                int frames = Mathf.RoundToInt(float.Parse(words.Length < 2 ? "1" : words[1], CultureInfo.InvariantCulture) * 60);
                for(int i = 0; i < frames; i++) Host.Frame();
                break;
            default:
                // "quit" is caught in Main and never gets here; any unknown word runs no frame and
                // returns this help.
                return "commands: tap, press NAME, wait SECONDS, quit";
        }
        return Screen();
    }

    /// <summary>The gun, the camera, each shown text, each shown image's sprite (not under a faded group), then the buttons that can be pressed.</summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // The line is left out when no Gun is active.
        Gun gun = UnityEngine.Object.FindObjectOfType<Gun>();
        if(gun != null) screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "gun: {0} at {1:F2}, {2:F2}", gun.gameObject.name, gun.transform.position.x, gun.transform.position.y));
        MainCamera view = MainCamera.Instance;
        // F2 with the invariant culture prints numbers such as "1.50" whatever the machine's
        // locale.
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera at {0:F2}, {1:F2}, size {2:F2}: left {3:F2}, right {4:F2}, bottom {5:F2}", view.transform.position.x,
            view.transform.position.y, view.GetComponent<Camera>().orthographicSize, view.leftX, view.rightX, view.bottomY));
        GameObject bestLine = GameObject.Find("BestLine");
        // Only the first active object named BestLine is reported, and only its x.
        if(bestLine != null) screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "best line at {0:F2}", bestLine.transform.position.x));
        foreach(Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if(text.enabled && Visible(text)) screen.AppendLine(Name(text) + ": " + text.text.Replace("\n", " ") + (text.color.a < 1 ? string.Format(CultureInfo.InvariantCulture, " (alpha {0:F2})", text.color.a) : ""));
        foreach(Image image in UnityEngine.Object.FindObjectsOfType<Image>())
            if(image.enabled && image.sprite != null && Visible(image)) screen.AppendLine(Name(image) + ": [" + image.sprite.name + "]");
        List<string> buttons = new List<string>();
        foreach(Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            if(button.IsInteractable()) buttons.Add(button.gameObject.name);
        screen.Append("buttons: " + string.Join(", ", buttons));
        return screen.ToString();
    }

    // Under no group that has faded out.
    static bool Visible(Component _Component)
    {
        // Walks from the component up to the root. Any CanvasGroup on the way with alpha 0 or less
        // hides it, while a low but positive alpha still counts as shown.
        for(Transform t = _Component.transform; t != null; t = t.parent)
            if(t.GetComponent<CanvasGroup>() != null && t.GetComponent<CanvasGroup>().alpha <= 0) return false;
        return true;
    }

    // Names a text inside a button after that button too, since slots and shop buttons share names.
    static string Name(Component _Component)
    {
        // Starts at the parent and takes the nearest Button ancestor, so "Price" under the
        // 50-diamond pack reads "IAPButton.diamonds_50/Price".
        for(Transform t = _Component.transform.parent; t != null; t = t.parent)
            if(t.GetComponent<Button>() != null) return t.gameObject.name + "/" + _Component.gameObject.name;
        return _Component.gameObject.name;
    }
}

public static class Program
{
    /// <summary>Arguments: the preferences file (default prefs.txt), --no-video to have no rewarded video, --skip-video to close each one before its end.</summary>
    public static void Main(string[] _Args)
    {
        // Flags set VoodooSauce's video switches before the scene boots. Any other argument is the
        // preferences path, and the last one given wins.
        string prefs = "prefs.txt";
        foreach(string arg in _Args)
        {
            if(arg == "--no-video") VoodooSauce.rewardedVideoAvailable = false;
            else if(arg == "--skip-video") VoodooSauce.rewardedVideoWatched = false;
            else prefs = arg;
        }
        GameScene.Boot(prefs);
        Console.WriteLine(GameScene.Screen());
        string line;
        // Stops at end of input or at a line that trims to "quit". Blank lines are skipped, and
        // each other line is echoed before its screen.
        while((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if(line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(GameScene.Run(line));
        }
    }
}
