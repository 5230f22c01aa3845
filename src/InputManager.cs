/*
 * Turns mouse drags and taps on "Chunk" colliders into game actions. A press on a chunk records
 * the start point and attacking land, and the first other chunk the cursor passes becomes the
 * defending land. On release from a player-owned land, a drag longer than 0.5 units goes to
 * GameLogic.CheckForAction while a shorter one may open the upgrades menu, and all drag state is
 * then cleared. Input is ignored while the game is over, paused or restricted, or while
 * upgradesDisablerButton is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour {
	
	private GameLogic gameLogic;
	
	public GameObject attackIndicator;

	private GameObject aLand;
	private LandObject aLandObject;
	private GameObject dLand;
	private LandObject dLandObject;

	private int soldierCount;

	private float buttonDownTime;

	private Vector3 indicatorUp;
	private float attackIndicatorScale;
	private float attackIndicatorOldScale;

	private Vector3 mouseStartPos = Vector3.zero;
	private Vector3 mouseEndPos = Vector3.zero;

	private Vector3 indicatorStartPos = Vector3.zero;
	private Vector3 indicatorEndPos = Vector3.zero;

	private bool mouseClicked;
	private bool mouseDragged;
	private bool mouseDraggedForAttack;

	private bool shouldCloseUpgradeMenu;

	private EventSystem currentEventSystem;
	
	void Start () 
	{
		gameLogic = Camera.main.GetComponent<GameLogic>();
		currentEventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameInfo.isGameOver || GameInfo.isPaused || GameInfo.restrictMovement)
		{
			return;
		}

		GameObject tutorialPanel = GameObject.Find("TutorialPanel");

		if(GameInfo.restrictMovement == false && gameLogic.upgradesDisablerButton.activeSelf == false)
		{
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
			if(hit.collider != null && hit.collider.tag == "Chunk")
			{
				// A zero start position means no drag is in progress, so only the first press of a
				// gesture sets the attacking land.
				if(Input.GetMouseButtonDown(0) && mouseStartPos == Vector3.zero) 
				{
					mouseStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					aLand = hit.collider.gameObject;
					aLandObject = aLand.GetComponent<LandObject>();
				}
				
				// The defending land is set once per drag, to the first chunk under the cursor
				// whose name differs from the attacking land's.
				if(mouseStartPos != mouseEndPos && dLand == null && dLandObject == null && hit.collider.gameObject != null && aLand != null && hit.collider.gameObject.name != aLand.name)
				{
					mouseEndPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					dLand = hit.collider.gameObject;
					dLandObject = dLand.GetComponent<LandObject>();
				}
				
				mouseEndPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		
		if(Input.GetMouseButtonUp(0) && GameInfo.restrictMovement == false && gameLogic.upgradesDisablerButton.activeSelf == false)
		{

			if(aLandObject && aLandObject.landState == LandState.player)
			{
				// Length is measured in world units from the start point to the last point seen
				// over a chunk, e.g. 0.3 counts as a tap and 0.8 as an attack.
				if(Vector3.Magnitude(mouseStartPos - mouseEndPos) > 0.5f)
				{
					buttonDownTime = 0.0f;
					
					gameLogic.marchingSoldiersAccumulator = 0;
					
					// During the tap and upgrade tutorial steps a drag performs no action.
					if(GameInfo.tutorialInProgress != TutorialInProgress.tap && GameInfo.tutorialInProgress != TutorialInProgress.upgrade)
					{
						gameLogic.CheckForAction(aLand, aLandObject, dLand, dLandObject, false, 0);
					}

					if(tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive && GameInfo.tutorialInProgress == TutorialInProgress.completed)
					{
						tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
					}

				}
				else
				{
					buttonDownTime = 0.0f;

					if(aLandObject.landState == LandState.player)
					{
						// Outside the tap tutorial step, scenes 1 to 3 do not open the upgrades
						// menu on a tap.
						if(GameInfo.tutorialInProgress == TutorialInProgress.tap || (Application.loadedLevel != 1 && Application.loadedLevel != 2 && Application.loadedLevel != 3))
						{
							if(GameInfo.tutorialInProgress != TutorialInProgress.upgrade)
							{
								gameLogic.ShowUpgradesMenu(aLand.name);
							}
						}
					}

					if(tutorialPanel && tutorialPanel.GetComponent<TutorialPanelController>().hintIsActive && GameInfo.tutorialInProgress == TutorialInProgress.completed)
					{
						tutorialPanel.GetComponent<TutorialPanelController>().DismissCurrnetHint();
					}
				}
			}
			
			aLand = null;
			aLandObject = null;
			dLand = null;
			dLandObject = null;
			mouseStartPos = Vector3.zero;
			mouseEndPos = Vector3.zero;
			
			indicatorStartPos = Vector3.zero;
			indicatorEndPos = Vector3.zero;
		}
	}
}
