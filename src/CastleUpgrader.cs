/*
 * Upgrader whose level rises with the count of other upgrades rather than by a direct call.
 */
using UnityEngine;

public class CastleUpgrader : Upgrader
{
	public CastleUpgrader(int startLvl, int maxLvl)
		:base(startLvl, maxLvl)
	{
	}

	public CastleUpgrader(int startLvl, int maxLvl, float startValue)
		:base(startLvl, maxLvl, startValue)
	{
	}

	public void upgrade(int otherUpgradesCount){
		// Integer division, so maxLvl must be nonzero. Example: 12 / 5 = 2, and with lvl 3 that is
		// compared to 1.5, so lvl becomes 4.
		if (otherUpgradesCount / maxLvl > lvl * 0.5f) {
			lvl++;
		}
	}
}
