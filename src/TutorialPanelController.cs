/*
 * Steps the in-level tutorial. Start chooses the first hint by scene index: scenes 1 and 2 begin
 * with the drag hint and scene 4 with the tap-to-upgrade hint. Every other scene marks the
 * tutorial completed and shows the level objective after one second. Each hint sets
 * GameInfo.tutorialInProgress, plays a finger animation on child 0 and slides in a text panel.
 * DismissCurrnetHint closes the panel and, based on the current stage, moves on: scene 2 goes from
 * drag to objective, the tap stage leads to the upgrade stage, and the rest end the tutorial.
 */
using UnityEngine;

public class TutorialPanelController : MonoBehaviour 
{
	[HideInInspector]
	public bool soldierTransferFinished;
	[HideInInspector]
	public bool landUpgradeFinished;
	[HideInInspector]
	public bool timerShowcaseFinished;
	[HideInInspector]
	public bool objectiveShowcaseFinished;
	[HideInInspector]
	public bool hintIsActive;
	[HideInInspector]
	public bool hasUpgradedGold;
	[HideInInspector]
	public bool hasUpgradedSoldier;

	/// <summary>
	/// Child index of the shown hint panel, so OnCloseHint plays the matching HintOut animation.
	/// </summary>
	private int activeHintIndex;
	
	void Start() 
	{
		if (Application.loadedLevel == 1) 
		{
			ShowSoldierTransferHint ();
		}
		else if (Application.loadedLevel == 2) 
		{
			ShowSoldierTransferHint ();
		}
		else if (Application.loadedLevel == 3) 
		{
			GameInfo.tutorialInProgress = TutorialInProgress.completed;
			Invoke("ShowObjective", 1.0f);
		}
		else if (Application.loadedLevel == 4) 
		{
			ShowLandUpgradeHint ();
		}
		else
		{
			GameInfo.tutorialInProgress = TutorialInProgress.completed;
			Invoke("ShowObjective", 1.0f);
		}
	}
	
	void Update () 
	{
	}
	

	public void ShowSoldierTransferHint()
	{
		GameInfo.tutorialInProgress = TutorialInProgress.drag;
		transform.GetChild (0).GetComponent<Animator> ().Play ("TapAndDragSoldiers");
		ShowHint (GameInfo.Strings.Labels["SoldierTransferHint"], 1);
	}

	public void ShowLandUpgradeHint()
	{
		GameInfo.tutorialInProgress = TutorialInProgress.tap;
		transform.GetChild (0).GetComponent<Animator> ().Play ("TapToUpgrade");
		ShowHint (GameInfo.Strings.Labels["UpgradeMenuHint"], 1);
	}

	public void ShowItemUpgradeHint()
	{
		GameInfo.tutorialInProgress = TutorialInProgress.upgrade;
		transform.GetChild (0).GetComponent<Animator> ().Play ("TapToUpgradeGoldRate");
		ShowHint (GameInfo.Strings.Labels["UpgradeItemsHint"], 1);
	}

	public void ShowTimerHint()
	{
		GameInfo.tutorialInProgress = TutorialInProgress.timer;
		transform.GetChild (0).GetComponent<Animator> ().Play ("FingerIdle");
		ShowHint (GameInfo.Strings.Labels["TimerHint"], 2);
		// The timer hint closes itself after four seconds.
		Invoke ("DismissCurrnetHint", 4.0f);
	}

	public void ShowObjectiveHint()
	{
		GameInfo.tutorialInProgress = TutorialInProgress.completed;
		transform.GetChild (0).GetComponent<Animator> ().Play ("FingerIdle");
		ShowHint (GameInfo.Strings.Labels["GameObjectiveHint"], 1);
	}

	public void ShowObjective()
	{
		// Looks up the label keyed by the runtime type name of the GameObjective component on the
		// main camera.
		ShowHint (GameInfo.Strings.Labels[ Camera.main.GetComponent<GameObjective>().GetType().ToString()], 1);
	}
	
	public void ShowHint(string hint, int index)
	{
		// The panel's child 0 shows only once the tutorial is completed, as for objective hints.
		if (GameInfo.tutorialInProgress != TutorialInProgress.completed) 
			transform.GetChild (index).GetChild (0).gameObject.SetActive (false);
		else 
			transform.GetChild (index).GetChild (0).gameObject.SetActive (true);
		
		transform.GetChild (index).GetChild (1).GetComponent<UnityEngine.UI.Text>().text = hint;
		// Animation names are built from the index; for example, index 2 plays HintIn2.
		transform.GetChild (index).GetComponent<Animator> ().Play ("HintIn"+index.ToString());
		activeHintIndex = index;
		hintIsActive = true;
	}
	
	public void DismissCurrnetHint()
	{
		// In the upgrade stage the hint stays until both upgrade flags are true; otherwise the
		// call returns without changing anything.
		if (GameInfo.tutorialInProgress == TutorialInProgress.upgrade) 
		{
			if(hasUpgradedGold && hasUpgradedSoldier)
			{
				OnCloseHint();
				transform.GetChild(0).GetComponent<Animator>().Play("FingerIdle");
			}
			
			else
				return;
		} 
		else
		{
			OnCloseHint();
			transform.GetChild(0).GetComponent<Animator>().Play("FingerIdle");
		}
		
		switch (GameInfo.tutorialInProgress) 
		{
			case TutorialInProgress.drag:
				// After the drag hint, scene 1 ends the tutorial, scene 2 shows the objective hint
				// two seconds later, and scene 4 shows the land-upgrade hint two seconds later.
				if (Application.loadedLevel == 1) 
				{
					GameInfo.tutorialInProgress = TutorialInProgress.completed;
				}
				else if(Application.loadedLevel == 2)
				{
					Invoke("ShowObjectiveHint", 2);
				}
				else if(Application.loadedLevel == 4)
				{
					Invoke("ShowLandUpgradeHint", 2);
				}
				break;
			case TutorialInProgress.tap:
				// The tap stage leads straight into the item-upgrade hint.
				ShowItemUpgradeHint();
				break;
			case TutorialInProgress.timer:
				GameInfo.tutorialInProgress = TutorialInProgress.completed;
				break;
			case TutorialInProgress.objective:
				break;
			case TutorialInProgress.upgrade:
				GameInfo.tutorialInProgress = TutorialInProgress.completed;
				break;
			
			default:
				break;
		}
	}
	
	public void OnCloseHint()
	{
		transform.GetChild (activeHintIndex).GetComponent<Animator> ().Play ("HintOut"+activeHintIndex.ToString());
		hintIsActive = false;
	}
}
