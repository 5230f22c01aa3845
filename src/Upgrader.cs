/// <summary>
/// Tracks an upgrade's level, its cap and an accumulated value, which stays 0 with the two-argument
/// constructor. Each upgrade call adds one level and optionally a gain, without checking the cap.
/// Callers test isUpgradable first, which is true while lvl is below maxLvl.
/// </summary>
public class Upgrader
{
	protected int	lvl;
	protected int maxLvl;
	protected float	currentValue;

	public Upgrader(int startLvl, int maxLvl){
		lvl = startLvl;
		this.maxLvl = maxLvl;
	}

	public Upgrader(int startLvl, int maxLvl, float startValue){
		lvl = startLvl;
		this.maxLvl = maxLvl;
		currentValue = startValue;
	}

	public int getLvl(){ 
		return lvl; 
	}
	public float getCurrentValue(){ 
		return currentValue; 
	}
	public void upgrade(float upgradedValue){
		lvl ++;
		currentValue += upgradedValue;
	}
	public void upgrade(){
		lvl ++;
	}

	public bool isUpgradable(){
		if (lvl < maxLvl)
			return true;
		return false;
	}
}
