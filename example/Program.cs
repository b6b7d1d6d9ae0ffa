/*
 * Runs the game from a console instead of an editor. Main builds the scene through Scene.Build,
 * starts a background thread that queues lines from standard input, then loops, waiting at most
 * one frame's time for each line. Every command is handled by Run and followed by a frame; when no
 * line arrives in time, a frame runs anyway unless paused. Frame measures the real time since the
 * previous frame and passes it, capped, to Host.RunFrame. Tap, Slide and show locate objects by
 * path suffix through Find and Walk, and Describe renders one found object as a single text line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part that Unity would do. It builds the scene, runs the frames in
/// real time and reads one command a line from standard input, running a frame after each:
/// tap PATH, slide PATH VALUE, key K, wait SECONDS, show [PATH], pause, resume, quit.
/// </summary>
public static class Program
{
    /// <summary>
    /// One thirtieth of a second; as a wait in milliseconds it truncates to 33.
    /// </summary>
    private const double FrameSeconds = 1.0 / 30;
    /// <summary>
    /// Started when the class is initialised, and _lastFrame starts at 0, so the first frame's
    /// delta is the time since then, capped by Frame at 1/3 s.
    /// </summary>
    private static readonly Stopwatch Clock = Stopwatch.StartNew();
    private static double _lastFrame;
    /// <summary>
    /// Only stops the idle frames in Main and the frames inside Wait; a command still runs a frame
    /// after it even while paused.
    /// </summary>
    private static bool _paused;
    /// <summary>
    /// Set by Main before any command runs; Find walks from it and would fail if it were still
    /// null.
    /// </summary>
    private static GameObject _root;

    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        // The variable overrides TimeSync.TimeServerUrl only when it is set and not empty.
        string url = Environment.GetEnvironmentVariable("TIME_SERVER_URL");
        if (!string.IsNullOrEmpty(url))
        {
            TimeSync.TimeServerUrl = url;
        }
        // Hands lines from the reader thread to the main loop. CompleteAdding at end of input lets
        // IsCompleted turn true once the queue is drained, which ends the loop.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        // A background thread does not keep the process alive, so a ReadLine still waiting does
        // not block exit after quit.
        reader.IsBackground = true;

        // One frame runs on the finished scene before the reader starts, so the first command
        // always meets a scene that has had a frame.
        _root = Scene.Build();
        _root.SetActive(true);
        Frame();
        reader.Start();
        while (!lines.IsCompleted)
        {
            // Waits at most 33 ms. A false result means a timeout, or that input has ended and the
            // queue is empty.
            if (lines.TryTake(out string line, (int)(FrameSeconds * 1000)))
            {
                // Run returns false only for quit; the break skips the frame and goes straight to
                // SendQuit, which end of input also reaches.
                if (!Run(line.Trim()))
                {
                    break;
                }
                Frame();
            }
            else if (!_paused)
            {
                Frame();
            }
        }
        Host.SendQuit();
    }

    private static void Frame()
    {
        double now = Clock.Elapsed.TotalSeconds;
        // The cap keeps one long gap to a single 1/3 s step. For example, after 5 s paused, the
        // first frame after resume receives 0.333 rather than 5.
        Host.RunFrame((float)Math.Min(now - _lastFrame, 1.0 / 3));
        _lastFrame = now;
    }

    private static bool Run(string line)
    {
        // Blank lines and lines starting with # are not echoed but still count as handled, so Main
        // runs a frame after them.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        // Echoes the command so the output can be matched to the input that caused it.
        Console.WriteLine("> " + line);
        // The line is trimmed and not empty, so words holds at least one entry; runs of spaces
        // count as one separator.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing argument stays null; Find treats a null path as every active object.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "tap":
                Tap(arg);
                break;
            case "slide":
                // A missing value passes an empty string, which float.Parse rejects; Slide catches
                // and logs that.
                Slide(arg, words.Length > 2 ? words[2] : "");
                break;
            case "key":
                // The key name is matched case-insensitively against KeyCode. It is given to
                // Host.SetKeys for one frame here, and SetKeys is then called with no keys before
                // Main's own frame.
                if (Enum.TryParse(arg, true, out KeyCode key))
                {
                    Host.SetKeys(key);
                    Frame();
                    Host.SetKeys();
                }
                else
                {
                    Console.WriteLine("key: no key " + arg);
                }
                break;
            case "wait":
                // Waits 1 s by default; the invariant culture makes "0.5" parse the same in every
                // locale.
                Wait(double.Parse(arg ?? "1", CultureInfo.InvariantCulture));
                break;
            case "show":
                // With descendants on, each match is listed together with every active object
                // below it.
                foreach (KeyValuePair<string, GameObject> item in Find(arg, true))
                {
                    Console.WriteLine(Describe(item.Key, item.Value));
                }
                break;
            case "pause":
                // Pausing is passed to Host first and then stops the frames that run without a
                // command.
                Host.SendPause(true);
                _paused = true;
                break;
            case "resume":
                _paused = false;
                Host.SendPause(false);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0] + " (tap, slide, key, wait, show, pause, resume, quit)");
                break;
        }
        return true;
    }

    /// <summary>
    /// Sleeps in steps of at most one frame, running a frame after each unless paused, and queued
    /// commands wait until it returns. For "wait 0.1", it sleeps 33 ms three times and then a last
    /// sleep of about 0 ms.
    /// </summary>
    private static void Wait(double seconds)
    {
        double end = Clock.Elapsed.TotalSeconds + seconds;
        while (Clock.Elapsed.TotalSeconds < end)
        {
            Thread.Sleep((int)(Math.Min(FrameSeconds, end - Clock.Elapsed.TotalSeconds) * 1000));
            if (!_paused)
            {
                Frame();
            }
        }
    }

    /// <summary>
    /// Taps a Button, or turns on a Toggle.
    /// </summary>
    private static void Tap(string path)
    {
        // Accepts only an object that carries a Button or a Toggle, which lets One choose among
        // several path matches.
        GameObject target = One(path, go => go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null);
        if (target == null)
        {
            return;
        }
        // Button and Toggle both derive from Selectable, so this is never null after One's check.
        Selectable selectable = target.GetComponent<Selectable>();
        if (!selectable.interactable)
        {
            Console.WriteLine("tap: " + path + " can't be tapped");
            return;
        }
        try
        {
            if (selectable is Button button)
            {
                // Listener exceptions are logged through Debug.LogException and do not stop the
                // command loop.
                button.onClick.Invoke();
            }
            else if (selectable is Toggle toggle)
            {
                // Only turns a toggle on; tapping one that is already on leaves it on.
                toggle.isOn = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static void Slide(string path, string value)
    {
        GameObject target = One(path, go => go.GetComponent<Slider>() != null);
        if (target != null)
        {
            try
            {
                // The value parses with the invariant culture; an empty or bad value throws and is
                // logged here.
                target.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// The one active object whose path ends with PATH; among several, the one that fits.
    /// </summary>
    private static GameObject One(string path, Predicate<GameObject> fits)
    {
        // Searches without descendants. When several objects match, those that do not fit are
        // dropped, and exactly one fitting match must remain.
        List<KeyValuePair<string, GameObject>> found = Find(path, false);
        if (found.Count > 1)
        {
            found.RemoveAll(item => !fits(item.Value));
        }
        // A single match that does not fit is also refused, and is reported as matching 1 objects.
        if (found.Count == 1 && fits(found[0].Value))
        {
            return found[0].Value;
        }
        Console.WriteLine(found.Count == 0 ? "no active object " + path : path + " matches " + found.Count + " objects");
        return null;
    }

    /// <summary>
    /// The active objects whose path ends with PATH (all when PATH is null), and with the
    /// descendants when asked. Siblings that share a name are told apart as name#1, name#2 ….
    /// </summary>
    private static List<KeyValuePair<string, GameObject>> Find(string path, bool descendants)
    {
        List<KeyValuePair<string, GameObject>> found = new List<KeyValuePair<string, GameObject>>();
        // The leading slash makes matching work on whole name segments. For example, "Button" does
        // not match ".../closeButton", because "/Button" is not a suffix of it.
        Walk(_root.transform, "", path == null ? null : "/" + path, descendants, found);
        return found;
    }

    /// <summary>
    /// Builds each path from its parent's prefix while recursing, adding matches to found in
    /// depth-first order.
    /// </summary>
    private static void Walk(Transform parent, string prefix, string path, bool descendants, List<KeyValuePair<string, GameObject>> found)
    {
        // The first pass counts each name among the siblings, so the #n suffix is added only when
        // a name repeats.
        Dictionary<string, int> total = new Dictionary<string, int>();
        foreach (Transform child in parent)
        {
            total[child.name] = total.TryGetValue(child.name, out int count) ? count + 1 : 1;
        }
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (Transform child in parent)
        {
            string name = child.name;
            // Numbers are assigned before the active check, so an inactive sibling still keeps its
            // number and the others' names do not shift when it is hidden.
            seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 1;
            string full = prefix + "/" + (total[name] > 1 ? name + "#" + seen[name] : name);
            // An inactive object is skipped together with its whole subtree, so everything found
            // is active in the hierarchy.
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            bool match = path == null || full.EndsWith(path);
            if (match)
            {
                // Drops the leading slash; the root itself never appears in a path.
                found.Add(new KeyValuePair<string, GameObject>(full.Substring(1), child.gameObject));
            }
            // Under a match with descendants on, the path becomes null so every active descendant
            // is added. Otherwise matching continues below, so nested matches are found as well.
            Walk(child, full, match && descendants ? null : path, descendants, found);
        }
    }

    private static string Describe(string path, GameObject go)
    {
        StringBuilder line = new StringBuilder(path);
        Text text = go.GetComponent<Text>();
        if (text != null)
        {
            // Escapes newlines so each object always prints as one line.
            line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        }
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled)
        {
            // Prints the sprite's name, or "-" when there is none.
            line.Append(" image=").Append(image.sprite ? image.sprite.name : "-");
            Color c = image.color;
            // The colour is printed only when it differs from opaque white.
            if (c.r != 1 || c.g != 1 || c.b != 1 || c.a != 1)
            {
                line.Append(string.Format(CultureInfo.InvariantCulture, " color={0:0.##},{1:0.##},{2:0.##},{3:0.##}", c.r, c.g, c.b, c.a));
            }
        }
        Selectable selectable = go.GetComponent<Selectable>();
        // The ", disabled" marker applies only to buttons and toggles; sliders and scrollbars
        // print their value without it.
        string state = selectable != null && !selectable.interactable ? ", disabled" : "";
        if (selectable is Button)
        {
            line.Append(" [button").Append(state).Append(']');
        }
        else if (selectable is Toggle toggle)
        {
            line.Append(" [toggle ").Append(toggle.isOn ? "on" : "off").Append(state).Append(']');
        }
        else if (selectable is Slider slider)
        {
            line.Append(" value=").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture));
        }
        else if (selectable is Scrollbar scrollbar)
        {
            line.Append(" size=").Append(scrollbar.size.ToString("0.###", CultureInfo.InvariantCulture));
        }
        LayoutElement layout = go.GetComponent<LayoutElement>();
        // A negative preferred height counts as unset and is not printed.
        if (layout != null && layout.preferredHeight >= 0)
        {
            line.Append(" height=").Append(layout.preferredHeight.ToString("0.##", CultureInfo.InvariantCulture));
        }
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null)
        {
            line.Append(" sound=").Append(audio.clip ? audio.clip.name : "-")
                .Append(" volume=").Append(audio.volume.ToString("0.##", CultureInfo.InvariantCulture))
                .Append(audio.isPlaying ? " playing" : " stopped");
        }
        Vector3 scale = go.transform.localScale;
        // Prints only the x scale, though a y that differs from 1 also triggers the output.
        if (scale.x != 1 || scale.y != 1)
        {
            line.Append(" scale=").Append(scale.x.ToString("0.##", CultureInfo.InvariantCulture));
        }
        return line.ToString();
    }
}
