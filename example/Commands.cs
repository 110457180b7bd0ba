/*
 * Turns each typed line into simulated user input or into a text description of the screen. Run
 * splits the line on spaces, echoes it and dispatches on the first word. The wait, click, tap,
 * point, key and set commands each advance the engine by at least one frame, so their effects are
 * visible to the next command. Find and Set locate enabled components by object name, and Look
 * prints what is visible. A FormatException from any number in a command is caught and reported,
 * so a typo does not end the input loop.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands: each one acts as a user would, then the frames run.
/// </summary>
public static class Commands
{
    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the system locale is. Text that is
    /// not a number throws FormatException, which Run reports.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line is ignored without being echoed.
        if (words.Length == 0) return;
        Console.WriteLine("> " + line);
        // The int.Parse calls for the click index and for dropdown values also throw
        // FormatException, and they are reported here too.
        try { Run(words, line); }
        catch (FormatException) { Console.WriteLine($"not a number in: {line}"); }
    }

    static void Run(string[] words, string line)
    {
        switch (words[0])
        {
            // Engine.Run turns seconds into whole frames of 1/60 s, rounded, so "wait 0.5" runs 30
            // frames.
            case "wait" when words.Length == 2:
                Engine.Run(Number(words[1]));
                break;
            // "click Name 2" picks the second enabled Button with that name, counting from 1.
            // onClick is invoked directly, with no pointer hit test. A frame runs even when no
            // button is found.
            case "click" when words.Length >= 2:
                var button = Find<Button>(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                if (button) button.onClick.Invoke();
                Engine.Frame();
                break;
            // The pointer moves and one frame runs before the press, so code that reads the mouse
            // position on the key-down frame sees the new spot.
            case "tap" when words.Length == 3:
                Engine.Pointer(Number(words[1]), Number(words[2]));
                Engine.Frame();
                Press(KeyCode.Mouse0);
                break;
            case "point" when words.Length == 3:
                Engine.Pointer(Number(words[1]), Number(words[2]));
                Engine.Frame();
                break;
            // A key name that KeyCode does not define fails this guard and falls to the default
            // case as an unknown command.
            case "key" when words.Length == 2 && Enum.TryParse<KeyCode>(words[1], out var key):
                Press(key);
                break;
            case "set" when words.Length >= 3:
                Set(words[1], string.Join(" ", words.Skip(2)));
                Engine.Frame();
                break;
            case "look":
                Look();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    /// <summary>
    /// Down and up go into separate frames, so the key reads as pressed on one frame and released
    /// on the next, and each input list is cleared at the end of its frame.
    /// </summary>
    static void Press(KeyCode key)
    {
        Engine.Key(key, true);
        Engine.Frame();
        Engine.Key(key, false);
        Engine.Frame();
    }

    static T Find<T>(string name, int index = 1) where T : Behaviour
    {
        // Matches keep FindObjectsOfType order. An index of 0 or below gives Skip a count of 0 or
        // less, so it returns the first match.
        var found = UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.enabled && c.name == name).Skip(index - 1).FirstOrDefault();
        if (!found) Console.WriteLine($"no active {typeof(T).Name} named {name}");
        return found;
    }

    static void Set(string name, string value)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Behaviour>().Where(c => c.enabled && c.name == name).ToList();
        // When several components share the name, a slider wins over a dropdown, and a dropdown
        // wins over a text. The value is every word after the name joined by spaces, so a text can
        // hold spaces, while a multi-word number fails to parse.
        if (all.OfType<Slider>().FirstOrDefault() is Slider slider) slider.value = Number(value);
        else if (all.OfType<TMP_Dropdown>().FirstOrDefault() is TMP_Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (all.OfType<TMP_Text>().FirstOrDefault() is TMP_Text text) text.text = value;
        else Console.WriteLine($"no active slider, dropdown or text named {name}");
    }

    // Hidden under a panel faded out.
    static bool Faded(Component c)
    {
        // Walks from the component up to the root, so a CanvasGroup at alpha 0 on any ancestor
        // hides everything under it.
        for (var t = c.transform; t; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha <= 0) return true;
        return false;
    }

    // The screen as text: visible sprites, texts, panels, buttons, the camera, the sounds and the cursor.
    public static void Look()
    {
        // Renderers with no sprite or with zero alpha are left out. This skips the transparent
        // painting close-up, for example.
        foreach (var sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && s.sprite && s.color.a > 0))
            Console.WriteLine($"sprite {sprite.name} at {(Vector2)sprite.transform.position}{(sprite.flipX ? " flipped" : "")} layer {sprite.sortingLayerName}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled && t.text != "" && !Faded(t)))
            Console.WriteLine($"text {text.name}: {text.text}");
        foreach (var group in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
            Console.WriteLine($"panel {group.name} alpha {group.alpha:0.##}");
        // Buttons are listed when enabled, even under a faded panel, unlike texts.
        Console.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled).Select(b => b.name)));
        foreach (var camera in UnityEngine.Object.FindObjectsOfType<Cinemachine.CinemachineVirtualCamera>())
            Console.WriteLine($"camera at {(Vector2)camera.transform.position} size {camera.m_Lens.OrthographicSize:0.#}");
        Console.WriteLine("playing: " + string.Join(", ", Engine.Sounds().Select(c => c.name)));
        Console.WriteLine("cursor: " + (Engine.Cursor ? Engine.Cursor.name : "default"));
    }
}
