/// <summary>
/// Upgrader subtype with no behaviour of its own; both constructors pass through to Upgrader.
/// </summary>
public class GoldSpeedUpgrader : Upgrader
{
	public GoldSpeedUpgrader(int startLvl, int maxLvl)
		:base(startLvl, maxLvl)
	{
	}

	public GoldSpeedUpgrader(int startLvl, int maxLvl, float startValue)
		:base(startLvl, maxLvl, startValue)
	{
	}
}
