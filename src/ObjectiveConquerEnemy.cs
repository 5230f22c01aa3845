/*
 * The goal is met when no chunk is held by anyone other than the player or neutral, so neutral
 * land may remain. It fails when the player holds no chunk or the timer check fails.
 */
using UnityEngine;

public class ObjectiveConquerEnemy : GameObjective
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
		base.CheckForObjective ();
		GameObject[] chunks = GameObject.FindGameObjectsWithTag("Chunk");
		for(int i = 0; i < chunks.Length; i++){
			LandObject land = chunks[i].GetComponent<LandObject>();
			if(land.landState == LandState.player){
				myLandCount++;
			}
		}

		if(myLandCount <= 0){
			failed = true;
			return;
		}

		int enemyLandCount = 0;
		for(int i = 0; i < chunks.Length; i++){
			LandObject land = chunks[i].GetComponent<LandObject>();
			// Example: chunks held by player, neutral and neutral count zero enemies, so the goal
			// is met.
			if(land.landState != LandState.player && land.landState != LandState.neutral){
				enemyLandCount++;
			}
		}
		if(enemyLandCount == 0){
			isFullfilled = true;
		}
	}
}
