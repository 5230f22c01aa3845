/// <summary>
/// Upgrader subtype with no behaviour of its own; both constructors pass through to Upgrader.
/// </summary>
public class SoldierSpeedUpgrader : Upgrader
{
	public SoldierSpeedUpgrader(int startLvl, int maxLvl)
		:base(startLvl, maxLvl)
	{
	}

	public SoldierSpeedUpgrader(int startLvl, int maxLvl, float startValue)
		:base(startLvl, maxLvl, startValue)
	{
	}
}
