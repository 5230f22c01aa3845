/*
 * Drives the game through whole player tasks, one test each. Each test starts at the menu or at a
 * level through the shared helpers. It then feeds host commands such as clicks, drags, taps, key
 * presses and waits. Afterwards it checks the printed log, scene objects, saved preferences and
 * static game state. Game state lives in statics and preferences, so a test that changes speeds or
 * language changes them again before it waits or ends. Page numbers on the selection screen are
 * read back from the log rather than from the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job in the list of jobs, in its order.</summary>
public class JobTests : Play
{
    /// <summary>
    /// Takes the last log line that starts with the page-shown event and returns its eighth
    /// space-separated word. For a line ending in "Show selection page 3" the last two words are
    /// page and 3, so index 7 is "3". Last throws if no such line has been logged yet.
    /// </summary>
    static string LastPage(string log) => log.Split('\n').Last(l => l.StartsWith("GA event: Click / Show selection page")).Split(' ')[7];

    [Fact]
    public void MenuOpensLogsTheLaunchAndSetsItselfUp()
    {
        // Both flags start true, so the check below proves that opening the menu clears them
        // rather than finding them already false.
        GameInfo.isPaused = GameInfo.isGameOver = true;
        Menu();
        Assert.Contains("GA event: Launch / First", Log);
        Assert.Contains("GA screen: MainMenu", Log);
        Assert.Contains("Android: new com.plugin.NativeStuff", Log);
        Assert.False(GameInfo.isPaused || GameInfo.isGameOver);
        Assert.True(Find("SoundOnButton").activeSelf);
        Assert.Null(Find("SoundOffButton"));
        // The quit question is read from the first child of the first child of the dialog panel,
        // so moving its Text elsewhere in that hierarchy breaks this line.
        Assert.Equal("Do you really want to quit?", Find("MainMenuController").GetComponent<MainMenuController>().quitDialogPanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Assert.Null(Find("LoadingPanel"));
        // Reloading scene 0 and stepping twice makes the menu run again in the same session, and
        // that run is expected to log the second launch.
        Application.LoadLevel(0);
        Engine.Step();
        Engine.Step();
        Assert.Contains("GA event: Launch / 2", Log);
    }

    [Fact]
    public void ButtonsAndSwipesTurnTheLevelPages()
    {
        Menu();
        // Play opens page 1 and each Next adds one, so two Nexts land on page 3 and a third on
        // page 4, where Next is removed because it is the last page.
        Do("click PlayButton", "click NextButton", "click NextButton");
        Assert.Equal("3", LastPage(Log));
        Do("click NextButton");
        Assert.Equal("4", LastPage(Log));
        Assert.Null(Find("NextButton"));
        // A drag from Back toward a badge turns back a page and the reverse drag turns forward,
        // and each swipe logs its page as the buttons do.
        Do("drag BackButton Badge4Button");
        Assert.Equal("3", LastPage(Log));
        Assert.NotNull(Find("NextButton"));
        Do("drag Badge4Button BackButton");
        Assert.Equal("4", LastPage(Log));
        // From page 4, four Backs pass pages 3, 2 and 1 and then leave the selection, which puts
        // the main menu's animator in its return state.
        Do("click BackButton", "click BackButton", "click BackButton", "click BackButton");
        Assert.Equal("MainMenuReturn", Find("MainMenu").GetComponent<Animator>().state);
    }

    [Fact]
    public void BadgesShowLocksAndStarsAndLoadOnlyUnlockedLevels()
    {
        // Level 1 has three saved stars and two levels are unlocked. The first badge hides its
        // child 0, shows child 3 and shows the second child of each of children 4 to 6, while the
        // locked third badge shows child 0.
        PlayerPrefs.SetInt("Level_1", 3);
        Menu(2);
        Transform first = Find("Badge1Button").transform, third = Find("Badge3Button").transform;
        Assert.False(first.GetChild(0).gameObject.activeSelf);
        Assert.True(first.GetChild(3).gameObject.activeSelf);
        Assert.All(new[] { 4, 5, 6 }, i => Assert.True(first.GetChild(i).GetChild(1).gameObject.activeSelf));
        Assert.True(third.GetChild(0).gameObject.activeSelf);
        // A locked badge only logs its click and keeps scene 0, while the unlocked second badge
        // loads scene 2.
        Do("click Badge3Button");
        Assert.Contains("Level 3 locked badge clicked", Log);
        Assert.Equal(0, Application.loadedLevel);
        Do("click Badge2Button");
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void TheSystemLanguageComesFirstAndAChosenFlagIsSaved()
    {
        // The system culture is set before ReloadLanguage, so the language is taken from it while
        // no flag has been chosen.
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
        GameInfo.ReloadLanguage();
        Menu();
        Assert.Equal(LanguageMode.de_de, GameInfo.Language);
        Assert.Equal("Flag_de_de", Find("LanguageButton").GetComponent<Image>().sprite.name);
        Assert.Equal("Willst du wirklich beenden?", GameInfo.Strings.Labels["Quit"]);
        // The wait lets the flag choice finish. Choosing the French flag stores 2 under LIK and
        // swaps the button's sprite, and the level name then comes out in French.
        Do("click LanguageButton", "click Flag_fr_fr", "wait 0.2");
        Assert.Equal(2, PlayerPrefs.GetInt("LIK"));
        Assert.Equal("Flag_fr_fr", Find("LanguageButton").GetComponent<Image>().sprite.name);
        Do("click Badge1Button");
        Assert.Equal("Niveau 1", TextOf("LevelNameText"));
        // Language state is static and saved, so the test ends by choosing index 8 and reloading
        // rather than leaving French behind.
        GameInfo.ChangeLanguage(8);
        GameInfo.ReloadLanguage();
    }

    [Fact]
    public void SoundButtonsSwitchBetweenOnAndOff()
    {
        Menu();
        AudioSource theme = Find("MainTheme").GetComponent<AudioSource>();
        // Mode 0 mutes the theme to volume 0 and swaps the on button for the off one, and mode 2
        // brings the volume back to 0.3.
        Do("click SoundOnButton");
        Assert.Equal(0, PlayerPrefs.GetInt(GameInfo.soundModeKey));
        Assert.Equal(0, theme.volume);
        Assert.Null(Find("SoundOnButton"));
        Do("click SoundOffButton");
        Assert.Equal(2, PlayerPrefs.GetInt(GameInfo.soundModeKey));
        Assert.Equal(0.3f, theme.volume);
        Do("click Badge1Button");
        // The tutorial is marked completed first because the pause button does nothing during a
        // tutorial step, as the level 2 rule test shows. The pause menu's own sound button then
        // also saves mode 0.
        GameInfo.tutorialInProgress = TutorialInProgress.completed;
        Do("click PauseButton", "click PauseSoundOnButton");
        Assert.Equal(0, PlayerPrefs.GetInt(GameInfo.soundModeKey));
        Assert.NotNull(Find("PauseSoundOffButton"));
    }

    [Fact]
    public void RateMoreAndShareReachTheStoreAndTheDevice()
    {
        Menu();
        // Rate and More open store URLs, and Share calls the Android plugin with the current
        // activity; only the log shows that these reached the device.
        Do("click RateButton", "click MoreButton", "click ShareButton");
        Assert.Contains("OpenURL: " + GameInfo.ANDROID_RATE_LINK, Log);
        Assert.Contains("OpenURL: " + GameInfo.ANDROID_STORE_LINK, Log);
        Assert.Contains("Android: com.plugin.NativeStuff.shareText(com.unity3d.player.UnityPlayer.currentActivity", Log);
    }

    [Fact]
    public void EscapeOpensTheQuitDialogAndOkQuits()
    {
        Menu();
        // Escape opens the quit dialog and Cancel closes it. OK after a second Escape requests
        // quit and tracks it.
        Do("key Escape");
        Assert.NotNull(Find("QuitDialog"));
        Do("click CancelButton");
        Assert.Null(Find("QuitDialog"));
        Do("key Escape", "click OKButton");
        Assert.True(Engine.quitRequested);
        Assert.Contains("Leanplum.Track: Quit", Log);
    }

    [Fact]
    public void ALevelStartsWithItsMapTreasuryTimerAndName()
    {
        Level(5);
        // Level 5 has nine chunk names but an AI attack table with eight rows. Both sides start
        // with 5 gold, Westwood with 10 soldiers, and the clock at five and a half minutes.
        Assert.Equal(9, GameInfo.chunks.Length);
        Assert.Equal(8, AiController.isAttacking.GetLength(0));
        Assert.Equal(5, Treasury.getGold("player"));
        Assert.Equal(5, Treasury.getGold("enemy1"));
        Assert.Equal("10", Land("Westwood").infoText.GetComponent<Text>().text);
        Assert.Equal("05:30", TextOf("TimerText"));
        Assert.Equal("Level 5", TextOf("LevelNameText"));
        Assert.Contains("SponsorPay.RequestInterstitialAds", Log);
        Assert.Contains("GA screen: Level5", Log);
        // Loading level 4 replaces the treasury: the player starts with 30 gold and it holds a
        // single owner.
        Level(4);
        Assert.Equal(30, Treasury.getGold("player"));
        Assert.Equal(1, Treasury.getSize());
    }

    [Fact]
    public void SoldiersGrowAndBleedAndGoldAccrues()
    {
        Level(5);
        LandObject home = Land("Westwood");
        // At the 0.2 a second that the test sets back further down, 11 seconds give 2 whole
        // soldiers and 2 whole gold, so 10 becomes 12 and 5 becomes 7.
        Do("wait 11");
        Assert.Equal(12, home.soldierCount);
        Assert.Equal(Treasury.getGold("player").ToString(), TextOf("GoldText"));
        Assert.Equal(7, Treasury.getGold("player"));
        Assert.True(home.infoProgress.transform.GetChild(1).GetComponent<Image>().fillAmount > 0);
        // Raising the count to 30, over the capacity of 20 that the sidebar shows, turns the text
        // red. Over capacity the land loses soldiers, so 1.2 seconds later it sits between 20 and
        // 29.
        home.soldierCount = 30;
        home.UpdateProperties();
        Assert.Equal(Color.red, home.infoText.GetComponent<Text>().color);
        Do("wait 1.2");
        Assert.InRange(home.soldierCount, 20, 29);
        // At 10 a second each tick adds a whole soldier and whole gold, and none of it is lost.
        GameInfo.initialSoldierSpeed = GameInfo.initialGoldSpeed = 10;
        // The speeds are read when the level starts, so they can be set back at once. Turning the
        // AI off keeps its marches from changing Westwood or the gold.
        Level(5);
        GameInfo.initialSoldierSpeed = GameInfo.initialGoldSpeed = 0.2f;
        Camera.main.GetComponent<AiController>().enabled = false;
        Do("wait 1");
        Assert.Equal(10 + 10, Land("Westwood").soldierCount);
        Assert.Equal(5 + 10, Treasury.getGold("player"));
    }

    [Fact]
    public void APlayerMarchCapturesANeighbourButNotALandFarAway()
    {
        Level(5);
        // Dragging sends half of Westwood's 10, keeping 5 and showing one march. Highfort's 4
        // defenders leave 1 of the 5 after the capture, and Highfort takes Westwood's material.
        Do("drag Westwood Highfort");
        Assert.Equal(5, Land("Westwood").soldierCount);
        Assert.Equal(1, Find("MarchPanelParent").transform.childCount);
        Do("wait 2");
        Assert.Equal(LandState.player, Land("Highfort").landState);
        Assert.Equal(1, Land("Highfort").soldierCount);
        Assert.Same(Find("WestwoodSprite").GetComponent<SpriteRenderer>().material, Find("HighfortSprite").GetComponent<SpriteRenderer>().material);
        // Midland is not reached by a drag from Westwood, so both counts stay as they were.
        Do("drag Westwood Midland");
        Assert.Equal(5, Land("Westwood").soldierCount);
        Assert.Equal(4, Land("Midland").soldierCount);
    }

    [Fact]
    public void TheSidebarBuysEachUpgradeForItsPrice()
    {
        Level(5);
        // 5 starting gold plus 45 makes 50. The three buttons cost 5, 7 and 10, and the call with
        // index 0 buys capacity again at 10. That leaves 18 gold, with capacity at 30 and its next
        // price at 15.
        Treasury.addGold("player", 45);
        Do("tap Westwood");
        Assert.True(GameInfo.isPaused);
        Assert.Equal("20", TextOf("CapacityValue"));
        Assert.Equal("5", TextOf("CapacityPrice"));
        Assert.Equal("Capacity", TextOf("CapacityLabel"));
        Do("click CapacityButton", "click SoldierRateButton", "click GoldRateButton");
        Logic.OnUpgradeButtonPressed(0);
        Assert.Equal(50 - 5 - 7 - 10 - 10, Treasury.getGold("player"));
        Assert.Equal("30", TextOf("CapacityValue"));
        Assert.Equal("15", TextOf("CapacityPrice"));
        // After these four purchases the gold rate button is not interactable and Westwood's
        // second castle is shown.
        Assert.False(Find("GoldRateButton").GetComponent<Button>().interactable);
        Assert.True(Find("WestwoodCastle2").activeSelf);
        // The enemy's manager buys its three upgrades from enemy1's gold, and after Eastvale is
        // handed to the player its first castle is the one shown.
        Treasury.addGold("enemy1", 22);
        LandUpgradeManager enemy = Land("Eastvale").upgradeManager;
        enemy.UpgradeCapacity();
        enemy.UpgradeSoldierSpeed();
        enemy.UpgradeGoldSpeed();
        Own("Eastvale", LandState.player);
        Assert.True(Find("EastvaleCastle1").activeSelf);
        // The disabler button closes the sidebar and unpauses the game.
        Do("click UpgradesDisablerButton");
        Assert.False(GameInfo.isPaused);
        Assert.Null(Find("UpgradesDisablerButton"));
    }

    [Fact]
    public void TheAiTakesNeutralLandAndUpgrades()
    {
        Level(5);
        Do("wait 20");
        // After 20 seconds, at least one of the four lands that start neutral must be owned by an
        // enemy.
        Assert.Contains(new[] { "Highfort", "Northmarch", "Midland", "Southport" }, n => Land(n).landState != LandState.neutral && Land(n).landState != LandState.player);
        Assert.Contains("EnemyUpgrade", Log);
        // Level 4's treasury holds only the player, so buying the rates and letting the AI run for
        // 10 seconds must not ask the treasury for an owner it lacks.
        Level(4);
        Do("tap Westwood", "click GoldRateButton", "click SoldierRateButton", "click UpgradesDisablerButton", "wait 10");
        Assert.DoesNotContain("KeyNotFoundException", Log);
    }

    [Fact]
    public void TheTimerRunsOutAndTheLevelIsLost()
    {
        Level(6);
        // With the AI off nobody wins, so the clock alone decides. By 125 seconds the colour is
        // yellow and the third star is gone, by 310 it is red and rushing, and by 335 the level is
        // lost.
        Camera.main.GetComponent<AiController>().enabled = false;
        Do("wait 125");
        Assert.Equal(Color.yellow, Find("TimerText").GetComponent<Text>().color);
        Assert.Null(Find("TimerStar3"));
        Do("wait 185");
        Assert.Equal(Color.red, Find("TimerText").GetComponent<Text>().color);
        Assert.Equal("TimerRush", Find("TimerPanel").GetComponent<Animator>().state);
        Do("wait 25");
        Assert.True(GameInfo.isGameOver);
        Assert.True(Find("DefeatSplash").activeSelf);
    }

    [Fact]
    public void WinningTheTargetSavesStarsAndUnlocksTheNextLevel()
    {
        Level(1);
        // Taking Highfort meets level 1's target at once, giving three stars and unlocking level
        // 2. The interstitial is held back until a second after the victory.
        Do("drag Westwood Highfort", "wait 2");
        Assert.True(Find("VictorySplash").activeSelf);
        Assert.NotNull(Find("Star3"));
        Assert.Equal(3, PlayerPrefs.GetInt("Level_1"));
        Assert.Equal(2, PlayerPrefs.GetInt(GameInfo.unlockedLevelCountKey));
        Assert.Contains("Sound: Victory", Log);
        Assert.Contains("GA event: Victory / Level1", Log);
        Assert.DoesNotContain("ShowInterstitialAd", Log);
        Do("wait 1");
        Assert.Contains("ShowInterstitialAd", Log);
        Do("click NextLevelButton");
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void PauseShowsTheGoalAndResumeRestartAndMenuWork()
    {
        Level(5);
        // Pausing lowers the theme through its low-pass filter and shows an interstitial, and
        // resuming turns both pause and filter off.
        Do("click PauseButton");
        Assert.True(GameInfo.isPaused);
        Assert.Equal("Conquer every enemy land", TextOf("GoalText"));
        Assert.True(Find("MainTheme").GetComponent<AudioLowPassFilter>().enabled);
        Assert.Contains("SponsorPay.ShowInterstitialAd", Log);
        Do("click ResumeButton");
        Assert.False(GameInfo.isPaused || Find("MainTheme").GetComponent<AudioLowPassFilter>().enabled);
        Do("click PauseButton", "click PauseRestartButton");
        Assert.Contains("Restart Level5", Log);
        // While waitForInterstitial is set, the main menu button keeps level 5 loaded. Once it is
        // cleared, the same button, still on the open pause menu, loads scene 0.
        GameInfo.waitForInterstitial = true;
        Do("click PauseButton", "click PauseMainMenuButton");
        Assert.Equal(5, Application.loadedLevel);
        GameInfo.waitForInterstitial = false;
        Do("click PauseMainMenuButton");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void LevelFourTeachesTheTapThenWaitsForBothRates()
    {
        Level(4);
        var tutorial = Find("TutorialPanel").GetComponent<TutorialPanelController>();
        Assert.Equal(TutorialInProgress.tap, GameInfo.tutorialInProgress);
        // Level 4's tutorial moves from tap to upgrade on the first tap and completes only when
        // both rates are bought. Closing the sidebar after buying just the gold rate leaves the
        // hint up and the disabler in place.
        Do("tap Westwood");
        Assert.Equal(TutorialInProgress.upgrade, GameInfo.tutorialInProgress);
        Assert.Equal("Buy the gold rate and the soldier rate", TextOf("HintText1"));
        Do("click GoldRateButton", "click UpgradesDisablerButton");
        Assert.True(tutorial.hintIsActive);
        Assert.NotNull(Find("UpgradesDisablerButton"));
        Do("click SoldierRateButton");
        Assert.Equal(TutorialInProgress.completed, GameInfo.tutorialInProgress);
        Assert.False(tutorial.hintIsActive);
    }

    [Fact]
    public void PointerBrightensTheLandAndTurnsTheIndicator()
    {
        Level(5);
        Material home = Find("WestwoodSprite").GetComponent<SpriteRenderer>().material;
        float plain = home.GetFloat("_SaturationShift");
        // Hovering without pressing adds 1.5 to the land's saturation shift.
        Pointer("Westwood", false);
        Assert.Equal(plain + 1.5f, home.GetFloat("_SaturationShift"));
        // Pressed right of the land's centre and turned to below it: a quarter turn clockwise.
        Pointer("Westwood", true, new Vector3(1, 0, 0));
        Pointer("Westwood", true, new Vector3(0, -1, 0));
        Assert.Equal(270, Find("AttackIndicator").transform.eulerAngles.z, 2);
        // Holding over Southport keeps the indicator at Westwood and points the arrow at 180
        // degrees. Angles are compared to 2 decimal places.
        Pointer("Southport", true);
        Assert.Equal(Find("Westwood").transform.position, Find("AttackIndicator").transform.position);
        Assert.Equal(180, Find("Arrow").transform.eulerAngles.z, 2);
    }

    [Fact]
    public void TheCameraFitsTheScreenAspect()
    {
        Level(5);
        // The orthographic size is derived from the screen aspect and checked to 2 decimal places.
        Assert.Equal(5.37f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void SoundsPlayInModeTwoAndAreSilentInModeZero()
    {
        Level(5);
        Assert.True(Find("MainTheme").GetComponent<AudioSource>().isPlaying);
        Do("drag Westwood Highfort", "wait 2");
        Assert.Contains("Sound: MarchStart on Westwood", Log);
        Assert.Contains("Sound: ConquerEnemyLand on Highfort", Log);
        // After mode 0 the second march logs no start sound, so exactly one MarchStart line
        // exists.
        GameInfo.SetSoundMode(0);
        Do("drag Westwood Southport", "wait 2");
        Assert.Equal(1, Log.Split('\n').Count(l => l.StartsWith("Sound: MarchStart")));
    }

    [Fact]
    public void AnalyticsReachBothSdksFromOneInstance()
    {
        Menu();
        // Each call is expected to reach both analytics outputs, so the item and the transaction
        // each log twice, in different forms.
        Analytics.LogItem("T1", "Sword", "SKU1", "Arms", 2.5, 1, "EUR");
        Analytics.LogTransaction("T1", "Shop", 2.5, 0.5, 0, "EUR");
        Analytics.LogEventWithCustomDimension("Cat", "Act", "Lab", 3, 1, "Dim");
        Assert.Contains("GA item: T1 Sword SKU SKU1 Arms 2.5 x1 EUR", Log);
        Assert.Contains("Leanplum.Track: T1 - Sword value 2.5", Log);
        Assert.Contains("GA transaction: T1 Shop revenue 2.5", Log);
        Assert.Contains("Leanplum.Track: T1 - Shop value 2.5", Log);
        Assert.Contains("GA event: Cat / Act / Lab / 3 dimension 1=Dim", Log);
        // Going to the background once tracks exactly one background event.
        Do("click Badge1Button", "background", "foreground");
        Assert.Single(Log.Split('\n'), l => l.StartsWith("Leanplum.Track: InBackground"));
        Do("click PauseButton");
        // After returning to scene 0, exactly one untagged object named Analytics exists, so the
        // reload does not create a second analytics object.
        Application.LoadLevel(0);
        Engine.Step();
        Engine.Step();
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), o => o.name == "Analytics");
    }

    [Fact]
    public void AdsAreRequestedShownAndTheirCallbacksLogged()
    {
        Menu();
        // Each request marks its offer as available before the show call. Closing each offer logs
        // a finished status, and the reward video also logs a transaction.
        FyberHandler.RequestInterstitial();
        Assert.True(FyberHandler.interstitialIsAvailable);
        FyberHandler.ShowInterstitial();
        FyberHandler.RequestRewardVideo();
        Assert.True(FyberHandler.rewardVideoOfferIsAvailable);
        FyberHandler.ShowRewardVideo();
        FyberHandler.LaunchOfferWall();
        Assert.Contains("FyberEvent / Response / Interstitial status closed: CLOSE_FINISHED", Log);
        Assert.Contains("FyberEvent / Response / Reward video status closed: CLOSE_FINISHED", Log);
        Assert.Contains("GA transaction: transaction-", Log);
        Assert.Contains("FyberEvent / Response / Offer wall status : CLOSE_FINISHED", Log);
    }

    /// <summary>
    /// A serializable class holding a list, used to check that a deep copy builds a new list with
    /// equal contents.
    /// </summary>
    [System.Serializable]
    class Saved
    {
        public List<int> stars = new List<int> { 1, 2 };
    }

    [Fact]
    public void UtilsRoundTripJsonAndDeepCopy()
    {
        // Texts goes through a JSON round trip with its dictionary labels intact.
        var texts = Utils.ToObject<Texts>(Utils.ToJson(new Texts { Labels = new Dictionary<string, string> { ["Level"] = "Stufe" } }));
        Assert.Equal("Stufe", texts.Labels["Level"]);
        var original = new Saved();
        Saved copy = Utils.DeepCopy(original);
        Assert.NotSame(original.stars, copy.stars);
        Assert.Equal(original.stars, copy.stars);
    }
}
