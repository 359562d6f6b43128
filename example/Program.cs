// The start: plays the game from the Splash scene, fed by an input script, and prints what happens:
// scene loads, state changes, log lines, time scale and song changes, and each text label as it
// appears (+) or leaves (-).
// Script lines: SECONDS ACTION [ARGS] with ACTION one of seed N, tap, press, release,
// click NAME [INDEX], end; '#' starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Exactly one argument, the script path, is accepted; anything else prints the usage line and
// exits with code 1.
if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- example/<script>.txt");
    return 1;
}
var steps = new List<(double Time, string[] Words)>();
foreach (var raw in File.ReadAllLines(args[0]))
{
    // Everything after the first '#' is dropped and the rest trimmed, so comment-only and blank
    // lines are skipped.
    var line = raw.Split('#')[0].Trim();
    if (line.Length == 0) continue;
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The first word is read with the invariant culture, so "1.50" means one and a half seconds on
    // any machine locale; the remaining words become the action and its arguments.
    steps.Add((double.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).ToArray()));
}

// Every printed line starts with the host's simulated real time, right-aligned in seven characters
// with two decimals, e.g. 2.5 prints as "   2.50".
void Print(string text) { Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,7:F2} {1}", Host.RealTime, text)); }

Host.Log = line => Print("log " + line);
Scenes.Register();
Host.SceneLoaded += name =>
{
    Print("scene " + name);
    // Only scenes that hold a Game report states; Splash builds just a SceneLoader, so it prints
    // only its scene line.
    var game = UnityEngine.Object.FindObjectOfType<Game>();
    if (game == null) return;
    void State(Game.State from, Game.State to) { Print(string.Format("state {0} level {1} money {2} credits {3}", to, game.CurrentLevel, game.Money, game.Credits)); }
    // Passing the current state as both ends prints the starting state once, before any change is
    // reported through the event.
    State(game.CurrentState, game.CurrentState);
    game.StateChangeEvent += State;
};
Host.LoadScene("Splash");

var shown = new List<string>();
float timeScale = 1;
string song = null;
bool releaseNext = false, ended = false;
int next = 0;
while (!ended && !Host.QuitRequested)
{
    // Steps are consumed in file order from next, stopping at the first one still in the future,
    // so the script must be sorted by time; the 1e-6 slack keeps a step at 2.00 from slipping a
    // frame when accumulated time is 1.9999999.
    for (; next < steps.Count && steps[next].Time <= Host.RealTime + 1e-6; next++)
    {
        var w = steps[next].Words;
        switch (w[0])
        {
            case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
            // The release is deferred until after the next Host.Frame, so the game sees the button
            // down for exactly one frame.
            case "tap": Host.Press(); releaseNext = true; break;
            case "press": Host.Press(); break;
            case "release": Host.Release(); break;
            case "end": ended = true; break;
            case "click":
                // INDEX is zero based among objects with that exact name, e.g. "click Quit 1"
                // skips the first Quit and takes the second.
                var target = Host.Objects.Where(o => o.name == w[1]).Skip(w.Length > 2 ? int.Parse(w[2]) : 0).FirstOrDefault();
                Print(string.Format("click {0}: {1}", string.Join(" ", w.Skip(1)), target != null && Host.Click(target) ? "done" : "not available"));
                break;
            default: throw new InvalidDataException("unknown action: " + w[0]);
        }
    }
    if (ended) break;
    Host.Frame();
    if (releaseNext) { Host.Release(); releaseNext = false; }
    // Time scale, song and labels are printed only when they differ from the last printed value.
    if (Time.timeScale != timeScale) Print("time scale " + (timeScale = Time.timeScale));
    var music = GameObject.Find("Music")?.GetComponent<AudioSource>();
    // The song counts only while the Music object's source is actually playing; a finished clip or
    // a missing object reads as null and prints "stopped".
    var playing = music != null && music.isPlaying ? music.clip.name : null;
    if (playing != song) Print("music " + ((song = playing) ?? "stopped"));
    var now = ScreenText.Read();
    // Except works on distinct strings, so two identical labels on screen print once; removals are
    // printed before additions.
    foreach (var line in shown.Except(now)) Print("- " + line);
    foreach (var line in now.Except(shown)) Print("+ " + line);
    shown = now;
}
// The last line tells whether the loop stopped through Application.Quit or through the script's
// end action.
Print(Host.QuitRequested ? "quit" : "end");
return 0;

/// <summary>The text on screen: each label's letters under "Canvas", read back from their sprites, then each Text.</summary>
public static class ScreenText
{
    public static List<string> Read()
    {
        var canvas = GameObject.Find("Canvas");
        if (canvas == null) return new List<string>();
        // Letters of one label share an anchorMin, so grouping by it rebuilds labels; groups run
        // top to bottom by anchor y, then left to right.
        var letters = canvas.GetComponentsInChildren<Image>()
            .Where(i => i.gameObject.name == "LetterLabel(Clone)" && i.isActiveAndEnabled && i.sprite != null && i.color.a > 0)
            .GroupBy(i => i.rectTransform.anchorMin)
            .OrderByDescending(g => g.Key.y).ThenBy(g => g.Key.x)
            .Select(g =>
            {
                var text = "";
                float end = float.NaN;
                // A gap of more than one unit after the previous letter's right edge becomes a
                // space, e.g. end 40 then start 45 gives "A B", start 40.5 gives "AB"; end starts
                // as NaN so the first letter never gets a leading space.
                foreach (var i in g.OrderBy(i => i.rectTransform.offsetMin.x))
                {
                    if (i.rectTransform.offsetMin.x > end + 1) text += " ";
                    text += i.sprite.name;
                    end = i.rectTransform.offsetMax.x;
                }
                return text;
            });
        // A Text whose world x scale is zero counts as hidden, as does an empty string.
        var texts = canvas.GetComponentsInChildren<Text>()
            .Where(t => t.isActiveAndEnabled && t.text.Length > 0 && t.transform.lossyScale.x != 0)
            .Select(t => t.text);
        return letters.Concat(texts).ToList();
    }
}
