/*
 * Pins the rules under the gameplay tests: the relation table, the treasury, the upgraders, sound
 * and language settings, and marches arriving and leaving. It also covers upgrade prices, the
 * timer, objectives, AI choices, tutorial steps and saved ranks. Most tests start a level with the
 * AI turned off, then call the game's methods directly or change land owners. That way the counts
 * they check are not moved by AI marches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : Play
{
    static LandController Controller(string land) => Find(land).GetComponent<LandController>();

    /// <summary>
    /// Builds a march as if it came from the given land, taking that land's sprite material so that
    /// a capture shows up as shared material.
    /// </summary>
    static MarchObject March(LandState attacker, int soldiers, string from = "Westwood") => new MarchObject
    {
        attackerState = attacker,
        marchingSoldierCount = soldiers,
        attackerMaterial = Find(from + "Sprite").GetComponent<SpriteRenderer>().material,
        attackerDefaultSaturation = 0.2f,
    };

    /// <summary>
    /// Turns the AI off right after loading, so only the test's own calls and land growth change
    /// the counts.
    /// </summary>
    static void QuietLevel(int level)
    {
        Level(level);
        Camera.main.GetComponent<AiController>().enabled = false;
    }

    [Fact]
    public void RelationsReadTheHeaderAndRowsAndFallBackToTheFirstLand()
    {
        // The first row names the columns after an empty cell, and each later row gives one land's
        // relations; the column names become the chunks.
        GameInfo.SetAllBehaviour(",North,South,groundsTileMap\nNorth,0,1,0\nSouth,1,0,0\ngroundsTileMap,0,0,0\n");
        Assert.Equal(new[] { "North", "South", "groundsTileMap" }, GameInfo.chunks);
        // "Sou" reads the South row, whose North cell is 1 and own cell 0. An unknown name falls
        // back to the first row, North's.
        GameInfo.GetRelations("Sou", out Dictionary<string, int> south);
        Assert.Equal(1, south["North"]);
        Assert.Equal(0, south["South"]);
        GameInfo.GetRelations("Nowhere", out Dictionary<string, int> fallback);
        Assert.Equal(1, fallback["South"]);
        Assert.Equal(0, fallback["North"]);
        // The same table without its final newline makes a lookup throw ArgumentNullException.
        GameInfo.SetAllBehaviour(",North,South,groundsTileMap\nNorth,0,1,0\nSouth,1,0,0\ngroundsTileMap,0,0,0");
        Assert.Throws<ArgumentNullException>(() => GameInfo.GetRelations("North", out _));
    }

    [Fact]
    public void TreasuryKeepsBalancesAndRefusesUnknownOwners()
    {
        // Empties the treasury so the owners below start unknown. A second setupGold keeps the
        // first 5, and addGold creates an owner at 3. hasEnoughGold accepts exactly the balance,
        // and an unknown owner reads as 0 but cannot be charged.
        Treasury.dumpTreasure();
        Treasury.setupGold("player", 5);
        Treasury.setupGold("player", 30);
        Assert.Equal(5, Treasury.getGold("player"));
        Treasury.addGold("enemy1", 3);
        Assert.Equal(3, Treasury.getGold("enemy1"));
        Assert.True(Treasury.hasEnoughGold("enemy1", 3));
        Assert.False(Treasury.hasEnoughGold("enemy1", 4));
        Assert.Equal(0, Treasury.getGold("enemy2"));
        Assert.Throws<KeyNotFoundException>(() => Treasury.decreaseGold("enemy2", 1));
    }

    [Fact]
    public void UpgradersStopAtTheirMaximumAndTheCastleFollowsTheOthers()
    {
        // One upgrade of 5 takes the value from 10 to 15 and reaches the maximum.
        var capacity = new CapacityUpgrader(0, 1, 10);
        Assert.True(capacity.isUpgradable());
        capacity.upgrade(5);
        Assert.Equal(15, capacity.getCurrentValue());
        Assert.False(capacity.isUpgradable());
        // As checked, upgrade(2) leaves the castle at level 0 and upgrade(3) raises it to 1. Two
        // more upgrade(3) calls give level 2, and upgrade(6) ends its upgrades.
        var castle = new CastleUpgrader(0, 3);
        castle.upgrade(2);
        Assert.Equal(0, castle.getLvl());
        castle.upgrade(3);
        Assert.Equal(1, castle.getLvl());
        castle.upgrade(3);
        castle.upgrade(3);
        Assert.Equal(2, castle.getLvl());
        castle.upgrade(6);
        Assert.False(castle.isUpgradable());
    }

    [Fact]
    public void SoundModeDefaultsToTwoAndIgnoresUnknownModes()
    {
        // Reading the mode stores the default of 2, and mode 1 maps to sfx. Setting 7 keeps the
        // enum at off from the previous 0 while storing 7.
        Assert.Equal(2, GameInfo.GetSoundMode());
        Assert.True(PlayerPrefs.HasKey(GameInfo.soundModeKey));
        GameInfo.SetSoundMode(1);
        Assert.Equal(SoundMode.sfx, GameInfo.soundMode);
        GameInfo.SetSoundMode(0);
        GameInfo.SetSoundMode(7);
        Assert.Equal(SoundMode.off, GameInfo.soundMode);
        Assert.Equal(7, GameInfo.GetSoundMode());
    }

    [Fact]
    public void ASavedLanguageOutlivesTheSystemLanguageAndEveryLanguageHasEveryLabel()
    {
        // A saved index of 3 outlives SetupLocalLanguage. The loop then loads each LanguageMode in
        // turn and names the language and key if any label is empty.
        GameInfo.ChangeLanguage(3);
        GameInfo.SetupLocalLanguage();
        Assert.Equal(3, GameInfo.GetLanguageIndex());
        string[] keys = { "Quit", "Level", "Pause", "Goal", "Victory", "Defeat", "Capacity", "SoldierRate", "GoldRate",
            "SoldierTransferHint", "UpgradeMenuHint", "UpgradeItemsHint", "TimerHint", "GameObjectiveHint",
            "ObjectiveConquerAll", "ObjectiveConquerEnemy", "ObjectiveConquerOne" };
        for (int i = 0; i < Enum.GetValues(typeof(LanguageMode)).Length; i++)
        {
            GameInfo.ChangeLanguage(i);
            GameInfo.ReloadLanguage();
            Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(GameInfo.Strings.Labels[k]), GameInfo.Language + " " + k));
        }
        GameInfo.ReloadLanguage();
    }

    [Fact]
    public void AnArrivingMarchReinforcesAttacksCapturesOrLeavesZero()
    {
        QuietLevel(5);
        // Level 5 starts with Westwood and Eastvale at 10 and with Highfort, Southport and Midland
        // at 4. A friendly march adds its soldiers, and 3 against 10 leaves the enemy with 7. 6
        // against 4 captures with 2 left, and 4 against 4 leaves the land neutral with 0. After
        // game over, a march of 9 changes nothing.
        Controller("Westwood").OnMarchFinished(March(LandState.player, 3));
        Assert.Equal(13, Land("Westwood").soldierCount);
        Controller("Eastvale").OnMarchFinished(March(LandState.player, 3));
        Assert.Equal((LandState.enemy1, 7), (Land("Eastvale").landState, Land("Eastvale").soldierCount));
        Controller("Highfort").OnMarchFinished(March(LandState.player, 6));
        Assert.Equal((LandState.player, 2), (Land("Highfort").landState, Land("Highfort").soldierCount));
        // A capture plays the capture animation on the info panel's fourth child and gives the
        // land the attacker's material.
        Assert.Equal("CaptureAnim", Land("Highfort").infoPanel.transform.GetChild(3).GetComponent<Animator>().state);
        Assert.Same(Find("WestwoodSprite").GetComponent<SpriteRenderer>().material, Find("HighfortSprite").GetComponent<SpriteRenderer>().material);
        Controller("Southport").OnMarchFinished(March(LandState.player, 4));
        Assert.Equal((LandState.neutral, 0), (Land("Southport").landState, Land("Southport").soldierCount));
        GameInfo.isGameOver = true;
        Controller("Midland").OnMarchFinished(March(LandState.player, 9));
        Assert.Equal(4, Land("Midland").soldierCount);
    }

    [Fact]
    public void APlayerMarchSendsHalfOrAtLeastOneOrTheChosenShare()
    {
        QuietLevel(5);
        LandObject home = Land("Westwood");
        // A count of 7 keeps 4, so half is sent rounded down, and a count of 1 sends its only
        // soldier. With the accumulator at 80, 8 of 10 leave, keeping 2, and the accumulator is
        // cleared. The call toward Eastvale sends nothing.
        home.soldierCount = 7;
        Controller("Westwood").CheckForAction(Find("Highfort"), Land("Highfort"), false, 0);
        Assert.Equal(4, home.soldierCount);
        home.soldierCount = 1;
        Controller("Westwood").CheckForAction(Find("Southport"), Land("Southport"), false, 0);
        Assert.Equal(0, home.soldierCount);
        home.soldierCount = 10;
        home.marchingSoldiersAccumulator = 80;
        Controller("Westwood").CheckForAction(Find("Southport"), Land("Southport"), false, 0);
        Assert.Equal(2, home.soldierCount);
        Assert.Equal(0, home.marchingSoldiersAccumulator);
        Controller("Westwood").CheckForAction(Find("Eastvale"), Land("Eastvale"), false, 0);
        Assert.Equal(2, home.soldierCount);
    }

    [Fact]
    public void AnUpgradeTakesTheExactBalanceButNotMoreNorPastTheMaximum()
    {
        QuietLevel(5);
        LandUpgradeManager manager = Land("Westwood").upgradeManager;
        // The player starts with 5 and capacity costs 5. At 4 gold the upgrade is refused and the
        // value stays at 20; at exactly 5 it goes through to 25 and leaves 0. Later prices are 10,
        // 15, 20 and 25, so six tries buy four, stop at 45 and leave 930.
        Treasury.decreaseGold("player", 1);
        Assert.False(manager.CanUpgradeCapacity());
        manager.UpgradeCapacity();
        Assert.Equal(20, manager.capacityUpgrader.getCurrentValue());
        Treasury.addGold("player", 1);
        manager.UpgradeCapacity();
        Assert.Equal((25, 0), ((int)manager.capacityUpgrader.getCurrentValue(), Treasury.getGold("player")));
        Assert.Equal(25, Land("Westwood").capacity);
        Treasury.addGold("player", 1000);
        for (int i = 0; i < 6; i++) manager.UpgradeCapacity();
        Assert.Equal(45, manager.capacityUpgrader.getCurrentValue());
        Assert.False(manager.CanUpgradeCapacity());
        Assert.Equal(1000 - 10 - 15 - 20 - 25, Treasury.getGold("player"));
    }

    [Fact]
    public void TheTimerColourStarsAndRankFollowTheThresholdsUntilTheDeadline()
    {
        QuietLevel(5);
        var timer = Find("ConquestTimer").GetComponent<ConquestTimer>();
        // With thresholds of 2, 4 and 6 seconds and a delta of 2, the clock shows 00:08 half a
        // second in and the rank is 3. The rank drops to 2 after 3.5 seconds and to 1, with the
        // rush, after 5.5. After 9.5 seconds the timer has stopped in defeat and 0 is saved for
        // level 5.
        timer.customtGoldTime = 2;
        timer.customSilverTime = 4;
        timer.customBronzeTime = 6;
        timer.deltaBeforeAIGoesBerserk = 2;
        timer.InitTimer();
        Do("wait 0.5");
        Assert.Equal((3, "00:08"), (timer.GetTimedRank(), TextOf("TimerText")));
        Do("wait 3");
        Assert.Equal(2, timer.GetTimedRank());
        Assert.Null(Find("TimerStar3"));
        Do("wait 2");
        Assert.Equal(1, timer.GetTimedRank());
        Assert.Null(Find("TimerStar2"));
        Assert.Equal("TimerRush", Find("TimerPanel").GetComponent<Animator>().state);
        Do("wait 4");
        Assert.False(timer.timerEnabled);
        Assert.Null(Find("TimerStar1"));
        Assert.True(Find("DefeatSplash").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Level_5"));
    }

    [Fact]
    public void EachObjectiveIsWonByItsGoalAndLostWithNoLandLeft()
    {
        QuietLevel(6);
        // Level 6 wants every land: six owned lands are not enough, and Stonebridge completes the
        // goal and shows victory.
        foreach (string land in new[] { "Highfort", "Northmarch", "Eastvale", "Southport", "Midland", "Riverhold" }) Own(land, LandState.player);
        Do("wait 0.1");
        Assert.False(Camera.main.GetComponent<GameObjective>().isFullfilled);
        Own("Stonebridge", LandState.player);
        Do("wait 0.1");
        Assert.True(Camera.main.GetComponent<GameObjective>().isFullfilled);
        Assert.True(Find("VictorySplash").activeSelf);

        // Level 5 wants every enemy land, and making the three enemy-held lands neutral is enough.
        QuietLevel(5);
        foreach (string land in new[] { "Eastvale", "Stonebridge", "Riverhold" }) Own(land, LandState.neutral);
        Do("wait 0.1");
        Assert.True(Camera.main.GetComponent<GameObjective>().isFullfilled);

        // Level 7 marks Highfort as the target. Owning another land does not win, and losing every
        // player land fails the level.
        QuietLevel(7);
        Assert.True(Land("Highfort").isTargetLand);
        Assert.Equal("TargetAnim", Find("HighfortSprite").GetComponent<Animator>().state);
        Own("Northmarch", LandState.player);
        Do("wait 0.1");
        Assert.False(Camera.main.GetComponent<GameObjective>().isFullfilled);
        Own("Westwood", LandState.enemy1);
        Own("Northmarch", LandState.enemy1);
        Do("wait 0.1");
        Assert.True(Camera.main.GetComponent<GameObjective>().failed);
        Assert.True(Find("DefeatSplash").activeSelf);
    }

    [Fact]
    public void TheAiAttacksTheWeakestEnemyTakesNeutralLandAndMovesTowardTheFront()
    {
        QuietLevel(5);
        var ai = Camera.main.GetComponent<AiController>();
        // With Midland held by enemy1 at 3, Riverhold's turn at index 6 sends 4 of its 20 to index
        // 5 and marks that attack.
        Land("Riverhold").soldierCount = 20;
        Own("Midland", LandState.enemy1);
        Land("Midland").soldierCount = 3;
        Call(ai, "playAgainsProffesional", 6);
        Assert.Equal(16, Land("Riverhold").soldierCount);
        Assert.True(AiController.isAttacking[6, 5]);

        // With Westwood and Midland neutral, Southport's turn at index 4 sends all but 1 toward
        // index 5.
        Own("Southport", LandState.enemy2);
        Own("Westwood", LandState.neutral);
        Land("Midland").landState = LandState.neutral;
        Land("Midland").soldierCount = 2;
        Call(ai, "playAgainsProffesional", 4);
        Assert.Equal(1, Land("Southport").soldierCount);
        Assert.True(AiController.isAttacking[4, 5]);

        // After four lands are handed to enemy1, Highfort's turn at index 1 sends every soldier to
        // index 0.
        foreach (string land in new[] { "Highfort", "Westwood", "Northmarch", "Midland" }) Own(land, LandState.enemy1);
        Call(ai, "playAgainsProffesional", 1);
        Assert.Equal(0, Land("Highfort").soldierCount);
        Assert.True(AiController.isAttacking[1, 0]);
    }

    [Fact]
    public void TutorialStepsFollowTheLevel()
    {
        // Level 2 teaches dragging. Pause is ignored meanwhile, and a finished march completes the
        // tutorial and moves the hint to the goal.
        Level(2);
        Assert.Equal(TutorialInProgress.drag, GameInfo.tutorialInProgress);
        Do("click PauseButton");
        Assert.False(GameInfo.isPaused);
        Do("drag Westwood Highfort", "wait 2.5");
        Assert.Equal(TutorialInProgress.completed, GameInfo.tutorialInProgress);
        Assert.Equal("Read your goal for this level", TextOf("HintText1"));

        QuietLevel(5);
        // On level 5 the goal hint appears after about a second. Once the player holds 10 more
        // gold, the hint turns to the upgrade menu and hasUpgraded is true.
        Do("wait 1.1");
        Assert.Equal("Conquer every enemy land", TextOf("HintText1"));
        Treasury.addGold("player", 10);
        Do("wait 0.1");
        Assert.Equal("Tap your land to open the upgrade menu", TextOf("HintText1"));
        Assert.True(GameInfo.hasUpgraded);
    }

    [Fact]
    public void AReplayNeverLowersTheRankAndADefeatShowsTheLock()
    {
        // A saved 3 stays when a late win earns only 2 stars, and level 8 becomes unlocked.
        PlayerPrefs.SetInt("Level_7", 3);
        QuietLevel(7);
        Do("wait 125", "drag Westwood Highfort", "wait 2");
        Assert.NotNull(Find("Star2"));
        Assert.Null(Find("Star3"));
        Assert.Equal(3, PlayerPrefs.GetInt("Level_7"));
        Assert.Equal(8, GameInfo.unlockedLevelCount);

        QuietLevel(8);
        // Losing Westwood on level 8 shows the lock instead of the next-level buttons, and its
        // restart reloads scene 8.
        Own("Westwood", LandState.enemy1);
        Do("wait 1.1");
        Assert.True(Find("LockImage").activeSelf);
        Assert.Null(Find("NextLevelButtons"));
        Do("click LockRestartButton");
        Assert.Equal(8, Application.loadedLevel);
    }

    [Fact]
    public void SwipesStopAtTheLastPageAndReturnFromTheFirst()
    {
        Menu();
        Do("click PlayButton", "click NextButton", "click NextButton", "click NextButton");
        // Counts the page events so that the forward swipe on the last page can be seen to add
        // none. Back on page 1, a backward swipe leaves the selection.
        int pages = Log.Split('\n').Count(l => l.Contains("Show selection page"));
        Do("drag Badge4Button BackButton");
        Assert.Equal(pages, Log.Split('\n').Count(l => l.Contains("Show selection page")));
        Do("click BackButton", "click BackButton", "click BackButton", "drag BackButton Badge4Button");
        Assert.Equal("SelectionMenuReturn", Find("SelectionMenu").GetComponent<Animator>().state);
    }
}
