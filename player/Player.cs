/*
 * Start registers SceneBuilder.Build for scene 0, loads it and runs one tick. That tick runs the
 * Start methods, so the title screen is shown before the first view. Do turns a command into a
 * call on the input object, a run of the player loop or a button's listeners. It then returns
 * View, which reads the active screens under GUIController and the feet of the level's player.
 * Game time passes only through PlayerLoop.Run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: builds scene 0, runs the player loop and passes on the user's touches and clicks, read
/// one a line (press, release, wait S, click NAME, quit). After each it prints what a user sees.
/// </summary>
public static class Player
{
    public static void Main()
    {
        Start();
        Console.WriteLine(View());
        string line;
        // Ends at the end of input or on quit; a blank line gets the help text, because its first
        // word is null.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine(Do(line));
        }
    }

    public static void Start()
    {
        // Registered first, because LoadScene calls the builder at once, and
        // LevelController.Restart reloads scene 0 through it.
        SceneManager.builders[0] = SceneBuilder.Build;
        SceneManager.LoadScene(0);
        PlayerLoop.Run(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Runs one command. A touch or click takes one tick.
    /// </summary>
    public static string Do(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words.FirstOrDefault())
        {
            case "press":
                SceneBuilder.Input.OnPointerDown(new PointerEventData());
                break;
            case "release":
                SceneBuilder.Input.OnPointerUp(new PointerEventData());
                break;
            // Without a number, this falls through to the help text. wait 1 runs 50 ticks of 0.02,
            // wait 0.005 rounds to none, and no extra tick follows.
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                PlayerLoop.Run(seconds);
                return View();
            case "click":
                var button = ShownScreens().SelectMany(s => s.GetComponentsInChildren<Button>()).FirstOrDefault(b => b.name == arg);
                if (button == null) return "No shown button is named '" + arg + "'.";
                button.onClick.Invoke();
                break;
            default:
                return "Commands: press, release, wait S, click NAME, quit.";
        }
        // One tick, so that reactions in FixedUpdate or Update show in the view.
        PlayerLoop.Run(Time.fixedDeltaTime);
        return View();
    }

    private static GUIScreen[] ShownScreens()
    {
        return GUIController.Instance.GetComponentsInChildren<GUIScreen>().Where(s => s.gameObject.activeSelf).ToArray();
    }

    private static string View()
    {
        var view = new StringBuilder();
        foreach (var screen in ShownScreens())
        {
            view.AppendLine("[" + screen.name + "]");
            // Switched-off labels are left out, but the level bar and the buttons are listed even
            // when hidden.
            foreach (var label in screen.GetComponentsInChildren<TextMeshProUGUI>().Where(l => l.gameObject.activeInHierarchy))
            {
                view.AppendLine("  " + label.name + ": " + label.text);
            }
            foreach (var image in screen.GetComponentsInChildren<Image>().Where(i => i.name == "lvlProgress"))
            {
                view.AppendLine("  level bar: " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            view.AppendLine("  buttons: " + string.Join(", ", screen.GetComponentsInChildren<Button>().Select(b => b.name)));
        }
        var level = LevelController.Instance;
        view.AppendLine("banner: " + (GMUnified.GMHZ_Show.Instance.isBannerShown ? "shown" : "hidden"));
        view.Append(string.Format(CultureInfo.InvariantCulture, "left foot z {0:0.00} on platform {1}, right foot z {2:0.00} on platform {3}",
            level.CurrentPlayer.leftFoot.position.z, level.currentPlatformLeft, level.CurrentPlayer.rightFoot.position.z, level.currentPlatformRight));
        return view.ToString();
    }
}
