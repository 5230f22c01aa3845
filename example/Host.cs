// The host's part: registers the scene builder, loads scene 0, then runs typed commands, one a line,
// and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host is the console harness. Main prints the first screen, then reads one command per line until
/// the input ends or the engine reports a quit request. Each command is echoed with "&gt; " before
/// it runs, and an error is printed only when Execute returns one.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        Console.WriteLine(Show());
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string error = Execute(line);
            if (error != null) Console.WriteLine(error);
        }
    }

    /// <summary>Registers the scenes and loads the main menu, as the engine does at launch.</summary>
    public static void Start()
    {
        // The builder must be registered before the load is requested, because the engine builds
        // scene 0 through it.
        Engine.sceneBuilder = Scenes.Build;
        Application.LoadLevel(0);
        // Two frames, as after a click, so the loaded menu has started before the first Show reads
        // it.
        Engine.Step();
        Engine.Step();
    }

    /// <summary>Runs one command; returns a one-line error, or null.</summary>
    public static string Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops repeated
        // spaces, so a blank line gives no words and is not an error.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        // When a case's guard fails, control falls to default. So "tap a b", or "wait x" with an
        // unparsable number, reports an unknown command rather than a usage error.
        switch (words[0])
        {
            // The number is parsed with the invariant culture, so "0.5" means half a second
            // whatever the machine's locale.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Engine.Run(seconds);
                return null;
            // A tap is a drag whose start and end are the same object. Drag then skips the
            // intermediate moves and only presses and releases.
            case "tap" when words.Length == 2:
                return Drag(words[1], words[1]);
            case "drag" when words.Length == 3:
                return Drag(words[1], words[2]);
            case "click" when words.Length == 2:
                return Click(words[1]);
            // Enum.TryParse without the ignore-case flag is case-sensitive, so the key name must
            // match the KeyCode member exactly.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Input.PressKey(key);
                Engine.Step();
                return null;
            case "background":
            case "foreground":
                // "background" sends true and "foreground" sends false, to every receiver of
                // OnApplicationPause.
                Engine.SendToAll("OnApplicationPause", words[0] == "background");
                return null;
            case "show":
                Console.WriteLine(Show());
                return null;
            default:
                return "unknown command: " + line.Trim();
        }
    }

    static string Drag(string from, string to)
    {
        // Both names are looked up first, and the error names the first one that is missing.
        GameObject a = GameObject.Find(from), b = GameObject.Find(to);
        if (!a || !b) return "no such object: " + (!a ? from : to);
        Vector3 start = Camera.main.WorldToScreenPoint(a.transform.position);
        Vector3 end = Camera.main.WorldToScreenPoint(b.transform.position);
        // The pointer is two-dimensional, so the camera depth is dropped from both points.
        start.z = end.z = 0;
        // The pointer first hovers unpressed at the start, then presses. Each state change gets
        // its own frame, so scripts see the move and the press separately.
        Input.SetPointer(start, false);
        Engine.Step();
        Input.SetPointer(start, true);
        Engine.Step();
        const int moves = 10;
        for (int i = 1; i <= moves && from != to; i++)
        {
            // Linear steps of a tenth. For example, from (100, 200) to (300, 200), move 5 puts the
            // pointer at (200, 200), and move 10 lands exactly on the end.
            Input.SetPointer(start + (end - start) * (i / (float)moves), true);
            Engine.Step();
        }
        // The release happens at the end point, so a tap presses and releases on the same spot.
        Input.SetPointer(end, false);
        Engine.Step();
        return null;
    }

    static string Click(string name)
    {
        GameObject go = GameObject.Find(name);
        // A missing object and an object without a Button give the same error.
        Button button = go ? go.GetComponent<Button>() : null;
        if (!button) return "no such button: " + name;
        // A disabled button is refused, as the UI would ignore it.
        if (!button.interactable) return "button not enabled: " + name;
        // The handlers are invoked directly, not through pointer events, so the button needs no
        // screen position.
        button.onClick.Invoke();
        // A second frame lets a scene that the click loads start.
        Engine.Step();
        Engine.Step();
        return null;
    }

    /// <summary>
    /// Each index selects a child of the previous result. For example, Child(t, 2, 1) is child 1 of
    /// t's child 2.
    /// </summary>
    static Transform Child(Transform t, params int[] path)
    {
        foreach (int i in path) t = t.GetChild(i);
        return t;
    }

    static string TextOf(Transform t, params int[] path) => Child(t, path).GetComponent<Text>().text;

    static string State(GameObject go) => go.GetComponent<Animator>().state;

    /// <summary>What the screen would show now.</summary>
    public static string Show()
    {
        var s = new StringBuilder();
        // The first line is the loaded scene's name, as returned by Scenes.Build.
        s.AppendLine("== " + Application.loadedLevelName);
        if (Application.loadedLevel == 0) ShowMenu(s);
        else ShowLevel(s);
        // TrimEnd drops the newline after the last line.
        return s.ToString().TrimEnd();
    }

    static void ShowMenu(StringBuilder s)
    {
        var controller = GameObject.Find("MainMenuController").GetComponent<MainMenuController>();
        int page = 0;
        // A selection page can be showing only when the main menu has slid out; otherwise the page
        // stays 0 and the main menu is reported.
        if (State(controller.mainMenu) == "MenuSlideOutAnim")
            for (int p = 1; p <= GameInfo.maxPageCount; p++)
            {
                string state = State(controller.selectionMenu.transform.GetChild(p).gameObject);
                // Page 1 counts as showing unless it has slid out. Any other page counts only
                // while sliding in or returning. Later pages win, so page 1 not slid out and page
                // 2 sliding in gives page 2.
                if (p == 1 ? state != "MenuSlideOutAnim" : state == "MenuSlideInAnim" || state == "MainMenuReturn") page = p;
            }
        s.AppendLine(page == 0 ? "Main menu" : "Level selection, page " + page + (GameObject.Find("NextButton") ? "  [next]" : "") + "  [back]");
        if (page > 0)
            foreach (Transform badge in controller.selectionMenu.transform.GetChild(page))
            {
                Transform button = badge.GetChild(0);
                // Children 4 to 6 of a badge button are its star slots, and each slot's child 1 is
                // the filled star, so the count runs from 0 to 3.
                int stars = Enumerable.Range(4, 3).Count(i => button.GetChild(i).GetChild(1).gameObject.activeSelf);
                // Child 0 is the lock. It means locked only while it is active and not white;
                // Scenes makes it grey.
                s.AppendLine("  Level " + TextOf(button, 7) + ": " + (button.GetChild(0).gameObject.activeSelf && button.GetChild(0).GetComponent<Image>().color != Color.white
                    ? "locked" : stars + " stars"));
            }
        Transform sound = controller.mainMenu.transform.GetChild(0);
        // Child 0 of the sound panel is the on button and child 1 the off button. Both active
        // would print "onoff", and neither prints nothing.
        s.AppendLine("Sound button: " + (sound.GetChild(0).gameObject.activeSelf ? "on" : "") + (sound.GetChild(1).gameObject.activeSelf ? "off" : ""));
        GameObject languageButton = GameObject.Find("LanguageMenu").GetComponent<LanguageMenuController>().languageButton;
        s.AppendLine("Language: " + GameInfo.Language + ", flag " + languageButton.GetComponent<Image>().sprite
            + (languageButton.activeSelf ? "" : "  (flag menu open: " + State(GameObject.Find("LanguageMenu")) + ")"));
        // Path 0, 0 is the quit window's text.
        if (controller.quitDialogPanel.activeSelf) s.AppendLine("Quit dialog: " + TextOf(controller.quitDialogPanel.transform, 0, 0) + "  [OK] [Cancel]");
        if (controller.loadingPanel.activeSelf) s.AppendLine("Loading...");
    }

    static void ShowLevel(StringBuilder s)
    {
        var logic = Camera.main.GetComponent<GameLogic>();
        // Every land carries the "Chunk" tag.
        foreach (GameObject land in GameObject.FindGameObjectsWithTag("Chunk"))
        {
            var o = land.GetComponent<LandObject>();
            Text count = o.infoText.GetComponent<Text>();
            // This is the index of the first active castle sprite, or -1 when none is active.
            // Scenes starts each land with castle 0 active.
            int castle = Enumerable.Range(0, o.castle.transform.childCount).FirstOrDefault(i => o.castle.transform.GetChild(i).gameObject.activeSelf, -1);
            // The six spaces stand in for " (red)", so the columns stay aligned whatever the
            // count's colour.
            s.AppendLine(string.Format("  {0,-12} {1,-8} soldiers {2,3}{3} capacity {4,3}{5}{6}", land.name, o.landState, count.text,
                count.color == Color.red ? " (red)" : "      ", o.upgradeManager.capacityUpgrader.getCurrentValue(),
                castle >= 0 ? "  castle " + castle : "", o.isTargetLand ? "  TARGET" : ""));
        }
        var timer = logic.conquestTimer.GetComponent<ConquestTimer>();
        s.AppendLine("Gold: " + logic.globalGoldCountText.GetComponent<Text>().text);
        s.AppendLine("Timer: " + timer.timerText.GetComponent<Text>().text + " " + timer.timerText.GetComponent<Text>().color
            + (State(timer.timerPanel) == "TimerRush" ? " (rush)" : "") + "  stars "
            + new[] { timer.star1, timer.star2, timer.star3 }.Count(x => x.activeSelf));
        s.AppendLine("Level name: " + TextOf(GameObject.Find("LevelName").transform, 1));

        // The sidebar is read only while the upgrades disabler button is active.
        GameObject sidebar = logic.upgradesDisablerButton.activeSelf ? GameObject.Find("UpgradeSidebar") : null;
        if (sidebar)
        {
            s.AppendLine("Upgrades for " + logic.activeLand + ":");
            foreach (Transform row in sidebar.transform)
            {
                Transform b = row.GetChild(0);
                // A row button's text children are 0 value, 2 price and 4 label; the odd-numbered
                // children are shadows.
                s.AppendLine(string.Format("  {0,-13} {1,-5} price {2,3}  {3}", TextOf(b, 4), TextOf(b, 0), TextOf(b, 2),
                    b.GetComponent<Button>().interactable ? "[buy]" : "(disabled)"));
            }
        }
        GameObject tutorial = GameObject.Find("TutorialPanel");
        var hints = tutorial.GetComponent<TutorialPanelController>();
        // Child 0 of the tutorial panel is the finger, so the hint panels are children 1 and 2,
        // each with its text at child 1.
        for (int i = 1; i <= 2; i++)
            if (hints.hintIsActive && State(tutorial.transform.GetChild(i).gameObject) == "HintIn" + i)
                s.AppendLine("Hint: " + TextOf(tutorial.transform, i, 1));
        if (logic.pauseMenuPanel.activeSelf)
        {
            // Child 2 is the pause window. In it, 1, 1 is the title, 2, 1 the goal title, 2, 3 the
            // goal text, and 3, 2 the sound-on button.
            Transform w = logic.pauseMenuPanel.transform.GetChild(2);
            s.AppendLine("Pause menu: " + TextOf(w, 1, 1) + "; " + TextOf(w, 2, 1) + ": " + TextOf(w, 2, 3) + "  sound "
                + (w.GetChild(3).GetChild(2).gameObject.activeSelf ? "on" : "off"));
        }
        if (logic.gameOverMenuPanel.activeSelf)
        {
            Transform w = logic.gameOverMenuPanel.transform.GetChild(0);
            // Victory is read from whether the victory splash (child 2) is active; otherwise the
            // defeat splash (child 1) gives the text.
            bool won = w.GetChild(2).gameObject.activeSelf;
            // The stars sit at the odd children 1, 3 and 5, between the empty slots.
            s.AppendLine("Game over: " + TextOf(w, won ? 2 : 1, 1) + ", stars " + new[] { 1, 3, 5 }.Count(i => w.GetChild(3).GetChild(i).gameObject.activeSelf)
                + (w.GetChild(4).gameObject.activeSelf ? "  [main menu] [restart] [next level]" : "")
                + (w.GetChild(5).gameObject.activeSelf ? "  (locked)  [main menu] [restart]" : ""));
        }
        if (logic.loadingPanel.activeSelf) s.AppendLine("Loading...");
    }
}
