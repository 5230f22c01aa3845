/*
 * Drives the language picker. Start applies the device language and highlights the current flag.
 * Picking a flag stores the new index, then a coroutine shows a loading overlay, reloads the
 * strings, refreshes the highlight and folds the menu back in. Child i of this transform is taken
 * to be the button for flags[i].
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LanguageMenuController : MonoBehaviour 
{
	public GameObject loading;

	public GameObject languageButton;

	public Sprite[] flags;

	void Start () 
	{
		GameInfo.SetupLocalLanguage ();
		SetupLanguageMenu ();
	}

	/// <summary>
	/// Puts the selected flag on the collapsed button and scales that child to full size, shrinking
	/// every other child to 0.8. For example, with index 2 of 4 flags, children 0, 1 and 3 get 0.8.
	/// </summary>
	private void SetupLanguageMenu()
	{
		for(int i = 0; i < flags.Length; i++)
		{
			if(i == GameInfo.GetLanguageIndex())
			{
				languageButton.GetComponent<Image> ().sprite = flags [i];
				this.transform.GetChild (i).localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			}
			else
				this.transform.GetChild (i).localScale = new Vector3 (0.8f, 0.8f, 0.8f);
		}
	}

	public void OnLanguageButtonPressed()
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		ShowLanguageMenu ();
		Debug.Log ("Language");
	}

	public void OnSetLanguageButtonPressed(int index)
	{
		SoundManager.GetInstance ().PlayButtonClick ();
		GameInfo.ChangeLanguage (index);
		StartCoroutine (UpdateLanguage ());
		Debug.Log ("Language");
	}

	/// <summary>
	/// Yielding null between steps spreads the work over frames, so the loading overlay is drawn
	/// before the reload runs.
	/// </summary>
	IEnumerator UpdateLanguage()
	{
		loading.SetActive (true);
		yield return null;
		GameInfo.ReloadLanguage ();
		yield return null;
		SetupLanguageMenu ();
		yield return null;
		FoldInLanguageMenu ();
		yield return null;
		loading.SetActive (false);
	}

	private void ShowLanguageMenu()
	{
		this.gameObject.GetComponent <Animator> ().Play ("LanguageMenuFoldOut");
		languageButton.SetActive (false);
	}

	private void FoldInLanguageMenu()
	{
		this.gameObject.GetComponent <Animator> ().Play ("LanguageMenuFoldIn");
	}

	public void HideLanguageMenu()
	{
		languageButton.SetActive (true);
	}

	void Update () 
	{
	}
}
