/*
 * The goal is met once the single land in targetToConquer becomes player-owned. It fails when the
 * player holds no chunk or the timer check fails.
 */
using UnityEngine;

public class ObjectiveConquerOne : GameObjective
{
	public GameObject targetToConquer;

	/// <summary>
	/// Marks the target land and starts the animation on its first child. targetToConquer must be
	/// assigned, with a LandObject and a first child that has an Animator, or Start throws.
	/// </summary>
	protected override void Start ()
	{
		targetToConquer.GetComponent<LandObject>().isTargetLand = true;
		targetToConquer.transform.GetChild(0).GetComponent<Animator>().enabled = true;
		targetToConquer.transform.GetChild(0).GetComponent<Animator>().Play("TargetAnim");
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

		// Only the target matters here; other lands may stay enemy or neutral.
		if(targetToConquer.GetComponent<LandObject>().landState == LandState.player){
			isFullfilled = true;
		}
	}
}
