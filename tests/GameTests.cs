/*
 * Drives the game end to end through GameScene: each test boots the scene on its own preferences
 * file, sends commands such as "press View.Method", "wait 0.5" and "tap" through Run, and reads
 * the returned screen text, whose lines are "Component.field: value" pairs ending with a "buttons:
 * " line. Frames beyond a command are stepped with Host.Frame. Everything the stubs print
 * (VoodooSauce, Handheld) is caught in m_Log, so SDK calls can be asserted. The scene, the
 * preferences and the VoodooSauce switches are static, so the assembly turns off parallel test
 * runs and Dispose puts the switches back after every test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What a player does, played through the start's scene and frame loop, then the rules it rests on.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the stubs write to the console during one test; xUnit builds a new
    /// instance for each test, so the log starts empty each time.
    /// </summary>
    readonly StringWriter m_Log = new StringWriter();
    /// <summary>
    /// The console writer that was in place before this test, put back by Dispose.
    /// </summary>
    readonly TextWriter m_Console = Console.Out;
    string m_PrefsPath;

    public GameTests()
    {
        // Console.SetOut is process-wide, so every stub print from here on, such as "[VoodooSauce]
        // interstitial ad shown", lands in m_Log instead of the terminal.
        Console.SetOut(m_Log);
    }

    public void Dispose()
    {
        Console.SetOut(m_Console);
        // Setting storePaid also empties the stub's owned products, so a no-ads purchase made in
        // one test does not leave the next one premium.
        VoodooSauce.storePaid = false;
        VoodooSauce.rewardedVideoAvailable = true;
        VoodooSauce.rewardedVideoWatched = true;
    }

    /// <summary>Boots the start's scene on a fresh preferences file of "key\tvalue" lines.</summary>
    string Boot(params string[] _Prefs)
    {
        // A fresh temp file for each boot, so preferences start from _Prefs alone; the PlayerPrefs
        // stub rewrites this path on every Set, which is how a later boot on the same path finds
        // what a test saved.
        m_PrefsPath = Path.GetTempFileName();
        File.WriteAllLines(m_PrefsPath, _Prefs);
        GameScene.Boot(m_PrefsPath);
        return GameScene.Screen();
    }

    static string Do(params string[] _Commands)
    {
        // Only the screen after the last command is returned; with no commands the result stays
        // null.
        string screen = null;
        foreach(string command in _Commands) screen = GameScene.Run(command);
        return screen;
    }

    static string[] Lines(string _Screen) { return _Screen.Split(Environment.NewLine); }
    /// <summary>
    /// Expects the final line to begin with "buttons: ", so "buttons: A, B" yields { "A", "B" }.
    /// The tests use a button's absence from this list to show it can't be pressed at the moment,
    /// as with an upgrade the balance doesn't cover.
    /// </summary>
    static string[] Buttons(string _Screen) { return Lines(_Screen).Last().Substring("buttons: ".Length).Split(", "); }
    /// <summary>
    /// The gun currently in the scene; tests move its transform directly to put it past goals or to
    /// give the camera a target.
    /// </summary>
    static Gun TheGun() { return UnityEngine.Object.FindObjectOfType<Gun>(); }

    static void UntilEnd()
    {
        // Capped at 6000 frames, so a run that never reaches END fails at the assertion instead of
        // looping forever.
        for(int i = 0; i < 6000 && GameManager.Instance.currentPhase != GamePhase.END; i++) Host.Frame();
        Assert.Equal(GamePhase.END, GameManager.Instance.currentPhase);
    }

    /// <summary>Plays a run with no taps up to its reward popup; returns the reward.</summary>
    static int Fly()
    {
        // No tap is sent, so the run fires no bullet.
        Do("press UpgradeView.Play");
        UntilEnd();
        // The reward popup only appears after a further wait; the Run test sees no RewardView line
        // right at END.
        string screen = Do("wait 1");
        string quantity = Lines(screen).Single(l => l.StartsWith("RewardView.m_Quantity: "));
        // Single throws unless exactly one quantity line is shown; "RewardView.m_Quantity: 600m"
        // parses to 600.
        return int.Parse(quantity.Substring("RewardView.m_Quantity: ".Length).TrimEnd('m'));
    }

    // ========================================================== play

    [Fact]
    public void Start_ShowsTheHomeScreen()
    {
        string[] lines = Lines(Boot());
        Assert.Contains("MoneyView.m_MoneyText: 0m", lines);
        Assert.Contains("CurrencyView.m_CurrencyText: 0", lines);
        Assert.Contains("BulletView.m_CountText: x2", lines);
        Assert.Contains("UpgradeView.m_BulletCountLevel: Lv 1", lines);
        Assert.Contains("UpgradeView.m_FirstShotPrice: 80m", lines);
        Assert.Contains("ScoreView.m_ScoreText: 0.00m", lines);
        Assert.Contains("gun: Base at 0.00, 0.00", lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("UpgradeView.m_BestScoreText"));
        // With 0m no upgrade is affordable, so the bullet count button is missing from the buttons
        // line.
        Assert.DoesNotContain("UpgradeView.UpgradeBulletCount", Buttons(lines.Last()));
        // The VoodooSauce stub printed this when the home screen asked for cross promotion.
        Assert.Contains("cross promotion shown", m_Log.ToString());
        // The tap-to-play text pulses: its alpha read now differs from the one read 0.2 seconds
        // later.
        float alpha = UpgradeView.Instance.m_TapToPlayText.color.a;
        Do("wait 0.2");
        Assert.NotEqual(alpha, UpgradeView.Instance.m_TapToPlayText.color.a);

        // A second boot on a new file with saved preferences. 99m covers the 80m canon power
        // upgrade but not the bullet count one, whose level 1 price the Upgrade test shows to be
        // 100m.
        string screen = Boot("BestScore\t12.5", "SelectedGun\tRevolver", "Money\t99");
        Assert.Contains("UpgradeView.m_BestScoreText: Best : 12.50m", Lines(screen));
        Assert.Contains("gun: Revolver at 0.00, 0.00", Lines(screen));
        Assert.Contains("best line at 12.50", Lines(screen));
        Assert.Contains("UpgradeView.UpgradeCanonPower", Buttons(screen));
        Assert.DoesNotContain("UpgradeView.UpgradeBulletCount", Buttons(screen));
    }

    /// <summary>
    /// 3.7 hours away at offline level 1 pays 600m, and collecting stamps the date with now. 50
    /// minutes away pays nothing and leaves the stored date as it was, so those minutes are kept
    /// for a later boot.
    /// </summary>
    [Fact]
    public void OfflineEarnings_PayWholeHoursAndCarryTheRestOver()
    {
        // The date is stored in the current culture's format, the same one DateTime.Parse reads
        // back below.
        string screen = Boot("OfflineEarning\t1", "OfflineEarningDate\t" + DateTime.Now.AddHours(-3.7).ToString());
        Assert.Contains("RewardView.m_Description: WHILE YOU WERE AWAY YOU EARNED", Lines(screen));
        Assert.Contains("RewardView.m_Quantity: 600m", Lines(screen));
        Do("press RewardView.OnCollectButton");
        Assert.Equal(600, PlayerPrefs.GetInt("Money"));
        Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("OfflineEarningDate")) < TimeSpan.FromMinutes(1));

        string lastLog = DateTime.Now.AddMinutes(-50).ToString();
        screen = Boot("OfflineEarningDate\t" + lastLog);
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("RewardView"));
        Assert.Equal(lastLog, PlayerPrefs.GetString("OfflineEarningDate"));
    }

    /// <summary>
    /// Money 180: canon power costs 80, leaving 100, and its next price becomes 192. The 100 left
    /// buys exactly one bullet count level, which leaves 0, so bullet power can't be pressed.
    /// </summary>
    [Fact]
    public void Upgrade_PaysRaisesAndReprices()
    {
        Boot("Money\t180");
        string screen = Do("press UpgradeView.UpgradeCanonPower");
        Assert.Contains("MoneyView.m_MoneyText: 100m", Lines(screen));
        Assert.Contains("UpgradeView.m_FirstShotLevel: Lv 2", Lines(screen));
        Assert.Contains("UpgradeView.m_FirstShotPrice: 192m", Lines(screen));
        Assert.DoesNotContain("UpgradeView.UpgradeCanonPower", Buttons(screen));
        Assert.Contains("UpgradeView.UpgradeBulletPower", Buttons(screen));
        screen = Do("press UpgradeView.UpgradeBulletCount");
        Assert.Contains("BulletView.m_CountText: x3", Lines(screen));
        Assert.Contains("can't be pressed", Do("press UpgradeView.UpgradeBulletPower"));
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));

        // Booting again on the same file shows that the bought level survived in the saved
        // preferences.
        GameScene.Boot(m_PrefsPath);
        Assert.Contains("UpgradeView.m_BulletCountLevel: Lv 2", Lines(GameScene.Screen()));
    }

    /// <summary>
    /// The 1.5 score multiplier scales the reward: a score of 10.4 would show RoundToInt(15.6) =
    /// 16m.
    /// </summary>
    [Fact]
    public void Run_LaunchesFiresBulletsAndEndsWithTheReward()
    {
        Boot("Money\t1000", "ScoreMultiplier\t1.5");
        string screen = Do("press UpgradeView.Play");
        // During a run, Play is the one button listed.
        Assert.Equal(new[] { "UpgradeView.Play" }, Buttons(screen));
        // With no free gun unlocked yet, the progress bar previews the Revolver.
        Assert.Contains("ProgressionView.m_GunImage: [Revolver preview]", Lines(screen));
        Assert.Contains("game started", m_Log.ToString());
        int vibrations = Handheld.vibrateCount;
        // A tap after 0.3 seconds fires one of the two bullets.
        Assert.Contains("BulletView.m_CountText: x1", Lines(Do("wait 0.3", "tap")));
        // Pressing Play again mid-run leaves the bullet count at x1.
        Assert.Contains("BulletView.m_CountText: x1", Lines(Do("press UpgradeView.Play")));
        Assert.Contains("BulletView.m_CountText: x0", Lines(Do("tap", "tap")));
        // Across the three taps and the Play press, two bullets were spent, and the vibration
        // count rose by exactly two.
        Assert.Equal(vibrations + 2, Handheld.vibrateCount);
        Assert.True(GameManager.Instance.score > 0);

        // This first finished run beats the empty best score, so NEW RECORD shows and BestScore is
        // saved as this run's score, all before any reward popup.
        UntilEnd();
        float score = GameManager.Instance.score;
        screen = GameScene.Screen();
        Assert.Contains("ScoreView.m_NewRecordText: NEW RECORD", Lines(screen));
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("RewardView"));
        Assert.Equal(score, PlayerPrefs.GetFloat("BestScore"));
        Assert.Contains("game finished", m_Log.ToString());
        Assert.Contains("RewardView.m_Quantity: " + Mathf.RoundToInt(score * 1.5f) + "m", Lines(Do("wait 1")));
    }

    /// <summary>
    /// Collecting from 0m credits exactly the reward, plays the money effect once and shows the
    /// interstitial, whose stub calls its close callback at once. A second later the scene has
    /// reloaded to the home screen with the new best score.
    /// </summary>
    [Fact]
    public void Collect_CreditsShowsAnAdAndReloads()
    {
        Boot();
        int reward = Fly();
        string screen = Do("press RewardView.OnCollectButton");
        Assert.Equal(reward, PlayerPrefs.GetInt("Money"));
        Assert.Contains("MoneyView.m_AddedMoneyText: +" + reward + "m", screen);
        Assert.Equal(1, MainCamera.Instance.m_MoneyEffect.playCount);
        Assert.Contains("interstitial ad shown", m_Log.ToString());

        screen = Do("wait 1");
        string best = PlayerPrefs.GetFloat("BestScore").ToString("F2");
        Assert.Contains("ScoreView.m_ScoreText: 0.00m", Lines(screen));
        Assert.Contains("best line at " + best, Lines(screen));
        Assert.Contains("UpgradeView.m_BestScoreText: Best : " + best + "m", Lines(screen));
        Assert.Contains("UpgradeView.Play", Buttons(screen));
    }

    [Fact]
    public void CollectDouble_PaysDoubleOrTheSingleAmountWithoutVideo()
    {
        Boot();
        int reward = Fly();
        Do("press RewardView.OnCollectDoubleButton");
        // A video watched to its end pays twice the reward.
        Assert.Equal(2 * reward, PlayerPrefs.GetInt("Money"));

        // A video closed before its end leaves the popup up past the reload delay; closing it pays once.
        VoodooSauce.rewardedVideoWatched = false;
        Boot();
        reward = Fly();
        Do("press RewardView.OnCollectDoubleButton", "wait 1.1", "press InfoView.CloseView");
        Assert.Equal(reward, PlayerPrefs.GetInt("Money"));
        Assert.Contains("UpgradeView.Play", Buttons(Do("wait 1")));

        // Offline earnings from 2 hours ago open the reward popup. With no video, the double
        // button shows a notice instead and pays only when that notice closes, 200m here.
        VoodooSauce.rewardedVideoAvailable = false;
        Boot("OfflineEarningDate\t" + DateTime.Now.AddHours(-2).ToString());
        string screen = Do("press RewardView.OnCollectDoubleButton");
        Assert.Contains("InfoView.m_Description: NO VIDEO AVAILABLE", Lines(screen));
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));
        Do("press InfoView.CloseView");
        Assert.Equal(200, PlayerPrefs.GetInt("Money"));
        // A later popup's close pays nothing more.
        InfoView.Instance.gameObject.SetActive(true);
        Do("press InfoView.CloseView");
        Assert.Equal(200, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void FreeGun_UnlocksOnceAtTheGoalAndEquipComesBeforeTheReward()
    {
        Boot();
        Do("press UpgradeView.Play", "wait 0.2");
        // With no free gun yet the goal is 500, so the percent is x / 500 * 100 rounded: x = 37.4
        // gives 7%.
        int percent = Mathf.RoundToInt(TheGun().transform.position.x / 500 * 100);
        Assert.Contains("ProgressionView.m_PercentText: " + percent + "%", Lines(GameScene.Screen()));
        // At x = 520, past the 500 goal, the next frame unlocks the gun, grants 20 currency and
        // removes the progress bar.
        TheGun().transform.position = new Vector3(520, 30, 0);
        string screen = Do("wait 0.1");
        Assert.Contains("CurrencyView.m_CurrencyText: 20", Lines(screen));
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("ProgressionView"));
        // The best score effect has played once by now.
        Assert.Equal(1, MainCamera.Instance.m_BestScoreEffect.playCount);
        // Going on to 1200 neither counts a second unlock nor pays again.
        TheGun().transform.position = new Vector3(1200, 30, 0);
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("FreeGunCount"));
        Assert.Equal(20, PlayerPrefs.GetInt("Currency"));

        UntilEnd();
        screen = Do("wait 1");
        // The unlock popup comes before the reward; equipping switches the gun and saves it, and
        // only then does the reward's collect button appear.
        Assert.Contains("SkinUnlockedView.OnEquipButton", Buttons(screen));
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("RewardView"));
        screen = Do("press SkinUnlockedView.OnEquipButton");
        Assert.Contains("gun: Revolver at 0.00, 0.00", Lines(screen));
        Assert.Equal("Revolver", PlayerPrefs.GetString("SelectedGun"));
        Assert.Contains("RewardView.OnCollectButton", Buttons(screen));
    }

    [Fact]
    public void GunSelection_SwapsTheGunAndBuysLockedOnes()
    {
        // One free gun unlocked and 150 currency: the Revolver is usable, the Shotgun is still
        // locked, the Minigun is affordable and the Laser, at 300, is not.
        Boot("FreeGunCount\t1", "Currency\t150");
        string screen = Do("press OptionsView.OnGunButton");
        Assert.Contains("Revolver", Buttons(screen));
        Assert.DoesNotContain("Shotgun", Buttons(screen));
        Assert.Contains("Minigun", Buttons(screen));
        Assert.DoesNotContain("Laser", Buttons(screen));
        Assert.Contains("Laser/Price: 300", Lines(screen));
        screen = Do("press Revolver", "press SkinView.OnReturnButton");
        Assert.Contains("gun: Revolver at 0.00, 0.00", Lines(screen));
        Assert.Equal("Revolver", PlayerPrefs.GetString("SelectedGun"));
        Assert.DoesNotContain("SkinView.OnReturnButton", Buttons(screen));
        Do("press UpgradeView.Play", "wait 1");
        // After a second of flight the score equals the gun's x position, and the camera has moved
        // forward.
        Assert.Equal(TheGun().transform.position.x, GameManager.Instance.score);
        Assert.True(MainCamera.Instance.transform.position.x > 1);

        Boot("Currency\t150");
        Do("press OptionsView.OnGunButton", "press Minigun");
        // Cancelling the purchase keeps the Base gun and all 150 currency.
        screen = Do("press ConfirmationView.OnCancel");
        Assert.Contains("gun: Base at 0.00, 0.00", Lines(screen));
        Assert.Equal(150, PlayerPrefs.GetInt("Currency"));
        Do("press Minigun");
        screen = Do("press ConfirmationView.OnConfirm");
        Assert.Contains("gun: Minigun at 0.00, 0.00", Lines(screen));
        // 150 - 50 = 100 was the Minigun's price, and once it is owned its price line is gone.
        Assert.Equal(50, PlayerPrefs.GetInt("Currency"));
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("Minigun/Price"));
    }

    [Fact]
    public void Shop_OpensItsTabsAndCloses()
    {
        // Each tab replaces the buttons of the one before.
        Boot();
        string screen = Do("press OptionsView.OnIAPButton");
        Assert.Contains("IAPButton.diamonds_50", Buttons(screen));
        screen = Do("press IAPView.SelectMultiplierMenu");
        Assert.Contains("MultiplierButton.x2/Price: 50", Lines(screen));
        Assert.DoesNotContain("IAPButton.diamonds_50", Buttons(screen));
        screen = Do("press IAPView.SelectTimewarpMenu");
        Assert.Contains("TimewarpButton.2h/Price: 20", Lines(screen));
        Assert.DoesNotContain(Lines(screen), l => l.StartsWith("MultiplierButton"));
        screen = Do("press IAPView.OnReturnButton");
        Assert.DoesNotContain("IAPView.OnReturnButton", Buttons(screen));
    }

    [Fact]
    public void Multiplier_PaysAndAddsWhileDiamondsCoverIt()
    {
        Boot("Currency\t100");
        string screen = Do("press OptionsView.OnIAPButton", "press IAPView.SelectMultiplierMenu");
        // At 100 currency the x3 multiplier is not affordable.
        Assert.DoesNotContain("MultiplierButton.x3", Buttons(screen));
        screen = Do("press MultiplierButton.x2");
        Assert.Contains("InfoView.m_Description: You successfully purchased x2, your multiplier now is x2", Lines(screen));
        screen = Do("press MultiplierButton.x2");
        // After two x2 purchases at 50 each, the multiplier stands at 4 and 100 - 2 × 50 = 0 is
        // left, so x2 drops out of the buttons.
        Assert.Equal(4f, PlayerPrefs.GetFloat("ScoreMultiplier"));
        Assert.Equal(0, PlayerPrefs.GetInt("Currency"));
        Assert.DoesNotContain("MultiplierButton.x2", Buttons(screen));
        // Adding 150 currency refreshes the shop without any command, which makes x3 affordable.
        StatsManager.Instance.AddCurrency(150);
        Assert.Contains("MultiplierButton.x3", Buttons(GameScene.Screen()));
    }

    [Fact]
    public void Timewarp_AsksThenPaysAndGivesTheMoney()
    {
        Boot("Currency\t30", "OfflineEarning\t2");
        string screen = Do("press OptionsView.OnIAPButton", "press IAPView.SelectTimewarpMenu", "press TimewarpButton.2h");
        // With offline level 2, a 2 hour warp offers 6m; the 8 hour warp is beyond 30 currency.
        Assert.Contains("ConfirmationView.m_Description: You will earn 6m doing this time warp, are you sure ?", Lines(screen));
        Assert.DoesNotContain("TimewarpButton.8h", Buttons(screen));
        Do("press ConfirmationView.OnCancel");
        Assert.Equal(30, PlayerPrefs.GetInt("Currency"));
        screen = Do("press TimewarpButton.2h", "press ConfirmationView.OnConfirm");
        Assert.Contains("InfoView.m_Description: You earned 6m with time warp!", Lines(screen));
        // 30 - 20 = 10 is left after the 2 hour warp, and the promised 6m lands in Money.
        Assert.Equal(10, PlayerPrefs.GetInt("Currency"));
        Assert.Equal(6, PlayerPrefs.GetInt("Money"));
        // Both callbacks are cleared: the popup shown again only hides.
        ConfirmationView.Instance.gameObject.SetActive(true);
        Do("press ConfirmationView.OnConfirm");
        Assert.Equal(10, PlayerPrefs.GetInt("Currency"));
    }

    [Fact]
    public void DiamondPacks_AnswerUnpaidAndCreditOnlyWhenPaid()
    {
        Boot();
        string screen = Do("press OptionsView.OnIAPButton", "press IAPButton.diamonds_50");
        // The store stub gives no price, so the line ends after the colon.
        Assert.Contains("IAPButton.diamonds_50/Price: ", Lines(screen));
        Assert.Equal(0, PlayerPrefs.GetInt("Currency"));
        Assert.Contains("purchase diamonds_50: not paid", m_Log.ToString());
        // Once the store is paid, the next pack credits its 200.
        VoodooSauce.storePaid = true;
        Do("press IAPButton.diamonds_200");
        Assert.Equal(200, PlayerPrefs.GetInt("Currency"));
    }

    [Fact]
    public void NoAds_WhenPaidHidesItsButtonsAndTheInterstitial()
    {
        Boot();
        // The store is set to paid after boot, so the no-ads purchase completes and the stub then
        // reports premium.
        VoodooSauce.storePaid = true;
        string screen = Do("press OptionsView.OnSettingsButton", "press OptionsView.OnNoAdsButton");
        Assert.DoesNotContain("OptionsView.OnNoAdsButton", Buttons(screen));
        Assert.DoesNotContain("OptionsView.OnRestoreButton", Buttons(screen));
        Fly();
        Do("press RewardView.OnCollectButton");
        // Premium skips the interstitial after collecting.
        Assert.DoesNotContain("interstitial", m_Log.ToString());
    }

    [Fact]
    public void Options_OpenToggleVibrationAskTheStoreAndHideInARun()
    {
        Boot();
        string screen = Do("press OptionsView.OnSettingsButton");
        Assert.Contains("OptionsView.OnVibrationsButton: [vibration on]", Lines(screen));
        Assert.Contains("OptionsView.OnPolicyButton", Buttons(screen));
        int vibrations = Handheld.vibrateCount;
        // Turning vibration off saves 0 and doesn't vibrate; turning it back on vibrates once.
        screen = Do("press OptionsView.OnVibrationsButton");
        Assert.Contains("OptionsView.OnVibrationsButton: [vibration off]", Lines(screen));
        Assert.Equal(0, PlayerPrefs.GetInt("VibrationEnabled"));
        Assert.Equal(vibrations, Handheld.vibrateCount);
        Do("press OptionsView.OnVibrationsButton");
        Assert.Equal(vibrations + 1, Handheld.vibrateCount);
        // Unpaid, the no-ads and restore buttons stay; the policy button opens the privacy
        // settings.
        screen = Do("press OptionsView.OnNoAdsButton", "press OptionsView.OnRestoreButton", "press OptionsView.OnPolicyButton");
        Assert.Contains("OptionsView.OnNoAdsButton", Buttons(screen));
        Assert.Contains("OptionsView.OnRestoreButton", Buttons(screen));
        Assert.Contains("restore: not paid", m_Log.ToString());
        Assert.Contains("privacy settings shown", m_Log.ToString());
        // Pressing settings again closes the options.
        screen = Do("press OptionsView.OnSettingsButton");
        Assert.DoesNotContain("OptionsView.OnVibrationsButton", Buttons(screen));

        // Reopens the options and turns vibration off again, so the shot below adds no vibration
        // and the options are hidden during the run.
        Do("press OptionsView.OnSettingsButton", "press OptionsView.OnVibrationsButton");
        screen = Do("press UpgradeView.Play", "tap");
        Assert.DoesNotContain(Buttons(screen), b => b.StartsWith("OptionsView"));
        Assert.Equal(vibrations + 1, Handheld.vibrateCount);
    }

    [Fact]
    public void Camera_FollowsForwardOnlyAndRisesAndWidensAsTheGunClimbs()
    {
        Boot();
        MainCamera mainCamera = MainCamera.Instance;
        Camera camera = mainCamera.GetComponent<Camera>();
        // Starting bounds: the bottom edge at -5.33 and a width of 2 × 9 × aspect, the width of an
        // orthographic camera of size 9.
        Assert.Equal(-5.33f, mainCamera.bottomY, 0.001);
        Assert.Equal(2 * 9 * camera.aspect, mainCamera.rightX - mainCamera.leftX, 0.001);
        TheGun().transform.position = new Vector3(20, 0, 0);
        Do("wait 1");
        Assert.Equal(20, mainCamera.transform.position.x, 0.01);
        // The gun moves back to x = 5 and up to y = 10. The camera keeps x = 20, rises to y = 4
        // and widens to size 18, so its left edge is 20 - 18 × aspect.
        TheGun().transform.position = new Vector3(5, 10, 0);
        Do("wait 1");
        Assert.Equal(20, mainCamera.transform.position.x, 0.01);
        Assert.Equal(4, mainCamera.transform.position.y, 0.01);
        Assert.Equal(18, camera.orthographicSize, 0.01);
        Assert.Equal(20 - 18 * camera.aspect, mainCamera.leftX, 0.01);
    }

    [Fact]
    public void BackgroundColours_AlternateAndBlendThroughTheCurve()
    {
        Boot();
        MainCamera mainCamera = MainCamera.Instance;
        Material material = mainCamera.m_Background.material;
        Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1), green = new Color(0, 1, 0, 1);
        mainCamera.InitColors(red, blue);
        Assert.Equal(red, material.GetColor("_FirstColor"));
        Assert.Equal(blue, material.GetColor("_SecondColor"));
        // A percent of 0.25 against the first pair gives _FirstOrSecond = 1 - 0.25 = 0.75.
        mainCamera.SetColorPercent(0.25f);
        Assert.Equal(0.75f, material.GetFloat("_FirstOrSecond"));
        mainCamera.ChangeColors(green, red);
        Assert.Equal(green, material.GetColor("_ThirdColor"));
        Assert.Equal(red, material.GetColor("_FourthColor"));
        // After ChangeColors the third and fourth colours are the target, and the same percent
        // gives 0.25.
        mainCamera.SetColorPercent(0.25f);
        Assert.Equal(0.25f, material.GetFloat("_FirstOrSecond"));
        // A second change writes back into the first slots and the value flips to 0.75 again, so
        // the two pairs take turns.
        mainCamera.ChangeColors(blue, green);
        Assert.Equal(blue, material.GetColor("_FirstColor"));
        mainCamera.SetColorPercent(0.25f);
        Assert.Equal(0.75f, material.GetFloat("_FirstOrSecond"));
    }

    [Fact]
    public void BulletMultiplier_MultipliesTheBulletsUntilTheSceneReloads()
    {
        Boot();
        StatsManager.Instance.SetBulletMultiplier(3);
        // A multiplier of 3 on the base 2 bullets shows x6, and one shot leaves x5.
        Assert.Contains("BulletView.m_CountText: x6", Lines(GameScene.Screen()));
        Assert.Contains("BulletView.m_CountText: x5", Lines(Do("press UpgradeView.Play", "wait 0.2", "tap")));
        // The SceneManager stub only records the name; the load happens at the end of a frame,
        // after which the count is back to x2.
        SceneManager.LoadScene("Game");
        Assert.Contains("BulletView.m_CountText: x2", Lines(Do("wait 0.1")));
    }

    // ========================================================== rules

    [Fact]
    public void UpgradePrices_GrowWithTheLevelAndPowersStopAtTheirCaps()
    {
        // The shown level is one above the stored value: BulletPower 39 shows Lv 40, and
        // OfflineEarning 3 shows Lv 5 after one purchase. CanonPower 20 is already at its cap, and
        // one BulletPower purchase reaches that power's cap.
        string screen = Boot("Money\t100000", "BulletCount\t2", "OfflineEarning\t3", "BulletPower\t39", "CanonPower\t20");
        Assert.Contains("UpgradeView.m_BulletCountPrice: 380m", Lines(screen));
        Assert.Contains("UpgradeView.m_OfflineEarningPrice: 520m", Lines(screen));
        Assert.Contains("UpgradeView.m_BulletPowerLevel: Lv 40", Lines(screen));
        Assert.Contains("UpgradeView.m_BulletPowerPrice: 4780m", Lines(screen));
        Assert.Contains("UpgradeView.m_FirstShotLevel: Lv MAX", Lines(screen));
        Assert.Contains("UpgradeView.m_FirstShotPrice: MAX", Lines(screen));
        Assert.DoesNotContain("UpgradeView.UpgradeCanonPower", Buttons(screen));
        screen = Do("press UpgradeView.UpgradeBulletPower");
        Assert.Contains("UpgradeView.m_BulletPowerPrice: MAX", Lines(screen));
        Assert.DoesNotContain("UpgradeView.UpgradeBulletPower", Buttons(screen));
        screen = Do("press UpgradeView.UpgradeOfflineEarning");
        Assert.Contains("UpgradeView.m_OfflineEarningLevel: Lv 5", Lines(screen));
        // Only the two purchases were paid: 100000 - 4780 - 520 = 94700.
        Assert.Equal(100000 - 4780 - 520, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void FreeGunGoal_GrowsWithEachUnlockAndEndsAfterTheLastGun()
    {
        // With one free gun unlocked, the next preview is the Shotgun, whose goal lies beyond 600
        // and no further than 1000.
        Boot("FreeGunCount\t1");
        Assert.Contains("ProgressionView.m_GunImage: [Shotgun preview]", Lines(Do("press UpgradeView.Play")));
        TheGun().transform.position = new Vector3(600, 30, 0);
        Do("wait 0.1");
        Assert.Equal(0, PlayerPrefs.GetInt("Currency"));
        TheGun().transform.position = new Vector3(1000, 30, 0);
        Do("wait 0.1");
        Assert.Equal(20, PlayerPrefs.GetInt("Currency"));
        UntilEnd();
        // Returning from the unlock popup keeps the Base gun and writes no SelectedGun.
        string screen = Do("wait 1", "press SkinUnlockedView.OnReturnButton");
        Assert.Contains("gun: Base", screen);
        Assert.False(PlayerPrefs.HasKey("SelectedGun"));
        Assert.Contains("RewardView.OnCollectButton", Buttons(screen));

        // With two free guns unlocked, a run shows no progress bar.
        Boot("FreeGunCount\t2");
        Assert.DoesNotContain("ProgressionView", Do("press UpgradeView.Play"));
    }
}
