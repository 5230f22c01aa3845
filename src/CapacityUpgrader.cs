/*
 * Upgrader subtype with no behaviour of its own; both constructors pass straight to Upgrader.
 */
using UnityEngine;

public class CapacityUpgrader : Upgrader {
	public CapacityUpgrader(int startLvl, int maxLvl)
		:base(startLvl, maxLvl){
	}

	public CapacityUpgrader(int startLvl, int maxLvl, float startValue)
		:base(startLvl, maxLvl, startValue){
	}
}
