/*
 * Shows a level badge's saved result, but only for unlocked levels. A stored value of 1 to 3 hides
 * child 0, shows child 1, 2 or 3 to match, and lights the second child of that many of the last
 * four children. For example, 2 lights children count-4 and count-3.
 */
using UnityEngine;

public class LevelBadge : MonoBehaviour 
{
	public int levelIndex;
	
	void Start () 
	{
	}

	public void InitBadge()
	{
		if (levelIndex <= GameInfo.unlockedLevelCount) 
		{
			// A missing key reads as 0, so an unlocked level with no result keeps child 0 visible.
			int levelState = PlayerPrefs.GetInt (GameInfo.levelPrefix + this.levelIndex.ToString ());

			this.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().color = Color.white;
			if (levelState > 0) 
			{
				this.transform.GetChild (0).gameObject.SetActive (false);

				if (levelState == 1)
					this.transform.GetChild (1).gameObject.SetActive (true);
				else if (levelState == 2)
					this.transform.GetChild (2).gameObject.SetActive (true);
				else if (levelState == 3)
					this.transform.GetChild (3).gameObject.SetActive (true);
				
				for (int i = 1; i <= levelState; i++)
					this.transform.GetChild (this.transform.childCount - 5 + i).GetChild (1).gameObject.SetActive (true);
			}
		}
	}

	void Update () 
	{
	}
}
