/*
 * Runs the main menu scene. Start clears game-state flags left in GameInfo, seeds or loads the
 * unlocked-level count, syncs the sound buttons and fills each level badge. On first launch it may
 * jump to scene 1 when a remotely defined variable is true. The selection menu is paged:
 * currentSelectionPage tracks the visible page and changes through the next and previous buttons
 * or a horizontal swipe read in Update. Badge presses load the scene whose build index equals the
 * level number, if that level is unlocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LeanplumSDK;

public class MainMenuController : MonoBehaviour 
{
	public GameObject mainMenu;
	public GameObject selectionMenu;

	public GameObject quitDialogPanel;

	public GameObject loadingPanel;
	
	/// <summary>
	/// Swipe start and end in world space; Vector3.zero means no point has been recorded.
	/// </summary>
	Vector3 mouseStartPos = Vector3.zero;
	Vector3 mouseEndPos = Vector3.zero;

	GameObject soundButtonsPanel;

	/// <summary>
	/// 1-based index of the visible selection page; it also equals that page's child index under
	/// selectionMenu.
	/// </summary>
	private int currentSelectionPage;
	private bool selectionMenuIsActive;

	/// <summary>
	/// A Leanplum variable with default false; it converts implicitly to bool in the first-launch
	/// check.
	/// </summary>
	private Var<bool> shouldLoadVariant;
	
	void Start() 
	{
		Analytics.LogEventLaunch ();
		Analytics.LogScene (Application.loadedLevelName);

		// These static flags may still be set when returning from a level.
		if(GameInfo.isPaused)
			GameInfo.isPaused = false;
		if(GameInfo.restrictMovement)
			GameInfo.restrictMovement = false;
		if(GameInfo.isGameOver)
			GameInfo.isGameOver = false;
		if (GameInfo.hasUpgraded)
			GameInfo.hasUpgraded = false;

		// Gives level 1 a stored state of 0, meaning no result yet.
		if (!PlayerPrefs.HasKey (GameInfo.levelPrefix+"1")) 
		{
			PlayerPrefs.SetInt (GameInfo.levelPrefix+"1", 0);
		}

		// The first run stores the default count. Later runs load the saved count before the
		// badges are built, because InitBadge compares against it.
		if (!PlayerPrefs.HasKey (GameInfo.unlockedLevelCountKey)) 
		{
			PlayerPrefs.SetInt(GameInfo.unlockedLevelCountKey, GameInfo.unlockedLevelCount);
		} else 
		{
			GameInfo.unlockedLevelCount = PlayerPrefs.GetInt(GameInfo.unlockedLevelCountKey);
		}

		// Setup Sound
		soundButtonsPanel = mainMenu.transform.FindChild ("SoundButtonPanel").gameObject;
		// Sound mode 0 is off and 2 is on. Panel child 0 shows when sound is on, child 1 when it
		// is off, and other values leave the buttons as they are.
		if(GameInfo.GetSoundMode() == 0)
		{
			SoundManager.GetInstance().OnDisableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (false);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (true);
		}
		else if(GameInfo.GetSoundMode() == 2)
		{
			SoundManager.GetInstance().OnEnableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (true);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (false);
		}

		// Setup Quit text
		quitDialogPanel.transform.GetChild (0).GetChild (0).GetComponent<UnityEngine.UI.Text> ().text = GameInfo.Strings.Labels ["Quit"];

		// Init Android Share system
		NativePlugin.InitAndroid ();

		// Must run after unlockedLevelCount is loaded above.
		SetupSelectionMenu ();

		shouldLoadVariant = Var.Define ("shouldLoadVariant", false);
		// On the very first launch only: if the variable is true, scene 1 is loaded and the
		// loading panel stays up; otherwise the panel is hidden. FirstLaunch is written in both
		// cases, so this branch runs once.
		if (!PlayerPrefs.HasKey ("FirstLaunch"))
		{
			if(shouldLoadVariant)
				Application.LoadLevel(1);
			else
				loadingPanel.SetActive (false);
			PlayerPrefs.SetInt("FirstLaunch", 1);
		} 
		else
		{
			loadingPanel.SetActive (false);
		}

	}

	/* 
	 * Manage the difference of the different page
	 * Setup the level badge
	 */
	private void SetupSelectionMenu()
	{
		Transform currentPage;
		Transform currentBadge;
		Transform button;

		// Pages are children 1 to maxPageCount of selectionMenu, and each badge's first child
		// holds the LevelBadge component.
		for (int i = 1; i <= GameInfo.maxPageCount; i++) 
		{
			currentPage = selectionMenu.transform.GetChild (i);

			for(int j = 0; j < currentPage.childCount; j++)
			{
				currentBadge = currentPage.GetChild(j);
				button = currentBadge.GetChild (0);
				button.GetComponent<LevelBadge> ().InitBadge ();
			}
		}
	}
	
	void Update () 
	{
		// Swipes are read only while the selection menu is shown and no UI element is selected, so
		// button taps are not taken as swipes.
		if (selectionMenuIsActive && !EventSystem.current.currentSelectedGameObject) 
		{
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);

			// A swipe must begin on an object tagged GestureCollider, and its start is recorded
			// once per swipe.
			if(hit.collider != null && hit.collider.tag == "GestureCollider")
			{
				if (Input.GetMouseButtonDown (0) && mouseStartPos == Vector3.zero) 
				{
					mouseStartPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				}
			}
			
			if (Input.GetMouseButtonUp (0)) 
			{
				mouseEndPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				
				// A release with no recorded start is ignored.
				if(mouseStartPos == Vector3.zero || mouseEndPos == Vector3.zero) 
					return;
				
				// A leftward drag of more than 1.1 world units moves to the next page unless
				// already on the last one. For example, start x 3 and end x 1.5 gives 1.5 > 1.1,
				// so it goes next. A rightward drag goes back, and from page 1 back to the main
				// menu.
				if((mouseStartPos.x - mouseEndPos.x > 1.1f) && (currentSelectionPage < GameInfo.maxPageCount)) 
				{
					OnNextButtonPressed ();
					
					mouseStartPos = Vector3.zero;
					mouseEndPos = Vector3.zero;
				}
				else if((mouseStartPos.x - mouseEndPos.x < -1.1f) && (currentSelectionPage >= 1)) 
				{
					OnPreviousButtonPressed ();
					
					mouseStartPos = Vector3.zero;
					mouseEndPos = Vector3.zero;
				}

				// Reset after every release, whether or not the page changed.
				mouseStartPos = Vector3.zero;
				mouseEndPos = Vector3.zero;
			}
		}
		
		// Escape only opens the quit dialog; closing it goes through the cancel button.
		if(Input.GetKeyDown(KeyCode.Escape) && !quitDialogPanel.activeSelf)
		{
			ManageQuitDialog();
		}
	}
	
	public void OnPlayButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		mainMenu.GetComponent<Animator> ().Play ("MenuSlideOutAnim");
		selectionMenu.GetComponent<Animator> ().Play ("MenuSlideInAnim");
		// Play always opens on page 1.
		currentSelectionPage = 1;
		selectionMenuIsActive = true;
		Analytics.LogEventClick ("Show selection page " + currentSelectionPage.ToString ());
	}

	public void OnPreviousButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		// From page 1 this returns to the main menu and stops swipe handling. Otherwise the
		// current page animates out and the previous one animates in.
		if (currentSelectionPage == 1) 
		{
			mainMenu.GetComponent<Animator> ().Play ("MainMenuReturn");
			selectionMenu.GetComponent<Animator> ().Play ("SelectionMenuReturn");
			selectionMenuIsActive = false;
		} 
		else 
		{
			selectionMenu.transform.GetChild(currentSelectionPage).GetComponent<Animator> ().Play ("SelectionMenuReturn");
			selectionMenu.transform.GetChild(currentSelectionPage-1).GetComponent<Animator> ().Play ("MainMenuReturn");
			currentSelectionPage--;
		}
		
		// Shows the selection menu's last child again once the current page is before the last
		// page.
		if ((GameInfo.maxPageCount - currentSelectionPage >= 1) && !selectionMenu.transform.GetChild (selectionMenu.transform.childCount-1).gameObject.activeSelf) 
		{
			selectionMenu.transform.GetChild (selectionMenu.transform.childCount-1).gameObject.SetActive (true);
		}
		Analytics.LogEventClick ("Show selection page " + currentSelectionPage.ToString ());
	}

	public void OnNextButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		selectionMenuIsActive = true;
		selectionMenu.transform.GetChild(currentSelectionPage).GetComponent<Animator> ().Play ("MenuSlideOutAnim");
		// Does not check bounds itself; the swipe path checks currentSelectionPage < maxPageCount
		// before calling.
		selectionMenu.transform.GetChild (currentSelectionPage + 1).GetComponent<Animator> ().Play ("MenuSlideInAnim");
		currentSelectionPage++;

		// Hides the selection menu's last child on reaching page maxPageCount.
		if ((GameInfo.maxPageCount - currentSelectionPage < 1) && selectionMenu.transform.GetChild(selectionMenu.transform.childCount - 1).gameObject.activeSelf) 
		{
			selectionMenu.transform.GetChild (selectionMenu.transform.childCount - 1).gameObject.SetActive (false);
		}
		Analytics.LogEventClick ("Show selection page " + currentSelectionPage.ToString ());
	}

	public void OnLevelBadgeButtonPressed(int levelIndex)
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		// The level index doubles as the scene build index; a locked badge only logs the click.
		if (levelIndex <= GameInfo.unlockedLevelCount) 
		{
			loadingPanel.SetActive(true);
			Analytics.LogEventClick ("Level " + levelIndex.ToString () + " badge clicked");
			Application.LoadLevel (levelIndex);
		} 
		else 
		{
			Analytics.LogEventClick ("Level " + levelIndex.ToString () + " locked badge clicked");
		}
	}
	
	/// <summary>
	/// Both sound handlers toggle between modes 0 and 2 the same way. They differ in the click
	/// sound, played only by the off handler, and in the logged event name.
	/// </summary>
	public void OnSoundOnButtonPressed()
	{
		if (GameInfo.GetSoundMode() == 0) 
		{
			GameInfo.SetSoundMode (2);
			SoundManager.GetInstance ().OnEnableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (true);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (false);
		} 
		else if (GameInfo.GetSoundMode() == 2) 
		{
			GameInfo.SetSoundMode (0);
			SoundManager.GetInstance ().OnDisableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (false);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (true);
		}
		Analytics.LogEventClick("SoundOn");
	}

	public void OnSoundOffButtonPressed()
	{
		SoundManager.GetInstance().PlayButtonClick ();
		if (GameInfo.GetSoundMode() == 0) 
		{
			GameInfo.SetSoundMode(2);
			SoundManager.GetInstance ().OnEnableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (true);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (false);
		} 
		else if (GameInfo.GetSoundMode() == 2) 
		{
			GameInfo.SetSoundMode(0);
			SoundManager.GetInstance ().OnDisableSound ();
			soundButtonsPanel.transform.GetChild (0).gameObject.SetActive (false);
			soundButtonsPanel.transform.GetChild (1).gameObject.SetActive (true);
		}
		Analytics.LogEventClick("SoundOff");
	}

	public void OnRateUSButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		Analytics.LogEventClick ("RateUS");
		Application.OpenURL (GameInfo.ANDROID_RATE_LINK);
	}

	public void OnMoreButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		Analytics.LogEventClick ("MoreApps");
		Application.OpenURL (GameInfo.ANDROID_STORE_LINK);
	}

	public void OnShareButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		NativePlugin.OpenShare ("Check out this new awesone game from Allemex", GameInfo.ANDROID_RATE_LINK, "Share via");
	}

	/// <summary>
	/// Toggles the dialog's visibility; both Escape and the cancel button call it.
	/// </summary>
	public void ManageQuitDialog()
	{
		if(quitDialogPanel.activeSelf)
		{
			quitDialogPanel.SetActive(false);
		}
		else
		{
			quitDialogPanel.SetActive(true);
		}
	}
	
	public void OnQuitDialogOKButtonPressed()
	{
		Application.Quit();
	}

	public void OnQuitDialogCancelButtonPressed()
	{
		ManageQuitDialog ();
	}

	/// <summary>
	/// Tracks a Leanplum event when the app goes to the background; resuming is not tracked.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			Leanplum.Track("InBackground");
		}
	}

	void OnApplicationQuit () {
		Leanplum.Track("Quit");
	}
}
