/*
 * Drives the in-level pause and game-over menus held on the GameLogic component's panels. Start
 * replaces the listeners on their buttons, found by fixed child indices, with the handlers below,
 * fills in the level name and matches the sound buttons to the saved sound mode. Pause and resume
 * switch the shared GameInfo.isPaused and restrictMovement flags that InputManager checks, and
 * pausing also shows an interstitial through FyberHandler. The main menu, restart and next level
 * handlers do nothing while GameInfo.waitForInterstitial is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour {

	private GameObject soundOnButton;
	private GameObject soundOffButton;

	void Start () 
	{
		// Buttons are found by child index under pauseMenuPanel, so reordering that hierarchy
		// changes which object each line picks up; children 2 and 3 of the same row hold the sound
		// on and off buttons.
		soundOnButton = GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(2).gameObject;
		soundOffButton = GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(3).gameObject;

		// Clearing before adding keeps Start from stacking a second copy of a handler on a button
		// that already has one added from script.
		soundOnButton.GetComponent<Button>().onClick.RemoveAllListeners();
		soundOffButton.GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();

		GetComponent<GameLogic>().upgradesDisablerButton.GetComponent<Button>().onClick.RemoveAllListeners();

		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();

		// On the game-over panel, child 4 holds main menu, restart and next level buttons and
		// child 5 holds main menu and restart, as wired below.
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(5).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(5).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
		
		soundOnButton.GetComponent<Button>().onClick.AddListener(() => {OnSoundOnButtonPressed();});
		soundOffButton.GetComponent<Button>().onClick.AddListener(() => {OnSoundOffButtonPressed();});
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(0).GetComponent<Button>().onClick.AddListener(() => {OnMainMenuButtonPressed();});
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(3).GetChild(1).GetComponent<Button>().onClick.AddListener(() => {OnRestartButtonPressed();});
		
		GetComponent<GameLogic>().upgradesDisablerButton.GetComponent<Button>().onClick.AddListener(() => {OnUpgradesDisableButtonPressed();});
		
		// Pause children 0 and 1 both resume; child 0 is the object OnPauseButtonPressed activates
		// and OnResumeButtonPressed hides.
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {OnResumeButtonPressed();});
		GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {OnResumeButtonPressed();});

		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Button>().onClick.AddListener(() => {OnMainMenuButtonPressed();});
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Button>().onClick.AddListener(() => {OnRestartButtonPressed();});
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(4).GetChild(2).GetComponent<Button>().onClick.AddListener(() => {OnNextLevelButtonPressed();});
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(5).GetChild(0).GetComponent<Button>().onClick.AddListener(() => {OnMainMenuButtonPressed();});
		GetComponent<GameLogic>().gameOverMenuPanel.transform.GetChild(0).GetChild(5).GetChild(1).GetComponent<Button>().onClick.AddListener(() => {OnRestartButtonPressed();});

		// Both Text children get the same string, the localized Level label plus the scene's build
		// index, e.g. build index 4 gives the label, a space and 4.
		GameObject.Find("LevelName").transform.GetChild(0).GetComponent<Text>().text = GameInfo.Strings.Labels["Level"] + " " + Application.loadedLevel.ToString();
		GameObject.Find("LevelName").transform.GetChild(1).GetComponent<Text>().text = GameInfo.Strings.Labels["Level"] + " " + Application.loadedLevel.ToString();

		
		// Mode 0 disables sound and shows the off button, mode 2 enables it and shows the on
		// button; any other mode leaves both buttons as set in the scene.
		if(GameInfo.GetSoundMode() == 0)
		{
			SoundManager.GetInstance().OnDisableSound();
			soundOnButton.SetActive(false);
			soundOffButton.SetActive(true);
		}
		else if(GameInfo.GetSoundMode() == 2)
		{
			SoundManager.GetInstance().OnEnableSound();
			soundOnButton.SetActive(true);
			soundOffButton.SetActive(false);
		}
	}

	public void OnPauseButtonPressed()
	{
		SoundManager.GetInstance().PlayButtonClick();
		
		// The click sound plays before this check, but until the tutorial is completed the press
		// does nothing else.
		if(GameInfo.tutorialInProgress != TutorialInProgress.completed)
		{
			return;
		}
		SoundManager.GetInstance().EnableFrequencyFiltersOnPause();
		
		GameObject tutorialPanel = GameObject.Find("TutorialPanel");
		// Dismisses an open tutorial hint before the pause menu opens.
		if(tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive && GameInfo.tutorialInProgress == TutorialInProgress.completed)
		{
			tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
		}
		
		// InputManager.Update returns early while either flag is set, so no land input is read
		// during the pause.
		GameInfo.isPaused = true;
		GameInfo.restrictMovement = true;
		
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(0).gameObject.SetActive(true);
		
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text 
			= GameInfo.Strings.Labels["Pause"];
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(1).GetChild(1).GetComponent<Text>().text 
			= GameInfo.Strings.Labels["Pause"];
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(2).GetChild(0).GetComponent<Text>().text 
			= GameInfo.Strings.Labels["Goal"];
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(2).GetChild(1).GetComponent<Text>().text 
			= GameInfo.Strings.Labels["Goal"];
		// The objective text is looked up by the full type name of the GameObjective component, so
		// each objective class needs a matching key in Labels.
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(2).GetChild(2).GetComponent<Text>().text 
			= GameInfo.Strings.Labels[this.GetComponent<GameObjective>().GetType().ToString()];
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(2).GetChild(2).GetChild(3).GetComponent<Text>().text 
			= GameInfo.Strings.Labels[this.GetComponent<GameObjective>().GetType().ToString()];
		Analytics.LogEventClick("Pause");
		Debug.Log(this.GetComponent<GameObjective>().GetType().ToString());
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.SetActive(true);
		// Every pause press that gets past the tutorial check asks the plugin to show an
		// interstitial.
		FyberHandler.ShowInterstitial();
	}
	
	public void OnResumeButtonPressed()
	{
		SoundManager.GetInstance().PlayButtonClick();
		// Resume reverses each step of a pause: filters off, both flags cleared, then child 0 and
		// the panel hidden.
		SoundManager.GetInstance().DisableFrequencyFiltersOnPause();

		GameInfo.isPaused = false;
		GameInfo.restrictMovement = false;
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.transform.GetChild(0).gameObject.SetActive(false);
		Analytics.LogEventClick("Resume");
		gameObject.GetComponent<GameLogic>().pauseMenuPanel.SetActive(false);
	}

	public void OnMainMenuButtonPressed()
	{
		// While an interstitial is awaited, presses here are ignored rather than queued.
		if(!GameInfo.waitForInterstitial)
		{
			SoundManager.GetInstance().PlayButtonClick();
			SoundManager.GetInstance().DisableFrequencyFiltersOnPause();
			gameObject.GetComponent<GameLogic>().loadingPanel.SetActive(true);
			Analytics.LogEventClick("Back to main menu");
			Application.LoadLevel(0);
		}
	}
	
	public void OnRestartButtonPressed()
	{
		if(!GameInfo.waitForInterstitial)
		{
			SoundManager.GetInstance().PlayButtonClick();
			SoundManager.GetInstance().DisableFrequencyFiltersOnPause();
			gameObject.GetComponent<GameLogic>().loadingPanel.SetActive(true);
			Analytics.LogEventClick( "Restart " + Application.loadedLevelName);
			// Reloads the current scene by its build index, which restarts the level.
			Application.LoadLevel(Application.loadedLevel);
		}
	}

	public void OnNextLevelButtonPressed()
	{
		if(!GameInfo.waitForInterstitial)
		{
			SoundManager.GetInstance().PlayButtonClick();
			SoundManager.GetInstance().DisableFrequencyFiltersOnPause();
			gameObject.GetComponent<GameLogic>().loadingPanel.SetActive(true);
			gameObject.GetComponent<GameLogic>().LoadNextLevel();
		}
	}
	
	public void OnSoundOnButtonPressed()
	{
		// Both sound buttons toggle the same way: mode 0 becomes 2 with sound on, 2 becomes 0 with
		// sound off, and the visible button swaps to match.
		if(GameInfo.GetSoundMode() == 0)
		{
			GameInfo.SetSoundMode(2);
			SoundManager.GetInstance().OnEnableSound();
			soundOnButton.SetActive(true);
			soundOffButton.SetActive(false);
		}
		else if(GameInfo.GetSoundMode() == 2)
		{
			GameInfo.SetSoundMode(0);
			SoundManager.GetInstance().OnDisableSound();
			soundOnButton.SetActive(false);
			soundOffButton.SetActive(true);
		}
		
		Analytics.LogEventClick("SoundOn");
	}
	
	public void OnSoundOffButtonPressed()
	{
		SoundManager.GetInstance().PlayButtonClick();
		
		if(GameInfo.GetSoundMode() == 0)
		{
			GameInfo.SetSoundMode(2);
			SoundManager.GetInstance().OnEnableSound();
			soundOnButton.SetActive(true);
			soundOffButton.SetActive(false);
		}
		else if(GameInfo.GetSoundMode() == 2)
		{
			GameInfo.SetSoundMode(0);
			SoundManager.GetInstance().OnDisableSound();
			soundOnButton.SetActive(false);
			soundOffButton.SetActive(true);
		}
		
		Analytics.LogEventClick("SoundOff");
	}
	
	public void OnUpgradesDisableButtonPressed()
	{
		// Hides the upgrades menu except during the upgrade tutorial step, when this button does
		// nothing.
		if(GameInfo.tutorialInProgress != TutorialInProgress.upgrade || GameInfo.tutorialInProgress == TutorialInProgress.completed)
		{
			gameObject.GetComponent<GameLogic>().HideUpgradesMenu();
		}
	}
	
	void Update () 
	{
		
	}
}
