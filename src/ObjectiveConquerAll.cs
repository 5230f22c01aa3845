/*
 * The goal is met when the player owns every object tagged Chunk. It fails when the player owns
 * none of them or the base timer check fails.
 */
using UnityEngine;

public class ObjectiveConquerAll : GameObjective
{
	protected override void Start (){

	}

	protected override void Update ()
	{
		base.Update ();
	}

	protected override void CheckForObjective ()
	{
		int myLandCount = 0;
		// The base timer check may set failed, but the land counts below still run in this frame.
		base.CheckForObjective ();
		GameObject[] chunks = GameObject.FindGameObjectsWithTag("Chunk");
		for(int i = 0; i < chunks.Length; i++){
			// Each Chunk must carry a LandObject, or this access throws.
			LandObject land = chunks[i].GetComponent<LandObject>();
			if(land.landState == LandState.player){
				myLandCount++;
			}
		}
		if (myLandCount <= 0){
			failed = true;
			return;
		}

		int otherLandCount = 0;
		for(int i = 0; i < chunks.Length; i++){
			LandObject land = chunks[i].GetComponent<LandObject>();
			if(land.landState != LandState.player){
				otherLandCount++;
			}
		}
		if(otherLandCount == 0){
			isFullfilled = true;
		}
	}
}
