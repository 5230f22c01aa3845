using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class GameLogic : MonoBehaviour {

    [HideInInspector] public bool restrictMovement = false;
    public TextAsset levelRelations;
    [HideInInspector] public string activeLand;
    [HideInInspector] public int marchingSoldiersAccumulator;

    // GameObject Properties
    public Material neutralMaterial;
    public GameObject goldCountPanel;
    public GameObject globalGoldCountText; // Text component that shows global gold count
    public GameObject globalGoldCountTextShadow; // Text component that shows global gold count
    public GameObject conquestTimer; // Conquest timer
    public GameObject upgradesDisablerButton;

    private GameObjective gameObjective; // GameObjective that shows fulfilment of goals
    public GameObject pauseMenuPanel; // Reference to pausemenu panel - We activate and deactive it then
    public GameObject gameOverMenuPanel; // Reference to game over panel - We activate and deactive it with ease by setActive()
    public GameObject loadingPanel;

    private int nextLevelIndex;

    void Awake()
    {
        // Relations must load before any Start, because AiController.Start reads GameInfo.chunks
        // and relations.
        GameInfo.SetAllBehaviour(levelRelations.text);
        Treasury.dumpTreasure(); // Reset treasury on load level
        GameInfo.isPaused   = false; // Assume started game is not on pause
        GameInfo.isGameOver = false; // Assume game has just started simple
        GameInfo.restrictMovement = false; // Used to show that Upgrade Panel is popped up
        GameInfo.hasUpgraded = false;
        
        gameObjective = gameObject.GetComponent<GameObjective>(); 
        // Starting the timer in Awake fixes startTime before any Update reads it.
        conquestTimer.GetComponent<ConquestTimer>().InitTimer();
    }

    // Use this for initialization
    void Start ()
    {
        marchingSoldiersAccumulator = 0;

        // SetUp loaded level active
        if (!PlayerPrefs.HasKey(GameInfo.levelPrefix + Application.loadedLevel))
        {
            PlayerPrefs.SetInt(GameInfo.levelPrefix + Application.loadedLevel, 0);
        }

        //Save the level number whenever the player reaches a level.
        if (Application.loadedLevel > GameInfo.unlockedLevelCount)
        {
            PlayerPrefs.SetInt(GameInfo.unlockedLevelCountKey, Application.loadedLevel);
        }

        nextLevelIndex = Application.loadedLevel + 1;

        //add initial gold to each land, based on  the country state and its soldier count
        for (int i = 0; i < GameInfo.chunks.Length - 1; i++) {
            LandState landState = GameObject.Find(GameInfo.chunks[i]).GetComponent<LandObject>().landState;
            if (landState == LandState.neutral)
                continue;

            string tag = GameObject.Find(GameInfo.chunks[i]).GetComponent<LandObject>().landState.ToString();
            // In this level only the player's gold is set, to 30, for every non-neutral land
            // found.
            if (Application.loadedLevel == 4) {
                Treasury.setupGold(LandState.player.ToString(), 30);
                continue;
            }
            // setupGold is called once per land of a state, so states holding several lands call
            // it repeatedly for the same tag.
            Treasury.setupGold(tag, GameInfo.initialGold);
        }

        Analytics.LogScene(Application.loadedLevelName);
        FyberHandler.RequestInterstitial();
    }


    // This methods displays the upgrades menu for user
    public void ShowUpgradesMenu(string activeLandName)
    {
        // An empty name means no land is selected, and GameObject.Find would return null.
        if (activeLandName == string.Empty)
        {
            return;
        }

        activeLand = activeLandName;
        LandObject landHandle   = GameObject.Find(activeLand).GetComponent<LandObject>();
        if(landHandle)
        {
            // Pausing while the menu is open also stops the AI and the timer, which both check
            // isPaused.
            GameInfo.isPaused = true;
            GameInfo.restrictMovement = true;
            
            goldCountPanel.GetComponent<Animator>().Play("GoldCountIn");
            landHandle.upgradeManager.Show();
        }
    }

    // This hides away upgrades menu
    public void HideUpgradesMenu()
    {
        if (activeLand == string.Empty)
        {
            return;
        }

        LandObject landHandle   = GameObject.Find(activeLand).GetComponent<LandObject>();
        if(landHandle)
        {
            GameInfo.isPaused = false;
            GameInfo.restrictMovement = false;
            
            goldCountPanel.GetComponent<Animator>().Play("GoldCountOut");
            landHandle.upgradeManager.Hide();
        }
        activeLand = string.Empty;
    }

    // This method gets called when one of three upgradeButton gets clicked
    public void OnUpgradeButtonPressed(int upgradeIndex)
    {
        // activeLand must name an existing object, otherwise GameObject.Find returns null and
        // GetComponent throws.
        LandObject landHandle   = GameObject.Find(activeLand).GetComponent<LandObject>();
        if (landHandle)
        {
            switch (upgradeIndex)
            {
                case 0:
                {
                    landHandle.upgradeManager.UpgradeCapacity();
                    break;
                }
                case 1:
                {
                    landHandle.upgradeManager.UpgradeSoldierSpeed();
                    break;
                }
                case 2:
                {
                    landHandle.upgradeManager.UpgradeGoldSpeed();
                    break;
                }
                default:
                    break;
            }
        }
    }

    public void CheckForAction(GameObject attackerLand, LandObject attackerLandObject, GameObject deffenderLand, LandObject deffenderLandObject, bool isCPU, int soldierNumber)
    {
        if (attackerLand)
        {
            attackerLand.GetComponent<LandController>().CheckForAction(deffenderLand, deffenderLandObject, isCPU, soldierNumber);
        }
        else
        {
            GameInfo.restrictMovement = false;
        }
    }
    
	// It is part of game engine update and it gets perFrame
	void Update ()
    {
        if (GameInfo.isGameOver || GameInfo.isPaused)
        {
            return;
        }

        //show the upgrade menu tip if and only if the user has enough gold for upgrade, and 
        //he is in level beyond 4 (discovered advance mechanic), tutorial is completed and he didnt upgrade before
        if (Treasury.getGold(LandState.player.ToString()) >= GameInfo.goldCountWarning
          && GameInfo.tutorialInProgress == TutorialInProgress.completed && !GameInfo.hasUpgraded
          && Application.loadedLevel > 4) {
            GameObject.Find("TutorialPanel").GetComponent<TutorialPanelController>().ShowHint(GameInfo.Strings.Labels["UpgradeMenuHint"], 1);
            // The flag only stops the hint repeating; it does not record that an upgrade took
            // place.
            GameInfo.hasUpgraded = true;
        }

        // Timer is done (conquest fired up bots)
        if (conquestTimer.GetComponent<ConquestTimer>().timerStarted && !conquestTimer.GetComponent<ConquestTimer>().timerEnabled)
        {
            conquestTimer.GetComponent<ConquestTimer>().StopTimer();
            Debug.Log("AI Gone BERSERK");
        }

        // At each frame test whether gameovers are on their right way
        if (gameObjective.isFullfilled)
        {
            // Returning after game over skips the gold text update; the next frame exits early
            // because isGameOver is set.
            ShowGameOverMenu(0); // We won the game - let us continuously update till last splash goes on
            return;
        } else if (gameObjective.failed)
        {
            ShowGameOverMenu(1); // User failed on loosing the game
            return;
        }

        // Update all UI game literals here
        globalGoldCountText.GetComponent<Text>().text = "" + Treasury.getGold(LandState.player.ToString());
        globalGoldCountTextShadow.GetComponent<Text>().text = "" + Treasury.getGold(LandState.player.ToString());
	}

    // Displays wining and loser menus by given argument
    void ShowGameOverMenu(int menuType)
    {
        // Stars must be worked out before the timer text colour can change again.
        CalculateStars(menuType); // Set stars based on timed or default value
        // Hiding the menu clears isPaused, so isGameOver set below is what keeps Update from
        // running again.
        HideUpgradesMenu(); // Just in case if it was existing on game over it would cause so many UI problems
        SoundManager.GetInstance().EnableFrequencyFiltersOnPause(); // To apply low-pass filter on game over

        // if we finished a level, tutorial should finish with it.
        GameObject tutorialPanel = GameObject.Find("TutorialPanel");
        if (tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive) {
            GameInfo.tutorialInProgress = TutorialInProgress.completed;
            tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
        }


        switch (menuType)
        {
            case 0:
            {
		gameOverMenuPanel.SetActive(true);
                // The child indices under the panel are fixed: 1 defeat, 2 victory, 3 stars, 4
                // next button, 5 lock or victory image.
                gameOverMenuPanel.transform.GetChild(0).GetChild(1).gameObject.SetActive(false); // DefeatSplashPanel
                gameOverMenuPanel.transform.GetChild(0).GetChild(2).gameObject.SetActive(true); // VictorySplashPanel

                // The next-level button is only shown if such a level exists within maxLevelCount.
                if(nextLevelIndex <= GameInfo.maxLevelCount) {

                    gameOverMenuPanel.transform.GetChild(0).GetChild(4).gameObject.SetActive(true); // Next level button
                    //Store the highest level the player has reached so far
                    //The levels can only be played in order, so the highest level reached is a good indicator of how far the player
                    //is in the game.
                    if(nextLevelIndex > GameInfo.unlockedLevelCount)
                    {
                        GameInfo.unlockedLevelCount = nextLevelIndex;
                        //set pref
                        PlayerPrefs.SetInt(GameInfo.unlockedLevelCountKey, GameInfo.unlockedLevelCount);
                    }
                }
                else {
                    gameOverMenuPanel.transform.GetChild(0).GetChild(5).gameObject.SetActive(true); // victory image
                }
                SoundManager.GetInstance().PlayVictorySound(gameOverMenuPanel.GetComponent<AudioSource>());

                Analytics.LogEvent("Victory", Application.loadedLevelName, string.Empty);

                LeanplumSDK.Leanplum.Track(Application.loadedLevelName + " Completed");

                break;
            }
            case 1:
            {
                gameOverMenuPanel.SetActive(true);
                gameOverMenuPanel.transform.GetChild(0).GetChild(1).gameObject.SetActive(true); // DefeatSplashPanel
                gameOverMenuPanel.transform.GetChild(0).GetChild(2).gameObject.SetActive(false); // VictorySplashPanel

                // If there is next level show that
                if (nextLevelIndex <= GameInfo.maxLevelCount)
                {
                    // Game has update next level to conquest it - thereby we need to lock and show lock button
                    if (nextLevelIndex <= GameInfo.unlockedLevelCount)
                    {
                        gameOverMenuPanel.transform.GetChild(0).GetChild(4).gameObject.SetActive(true); // Next level button
                    }
                    else
                    {
                        gameOverMenuPanel.transform.GetChild(0).GetChild(5).gameObject.SetActive(true); // lock Image
                    }
                }
                else
                {
                        gameOverMenuPanel.transform.GetChild(0).GetChild(5).gameObject.SetActive(true); // lock Image
                }
                SoundManager.GetInstance().PlayDefeatSound(gameOverMenuPanel.GetComponent<AudioSource>());

                Analytics.LogEvent("Defeated", Application.loadedLevelName, string.Empty);

                break;
            }
            default:
            {
                break;
            }
        }

        // Set all labels from data
        gameOverMenuPanel.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = GameInfo.Strings.Labels["Defeat"];
        gameOverMenuPanel.transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Text>().text = GameInfo.Strings.Labels["Defeat"];
        gameOverMenuPanel.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = GameInfo.Strings.Labels["Victory"];
        gameOverMenuPanel.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = GameInfo.Strings.Labels["Victory"];

        // Set only after the menu is built so this frame's work is not skipped by Update guards.
        GameInfo.isGameOver = true;


        //show the interstitial after a second to give other animations for ending the game time to finish
        GameInfo.waitForInterstitial = true;
        // The flag lets other code wait while the one second delay plays out the ending
        // animations.
        Invoke("ShowDelayedInterstitial", 1f);
    }

    //temporary function for invoke
    private void ShowDelayedInterstitial() {
        GameInfo.waitForInterstitial = false;
        FyberHandler.ShowInterstitial();
    }

    // Stops the timer and sets the stars of the level
    // Uses rank systems 1 star, 2 stars, 3 stars and general array built from these
    void CalculateStars(int menuType)
    {
        // Stopping timer because timer should update interface star
        if (conquestTimer.GetComponent<ConquestTimer>().timerEnabled)
        {
            conquestTimer.GetComponent<ConquestTimer>().StopTimer();
        }
        
        int lvlRank = PlayerPrefs.GetInt(GameInfo.levelPrefix + Application.loadedLevel);
        
        switch (menuType)
        {
            case 0:
            {
                // Only a better rank is written, so replays never lower a stored score.
                if (lvlRank < conquestTimer.GetComponent<ConquestTimer>().GetTimedRank())
                    PlayerPrefs.SetInt(GameInfo.levelPrefix + Application.loadedLevel, conquestTimer.GetComponent<ConquestTimer>().GetTimedRank());

                for (int i = 1 ; i <= conquestTimer.GetComponent<ConquestTimer>().GetTimedRank() ; i++)
                    gameOverMenuPanel.transform.GetChild(0).GetChild(3).GetChild(2 * i - 1).gameObject.SetActive(true);
                break;
            }
            case 1:
            {
                // We use explicit test to avoid null exceptions on later access
                if (!PlayerPrefs.HasKey(GameInfo.levelPrefix + Application.loadedLevel))
                    PlayerPrefs.SetInt(GameInfo.levelPrefix + Application.loadedLevel, 0);
                break;
            }
            default:
            {
                break;
            }
        }
    }

    // Activates next level
    public void LoadNextLevel()
    {
        Analytics.LogEventClick("Next level: " + Application.loadedLevelName + "button clicked");
        // At the worst senario, the current scene is the last one - if not proceed with next level
        Application.LoadLevel(nextLevelIndex);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            LeanplumSDK.Leanplum.Track("InBackground");
        }
    }

    private void OnApplicationQuit()
    {
        LeanplumSDK.Leanplum.Track("Quit");
    }
}
