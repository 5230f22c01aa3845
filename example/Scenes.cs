// The scenes, as the editor would have saved them: every object, name, tag, child index and field
// value that the scripts look up, and the buttons wired to the handlers the scripts offer. Art is
// blank: empty sprites and clips that carry only a name.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// This is the resource path of the map text. Each land name below is matched against a name
    /// the map yields.
    /// </summary>
    public const string MapName = "Levels/Map";
    /// <summary>
    /// The three owner lists and TargetLand select lands by name. Any map name in no list becomes
    /// neutral.
    /// </summary>
    public static readonly string[] PlayerLands = { "Westwood" };
    public static readonly string[] Enemy1Lands = { "Eastvale", "Stonebridge" };
    public static readonly string[] Enemy2Lands = { "Riverhold" };
    public const string TargetLand = "Highfort";

    /// <summary>The builder the engine calls to load scene n; returns the scene's name.</summary>
    public static string Build(int level)
    {
        // Scene 0 is always the menu; every other number builds a playable level with that number.
        if (level == 0)
        {
            BuildMenu();
            return "MainMenu";
        }
        BuildLevel(level);
        return "Level" + level;
    }

    /// <summary>The tutorial levels 1 to 4, then 7, 10, 13... conquer the target land; 5, 8, 11...
    /// conquer the enemy; 6, 9, 12... conquer all.</summary>
    public static Type ObjectiveOf(int level) =>
        level <= 4 || level % 3 == 1 ? typeof(ObjectiveConquerOne) : level % 3 == 2 ? typeof(ObjectiveConquerEnemy) : typeof(ObjectiveConquerAll);

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // A null parent leaves the object at the scene root.
        go.transform.SetParent(parent);
        return go;
    }

    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        // The position is set after parenting, so it is a world position.
        go.transform.position = position;
        return go;
    }

    static Text MakeText(string name, Transform parent) =>
        Make(name, parent, typeof(Text)).GetComponent<Text>();

    /// <summary>
    /// Every button gets an Image and a Button. A null handler adds no listener, so such a button
    /// does nothing when clicked.
    /// </summary>
    static Button MakeButton(string name, Transform parent, Action onClick, Vector3 position = default)
    {
        Button button = Make(name, parent, position, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The Action is wrapped in a lambda because AddListener takes a UnityAction.
        if (onClick != null) button.onClick.AddListener(() => onClick());
        return button;
    }

    /// <summary>
    /// Returns the same object, so a creation can be deactivated inline.
    /// </summary>
    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static void BuildMenu()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        // The MainCamera tag is what Camera.main finds. At z = -10 the camera looks at the objects
        // placed at z = 0.
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject sound = Make("SoundManager", null, typeof(AudioSource), typeof(SoundManager));
        sound.GetComponent<AudioSource>().clip = Clip("ButtonClick");
        var manager = sound.GetComponent<SoundManager>();
        manager.marchStartSound = Clip("MarchStart");
        manager.landFightSound = Clip("LandFight");
        manager.conquerPlayerLandSound = Clip("ConquerPlayerLand");
        manager.conquerEnemyLandSound = Clip("ConquerEnemyLand");
        manager.upgradePlayerLandSound = Clip("UpgradePlayerLand");
        manager.victorySound = Clip("Victory");
        manager.defeatSound = Clip("Defeat");
        // The theme plays through its own source at 0.3 volume, with both filters present but off.
        GameObject theme = Make("MainTheme", sound.transform, typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioHighPassFilter));
        theme.GetComponent<AudioSource>().clip = Clip("MainTheme");
        theme.GetComponent<AudioSource>().volume = 0.3f;
        theme.GetComponent<AudioLowPassFilter>().enabled = false;
        theme.GetComponent<AudioHighPassFilter>().enabled = false;

        new GameObject("Analytics", typeof(GoogleAnalyticsV3), typeof(Analytics));
        var fyber = new GameObject("FyberHandler", typeof(FyberHandler)).GetComponent<FyberHandler>();
        fyber.AndroidUserId = "";
        fyber.iOSUserId = "";

        // The language menu comes before the main menu, so the language is set up before the
        // first label is read.
        GameObject languageMenu = Make("LanguageMenu", null, typeof(Animator), typeof(LanguageMenuController));
        var language = languageMenu.GetComponent<LanguageMenuController>();
        string[] modes = Enum.GetNames(typeof(LanguageMode));
        language.flags = new Sprite[modes.Length];
        for (int i = 0; i < modes.Length; i++)
        {
            // Each lambda captures its own copy. Capturing the shared loop variable would make
            // every flag call the handler with modes.Length.
            int index = i;
            // Flag i and button i follow the order of the LanguageMode names, which is the index
            // passed to the handler.
            language.flags[i] = new Sprite { name = "Flag_" + modes[i] };
            MakeButton("Flag_" + modes[i], languageMenu.transform, () => language.OnSetLanguageButtonPressed(index));
        }
        language.languageButton = MakeButton("LanguageButton", languageMenu.transform, language.OnLanguageButtonPressed).gameObject;
        language.loading = Inactive(Make("LanguageLoading", languageMenu.transform));
        // This maps the fold-in clip to the HideLanguageMenu handler.
        languageMenu.GetComponent<Animator>().events["LanguageMenuFoldIn"] = "HideLanguageMenu";

        GameObject menus = Make("MainMenuController", null, typeof(MainMenuController));
        var controller = menus.GetComponent<MainMenuController>();
        GameObject mainMenu = Make("MainMenu", menus.transform, typeof(Animator));
        // The sound panel must stay the main menu's first child, with the on button before the off
        // button, because Host reads them by index.
        GameObject soundButtons = Make("SoundButtonPanel", mainMenu.transform);
        MakeButton("SoundOnButton", soundButtons.transform, controller.OnSoundOnButtonPressed);
        MakeButton("SoundOffButton", soundButtons.transform, controller.OnSoundOffButtonPressed);
        MakeButton("PlayButton", mainMenu.transform, controller.OnPlayButtonPressed);
        MakeButton("RateButton", mainMenu.transform, controller.OnRateUSButtonPressed);
        MakeButton("MoreButton", mainMenu.transform, controller.OnMoreButtonPressed);
        MakeButton("ShareButton", mainMenu.transform, controller.OnShareButtonPressed);

        GameObject selection = Make("SelectionMenu", menus.transform, typeof(Animator));
        // The back button is the selection menu's child 0, so pages are children 1 to
        // maxPageCount, as Host reads them.
        MakeButton("BackButton", selection.transform, controller.OnPreviousButtonPressed, new Vector3(-7, 0, 0));
        // Integer division: levels beyond perPage × maxPageCount get no badge.
        int perPage = GameInfo.maxLevelCount / GameInfo.maxPageCount;
        for (int page = 1; page <= GameInfo.maxPageCount; page++)
        {
            GameObject pageObject = Make("Page" + page, selection.transform, typeof(Animator));
            for (int b = 0; b < perPage; b++)
            {
                // Levels are numbered from 1 across pages. For example, slot 0 of page 2 is level
                // perPage + 1.
                int level = (page - 1) * perPage + b + 1;
                // Columns sit at x = -4.5, -1.5, 1.5 and 4.5, from b % 4. The first four badges
                // are in the upper row. For example, b = 5 gives (-1.5, -1.5).
                GameObject badge = Make("Badge" + level, pageObject.transform, new Vector3(-4.5f + b % 4 * 3, b < 4 ? 1.5f : -1.5f, 0));
                Button button = MakeButton("Badge" + level + "Button", badge.transform, () => controller.OnLevelBadgeButtonPressed(level), badge.transform.position);
                button.gameObject.AddComponent<LevelBadge>().levelIndex = level;
                // The lock is child 0, and it is grey; Host counts a lock as locked only while it
                // is not white.
                Make("Lock", button.transform, typeof(Image)).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
                // Stars1 to Stars3 are children 1 to 3, and they start hidden.
                for (int s = 1; s <= 3; s++) Inactive(Make("Stars" + s, button.transform, typeof(Image)));
                for (int s = 1; s <= 3; s++)
                {
                    // Slots are children 4 to 6, each holding Empty at 0 and a hidden Star at 1,
                    // which Host counts.
                    GameObject slot = Make("Slot" + s, button.transform, typeof(Image));
                    Make("Empty", slot.transform, typeof(Image));
                    Inactive(Make("Star", slot.transform, typeof(Image)));
                }
                // The number label is child 7, which Host reads as the level number.
                MakeText("Number", button.transform).text = level.ToString();
            }
        }
        // The next button is created after the pages so the page indices stay 1 to maxPageCount.
        MakeButton("NextButton", selection.transform, controller.OnNextButtonPressed, new Vector3(7, 0, 0));

        // The quit dialog starts hidden. Its child 0, 0 is the text Host shows.
        GameObject quit = Inactive(Make("QuitDialog", menus.transform));
        GameObject window = Make("QuitWindow", quit.transform);
        MakeText("QuitText", window.transform);
        MakeButton("OKButton", window.transform, controller.OnQuitDialogOKButtonPressed);
        MakeButton("CancelButton", window.transform, controller.OnQuitDialogCancelButtonPressed);

        controller.mainMenu = mainMenu;
        controller.selectionMenu = selection;
        controller.quitDialogPanel = quit;
        // This loading panel is created active, unlike the level's.
        controller.loadingPanel = Make("LoadingPanel", menus.transform);

        GameObject gestures = Make("GestureCollider", null, typeof(BoxCollider2D));
        gestures.tag = "GestureCollider";
        // The gesture box is tagged so it can be found by tag, and it is 20 by 12 units around the
        // origin.
        gestures.GetComponent<BoxCollider2D>().size = new Vector2(20, 12);
    }

    /// <summary>
    /// Eight slots in two rows of four. Land i of the map takes slot i, so a map may name at most
    /// eight lands before the ground.
    /// </summary>
    static readonly Vector3[] LandPositions =
    {
        new Vector3(-6, 2, 0), new Vector3(-2, 2, 0), new Vector3(2, 2, 0), new Vector3(6, 2, 0),
        new Vector3(-6, -2, 0), new Vector3(-2, -2, 0), new Vector3(2, -2, 0), new Vector3(6, -2, 0),
    };

    static void BuildLevel(int level)
    {
        new GameObject("EventSystem", typeof(EventSystem));
        // The camera holds the level's logic, menu, input and AI, plus the objective component
        // that ObjectiveOf picks for this level.
        var cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(AspectManager), typeof(GameLogic),
            typeof(GameMenuController), typeof(InputManager), typeof(AiController), ObjectiveOf(level)) { tag = "MainCamera" };
        cameraObject.transform.position = new Vector3(0, 0, -10);
        var logic = cameraObject.GetComponent<GameLogic>();
        var menu = cameraObject.GetComponent<GameMenuController>();
        logic.activeLand = "";
        // The map text is loaded from Resources and cast to a TextAsset.
        logic.levelRelations = (TextAsset)Resources.Load(MapName);

        // Owners' materials: each owner one, with its hue.
        Material Paint(string name, float hue)
        {
            var m = new Material { name = name };
            // Only the hue differs between owners: 0 neutral, 0.33 player, 0.66 first enemy and
            // 0.9 second enemy.
            m.SetFloat("_HueShift", hue);
            m.SetFloat("_SaturationShift", 0.2f);
            return m;
        }
        Material neutral = Paint("Neutral", 0), player = Paint("Player", 0.33f), enemy1 = Paint("Enemy1", 0.66f), enemy2 = Paint("Enemy2", 0.9f);
        // Only the neutral material goes to the game logic; the others are assigned to the land
        // sprites below.
        logic.neutralMaterial = neutral;

        // The UI parents, the upgrade sidebar and the prefabs under an inactive holder.
        GameObject infoParent = Make("InfoPanelParent", null, typeof(RectTransform));
        GameObject marchParent = Make("MarchPanelParent", null, typeof(RectTransform));
        GameObject upgradeParent = Make("UpgradePanelParent", null, typeof(RectTransform));
        GameObject sidebar = Make("UpgradeSidebar", upgradeParent.transform, typeof(Animator));
        // In each row, the button is child 0, and its texts are, in order: value 0, price 2 and
        // label 4, each followed by its shadow.
        foreach (string row in new[] { "Capacity", "SoldierRate", "GoldRate" })
        {
            GameObject rowObject = Make(row + "Row", sidebar.transform);
            Button button = MakeButton(row + "Button", rowObject.transform, null);
            foreach (string part in new[] { "Value", "ValueShadow", "Price", "PriceShadow", "Label", "LabelShadow" })
                MakeText(row + part, button.transform);
        }
        // The holder is inactive, so the templates under it never show. Each land is given them as
        // prefabs.
        GameObject prefabs = Inactive(Make("Prefabs", null));
        GameObject infoPrefab = Make("InfoPanel", prefabs.transform, typeof(RectTransform));
        Make("CountShadow", infoPrefab.transform, typeof(Text), typeof(Animator));
        Make("Count", infoPrefab.transform, typeof(Text), typeof(Animator));
        GameObject progress = Make("Progress", infoPrefab.transform);
        Make("ProgressBack", progress.transform, typeof(Image));
        // The fill starts at 0, an empty bar.
        Make("ProgressFill", progress.transform, typeof(Image)).GetComponent<Image>().fillAmount = 0;
        Make("Capture", infoPrefab.transform, typeof(Animator));
        GameObject marchPrefab = Make("MarchPanel", prefabs.transform, typeof(RectTransform));
        MakeText("MarchCountShadow", marchPrefab.transform);
        MakeText("MarchCount", marchPrefab.transform);

        // The HUD.
        logic.goldCountPanel = Make("GoldCountPanel", null, typeof(Animator));
        logic.globalGoldCountText = MakeText("GoldText", logic.goldCountPanel.transform).gameObject;
        logic.globalGoldCountTextShadow = MakeText("GoldTextShadow", logic.goldCountPanel.transform).gameObject;
        MakeButton("PauseButton", null, menu.OnPauseButtonPressed);
        // The disabler starts hidden; Host lists the sidebar only while it is active.
        logic.upgradesDisablerButton = Inactive(MakeButton("UpgradesDisablerButton", null, null).gameObject);

        GameObject timerObject = Make("ConquestTimer", null, typeof(ConquestTimer));
        var timer = timerObject.GetComponent<ConquestTimer>();
        timer.deltaBeforeAIGoesBerserk = 30;
        timer.timerPanel = Make("TimerPanel", timerObject.transform, typeof(Animator));
        timer.timerTextShadow = MakeText("TimerTextShadow", timer.timerPanel.transform).gameObject;
        timer.timerText = MakeText("TimerText", timer.timerPanel.transform).gameObject;
        // Host counts how many of these three are active as the timer's stars.
        timer.star1 = Make("TimerStar1", timer.timerPanel.transform, typeof(Image));
        timer.star2 = Make("TimerStar2", timer.timerPanel.transform, typeof(Image));
        timer.star3 = Make("TimerStar3", timer.timerPanel.transform, typeof(Image));
        logic.conquestTimer = timerObject;

        // The level name text is child 1, after its shadow.
        GameObject levelName = Make("LevelName", null);
        MakeText("LevelNameShadow", levelName.transform);
        MakeText("LevelNameText", levelName.transform);

        GameObject tutorial = Make("TutorialPanel", null, typeof(TutorialPanelController));
        // The finger is child 0, so the hint panels are children 1 and 2.
        Make("Finger", tutorial.transform, typeof(Animator));
        for (int i = 1; i <= 2; i++)
        {
            GameObject hint = Make("HintPanel" + i, tutorial.transform, typeof(Animator));
            Make("HintClose" + i, hint.transform, typeof(Image));
            MakeText("HintText" + i, hint.transform);
        }

        // The pause menu: 0 and 1 resume, 2 the window (1 title, 2 goal, 3 buttons).
        GameObject pause = Inactive(Make("PauseMenuPanel", null));
        Inactive(MakeButton("ResumeOverlay", pause.transform, null).gameObject);
        MakeButton("ResumeButton", pause.transform, null);
        GameObject pauseWindow = Make("PauseWindow", pause.transform);
        Make("PauseBackground", pauseWindow.transform, typeof(Image));
        GameObject title = Make("PauseTitle", pauseWindow.transform);
        MakeText("PauseTitleShadow", title.transform);
        MakeText("PauseTitleText", title.transform);
        GameObject goal = Make("PauseGoal", pauseWindow.transform);
        foreach (string part in new[] { "GoalTitleShadow", "GoalTitle", "GoalTextShadow", "GoalText" }) MakeText(part, goal.transform);
        GameObject pauseButtons = Make("PauseButtons", pauseWindow.transform);
        foreach (string part in new[] { "PauseMainMenuButton", "PauseRestartButton", "PauseSoundOnButton", "PauseSoundOffButton" })
            MakeButton(part, pauseButtons.transform, null);
        logic.pauseMenuPanel = pause;

        // The game-over panel: 1 defeat, 2 victory, 3 stars (1, 3, 5), 4 next-level buttons, 5 lock.
        GameObject over = Inactive(Make("GameOverPanel", null, typeof(AudioSource)));
        GameObject overWindow = Make("GameOverWindow", over.transform);
        Make("GameOverBackground", overWindow.transform, typeof(Image));
        foreach (string splash in new[] { "DefeatSplash", "VictorySplash" })
        {
            GameObject s = Inactive(Make(splash, overWindow.transform));
            MakeText(splash + "Shadow", s.transform);
            MakeText(splash + "Text", s.transform);
        }
        GameObject stars = Make("GameOverStars", overWindow.transform);
        for (int i = 1; i <= 3; i++)
        {
            // Slots and stars alternate, so slots sit at children 0, 2 and 4 and stars at 1, 3 and
            // 5.
            Make("StarSlot" + i, stars.transform, typeof(Image));
            Inactive(Make("Star" + i, stars.transform, typeof(Image)));
        }
        GameObject next = Inactive(Make("NextLevelButtons", overWindow.transform));
        foreach (string part in new[] { "MainMenuButton", "RestartButton", "NextLevelButton" }) MakeButton(part, next.transform, null);
        GameObject locked = Inactive(Make("LockImage", overWindow.transform, typeof(Image)));
        foreach (string part in new[] { "LockMainMenuButton", "LockRestartButton" }) MakeButton(part, locked.transform, null);
        logic.gameOverMenuPanel = over;
        logic.loadingPanel = Inactive(Make("LoadingPanel", null));

        GameObject indicator = Make("AttackIndicator", null, typeof(AttackIndicatorTest));
        Make("Arrow", indicator.transform, typeof(ArrowRotation));
        // The attack indicator, with its arrow child, is handed to the input manager.
        cameraObject.GetComponent<InputManager>().attackIndicator = indicator;

        // One land per name of the map but the last, which is the ground.
        GameInfo.SetAllBehaviour(logic.levelRelations.text);
        for (int i = 0; i < GameInfo.chunks.Length - 1; i++)
        {
            string name = GameInfo.chunks[i];
            GameObject land = Make(name, null, LandPositions[i], typeof(BoxCollider2D), typeof(AudioSource),
                typeof(LandObject), typeof(LandController), typeof(LandUpgradeManager));
            land.tag = "Chunk";
            land.GetComponent<BoxCollider2D>().size = new Vector2(3, 3);
            var landObject = land.GetComponent<LandObject>();
            // The lists are tried in order: player, then the first enemy, then the second. A name
            // in none of them is neutral.
            landObject.landState = Array.IndexOf(PlayerLands, name) >= 0 ? LandState.player
                : Array.IndexOf(Enemy1Lands, name) >= 0 ? LandState.enemy1
                : Array.IndexOf(Enemy2Lands, name) >= 0 ? LandState.enemy2 : LandState.neutral;
            bool owned = landObject.landState != LandState.neutral;
            // Owned lands start with 10 soldiers out of 20; neutral ones start with 4 out of 10.
            landObject.soldierCount = owned ? 10 : 4;
            landObject.capacity = owned ? 20 : 10;
            landObject.InfoPanelParent = (RectTransform)infoParent.transform;
            landObject.InfoPanelPrefab = infoPrefab;
            landObject.MarchPanelParent = (RectTransform)marchParent.transform;
            landObject.MarchPanelPrefab = marchPrefab;
            landObject.UpgradePanelParent = (RectTransform)upgradeParent.transform;

            GameObject sprite = Make(name + "Sprite", land.transform, land.transform.position, typeof(SpriteRenderer), typeof(Animator));
            sprite.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
            // The material follows the owner, using the same three tests as the state above.
            sprite.GetComponent<SpriteRenderer>().material = landObject.landState == LandState.player ? player
                : landObject.landState == LandState.enemy1 ? enemy1 : landObject.landState == LandState.enemy2 ? enemy2 : neutral;
            sprite.GetComponent<Animator>().enabled = false;
            GameObject castle = Make(name + "Castle", sprite.transform, land.transform.position);
            // Four castle sprites, Castle0 to Castle3; only Castle0 starts active, which Host
            // reports as castle 0.
            for (int c = 0; c < 4; c++) Make(name + "Castle" + c, castle.transform, land.transform.position, typeof(SpriteRenderer)).SetActive(c == 0);
        }
        if (ObjectiveOf(level) == typeof(ObjectiveConquerOne))
            cameraObject.GetComponent<ObjectiveConquerOne>().targetToConquer = GameObject.Find(TargetLand);
    }
}
