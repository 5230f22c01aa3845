/*
 * Keeps one sound player alive across scene loads and plays the game's clips on AudioSources that
 * callers pass in, gated by GameInfo's sound mode. Mode 0 silences everything, mode 1 allows
 * effects but not the main theme, and mode 2 allows both. GetInstance creates the object from a
 * Resources prefab when none exists yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys itself.
    /// </summary>
    public static SoundManager smInstance;

    public AudioClip marchStartSound;
    public AudioClip landFightSound;
    public AudioClip conquerPlayerLandSound;
    public AudioClip conquerEnemyLandSound;
    public AudioClip upgradePlayerLandSound;
    public AudioClip victorySound;
    public AudioClip defeatSound;

    AudioSource mainThemeSource;

    void Awake()
    {
        if (smInstance == null)
        {
            smInstance = this;
            DontDestroyOnLoad(gameObject);

            // The main theme plays from the AudioSource on the first child.
            mainThemeSource = transform.GetChild(0).GetComponent<AudioSource>();
            PlayMainTheme();
        }
        else
        {
            // Any later copy is destroyed at once, leaving the first as the only instance.
            DestroyImmediate(gameObject);
        }
    }

    public static SoundManager GetInstance()
    {
        if (smInstance)
        {
            return smInstance;
        }
        else
        {
            // If the prefab is active, its Awake has already registered it during Instantiate; the
            // assignment here yields the same component.
            GameObject sm = Instantiate(Resources.Load("SoundManager") as GameObject);
            smInstance = sm.GetComponent<SoundManager>();
            return smInstance;
        }
    }

    public void PlayMarchStartSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        // Stopping first cuts off whatever that source was playing, so the new clip starts from
        // its beginning.
        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = marchStartSound;
        sourceToPlay.Play();
    }

    public void PlayFightSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = landFightSound;
        sourceToPlay.Play();
    }

    public void PlayConquerPlayerLandSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = conquerPlayerLandSound;
        sourceToPlay.Play();
    }

    public void PlayConquerEnemyLandSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = conquerEnemyLandSound;
        sourceToPlay.Play();
    }

    public void PlayPlayerUpgradeSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = upgradePlayerLandSound;
        sourceToPlay.Play();
    }

    public void PlayVictorySound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = victorySound;
        sourceToPlay.Play();
    }

    public void PlayDefeatSound(AudioSource sourceToPlay)
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        if (sourceToPlay.isPlaying)
        {
            sourceToPlay.Stop();
        }
        sourceToPlay.clip = defeatSound;
        sourceToPlay.Play();
    }

    /// <summary>
    /// Uses this object's own AudioSource rather than one passed in.
    /// </summary>
    public void PlayButtonClick()
    {
        if (GameInfo.GetSoundMode() == 0)
        {
            return;
        }

        GetComponent<AudioSource>().Play();
    }

    public void PlayMainTheme()
    {
        // Needs mode 2; mode 1 allows effects but not the theme.
        if (GameInfo.GetSoundMode() < 2)
        {
            return;
        }

        // Calling Play again would restart a track that is already playing.
        if (mainThemeSource.isPlaying)
        {
            return;
        }

        mainThemeSource.Play();
    }

    /// <summary>
    /// Sets full sound mode and restores the theme volume; it does not call PlayMainTheme.
    /// </summary>
    public void OnEnableSound()
    {
        GameInfo.SetSoundMode(2);
        mainThemeSource.volume = 0.3f;
    }

    /// <summary>
    /// The theme is muted by volume rather than stopped, so OnEnableSound can bring it back where
    /// it is.
    /// </summary>
    public void OnDisableSound()
    {
        GameInfo.SetSoundMode(0);
        mainThemeSource.volume = 0;
    }

    /// <summary>
    /// Turns on the low-pass and high-pass filters on the theme's object, muffling the music.
    /// </summary>
    public void EnableFrequencyFiltersOnPause()
    {
        mainThemeSource.gameObject.GetComponent<AudioLowPassFilter>().enabled = true;
        mainThemeSource.gameObject.GetComponent<AudioHighPassFilter>().enabled = true;
    }

    public void DisableFrequencyFiltersOnPause()
    {
        mainThemeSource.gameObject.GetComponent<AudioLowPassFilter>().enabled = false;
        mainThemeSource.gameObject.GetComponent<AudioHighPassFilter>().enabled = false;
    }

    void Update()
    {

    }
}
