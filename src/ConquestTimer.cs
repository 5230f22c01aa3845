using UnityEngine;
using UnityEngine.UI;

public class ConquestTimer : MonoBehaviour
{
    private int lastSecond = 1;             // Second at last frame
    private static int conquestMinute = 60; // NO need to verbose

    public int customBronzeTime;            // =0 use default time, if != 0 use it
    public int customSilverTime;            // =0 use default time, if != 0 use it
    public int customtGoldTime;             // =0 use default time, if != 0 use it

    public int deltaBeforeAIGoesBerserk;

    public GameObject timerPanel;
    public GameObject timerTextShadow;
    public GameObject timerText;            // Timer HUD
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    private int bronzeTime;                 // Total bronze time in seconds
    private int silverTime;                 // Total silver time in seconds
    private int goldTime;                   // Total gold   time in seconds
    private float startTime;                // Start    time
    public bool timerStarted;               // checks whether the timer has started - because in update there is SetTime
    public bool timerEnabled;               // in some cases like someonw is selected we need to stop timer

    private int conquestDeadline;           // Totat time to get three stars - deadline that bots go berserk
    private int timeLeft;                   // Time remains to get three stars

    void Start ()
    {
    }

    public void InitTimer()
    {
        if (customBronzeTime <= 0)
            bronzeTime = GameInfo.defaultBronzeTime;
        else
            bronzeTime = customBronzeTime;
        if (customSilverTime <= 0)
            silverTime = GameInfo.defaultSilverTime;
        else
            silverTime = customSilverTime;
        if (customtGoldTime <= 0)
            goldTime = GameInfo.defaultGoldTime;
        else
            goldTime = customtGoldTime;
        // The deadline adds the berserk margin to the bronze time; with bronze 120 and delta 30
        // the clock starts at 150 seconds.
        conquestDeadline = bronzeTime + deltaBeforeAIGoesBerserk;
        timeLeft = conquestDeadline;
        StartTimer();
    }

    // This method starts core coroutine of counting for this widget
    public void StartTimer()
    {
        startTime = Time.time;
        timerPanel.GetComponent<Animator>().Play("Idle"); // Explicitly set timerPanel to Idle state
        timerStarted = true ;
        timerEnabled = true;
    }

    void Update ()
    {
        if (GameInfo.isGameOver || GameInfo.isPaused)
        {
            return; // Do not count down when IsGameOver is true
        }

        // The elapsed time keeps growing during pauses, since startTime is not shifted when play
        // resumes.
        float t = Time.time - startTime;

        int m = Mathf.FloorToInt(t / conquestMinute);    // Let us calculate minute value of it
        int s = Mathf.FloorToInt(t % conquestMinute);    // Let us calculate second value of it
        if (timerEnabled) // it blocks the timer - for example when some country is selected it stops
        {
            // m and s rebuild the elapsed whole seconds; 2 minutes 5 seconds is 125.
            if (m * conquestMinute + s < conquestDeadline)
            { // It is smaller than deadline to eventually fireup bots
                SetTime(m, s);
            }
            else
            { // It has reached deadline - we neglect gold threshold for its display
                StopTimer();
            }
        }
    }


    // Here is core method of this class it raise core event of class
    void SetTime(int minutes, int seconds)
    {
        // Convert to minutes
        int m = Mathf.FloorToInt(timeLeft / 60.0f);
        // Let us calculate second value of it
        int s = Mathf.FloorToInt(timeLeft - m * conquestMinute);

        // Now we will test to see is it surpasesd gold threshold to display stars
        if (timeLeft >= conquestDeadline - goldTime)
        {
            timerText.GetComponent<Text>().color = Color.green; // We will try to get 3 stars
        }
        else if (timeLeft < conquestDeadline - goldTime && timeLeft >= conquestDeadline - silverTime)
        {
            star3.SetActive(false);
            timerText.GetComponent<Text>().color = Color.yellow; // We will try to get 2 stars
        }
        else if (timeLeft < conquestDeadline - silverTime && timeLeft >= conquestDeadline - bronzeTime)
        {
            star2.SetActive(false);
            timerText.GetComponent<Text>().color = Color.red; // We will try to get 1 stars
        }

        // We should also update a text in canvas
        timerTextShadow.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", m, s);
        timerText.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", m, s);

        // Shall we show up RedEye to rush
        if (timeLeft < 30 && !shouldStartRushAnim)
        {
            shouldStartRushAnim = true;

            timerPanel.GetComponent<Animator>().Play("TimerRush");
        }

        // Check if second of stopwatch has changed
        if (lastSecond != seconds)
        {
            lastSecond = seconds; // Update shadows of it
            timeLeft--; // One second left to conquest deadline
        }
    }

    private bool shouldStartRushAnim;

    // Finishing timer after all goal achieved
    public void StopTimer()
    {
        timerPanel.GetComponent<Animator>().Play("Idle"); // Explicitly set timerPanel to Idle state
        star1.SetActive(false);
        timerEnabled = false;
    }

    // Gets the rank for gamer to play with - used at the end of level to be stored in player preferences
    public int GetTimedRank()
    {
        // The rank is read back from the text colour, so any other use of these colours changes
        // the star count.
        if (timerText.GetComponent<Text>().color == Color.green) return 3;
        if (timerText.GetComponent<Text>().color == Color.yellow) return 2;
        if (timerText.GetComponent<Text>().color == Color.red) return 1;
        return 0; // Simply for not being mistaken with white colors
    }
}
