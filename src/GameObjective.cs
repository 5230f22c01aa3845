/*
 * Base for level goals. Each frame it re-checks the goal until isFullfilled or failed is set. It
 * marks failure once the conquest timer has started and is then no longer enabled.
 */
using UnityEngine;

public abstract class GameObjective : MonoBehaviour
{
	[HideInInspector]
	public bool isFullfilled = false;
	[HideInInspector]
	public bool failed = false;

	protected virtual void Start(){

	}

	protected virtual void Update(){
		if (!isFullfilled && !failed)
			CheckForObjective ();
	}

	protected virtual void CheckForObjective(){
		if(Camera.main.GetComponent<GameLogic>().conquestTimer.GetComponent<ConquestTimer>().timerStarted && !Camera.main.GetComponent<GameLogic>().conquestTimer.GetComponent<ConquestTimer>().timerEnabled){
			failed = true;
			return;
		}
	}
}
