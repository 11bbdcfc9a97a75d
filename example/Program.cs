// The start: the host's part that Unity's player plays. It registers the scene, loads it, and runs
// frames of 1/60 s as typed commands ask, one a line on standard input; what the game logs is the
// output. PlayerPrefs are kept in one file between runs.
using System;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Reads arguments in pairs and skips unknown flags and a lone trailing argument. --prefs
        /// replaces the default file under ApplicationData with an absolute path. --seed seeds
        /// Random; int.Parse throws on a non-number.
        /// </summary>
        public static int Main(string[] args)
        {
            var prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Jallatia", "Autobahn", "playerprefs.json");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefs")
                    prefs = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--seed")
                    UnityEngine.Random.InitState(int.Parse(args[i + 1], CultureInfo.InvariantCulture));
            }

            // Creates the prefs folder so the file can be written there.
            Directory.CreateDirectory(Path.GetDirectoryName(prefs)!);
            Host.PlayerPrefsPath = prefs;
            // Scene 0 is built by AutobahnScene.Build, loaded, then advanced one frame before
            // input is read.
            Host.Scenes[0] = AutobahnScene.Build;
            Host.Load(0);
            Host.Frame();
            string line;
            // Ends on the quit command or at the end of input.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
                Run(line.Trim());
            Host.Stop();
            return 0;
        }

        private static void Say(string text) => Console.WriteLine("> " + text);

        private static void Run(string line)
        {
            // Splits only at the first space, so a name with spaces such as "click Play again"
            // stays whole.
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing.
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return;
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                // press does not call Host.Frame here, but hold and release each run one frame
                // after the key change.
                case "press" when Key(argument) is { } key:
                    Host.Press(key);
                    break;
                case "hold" when Key(argument) is { } key:
                    Host.KeyDown(key);
                    Host.Frame();
                    break;
                case "release" when Key(argument) is { } key:
                    Host.KeyUp(key);
                    Host.Frame();
                    break;
                // The number is read in the invariant culture, so "-1.5" works in any locale.
                case "scroll" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var delta):
                    Host.Scroll(delta);
                    Host.Frame();
                    break;
                // Only a non-negative whole number; anything else falls through to the usage
                // message.
                case "wait" when int.TryParse(argument, out var frames) && frames >= 0:
                    Host.Frames(frames);
                    break;
                case "click":
                    Click(argument);
                    break;
                case "set":
                    Set(argument);
                    break;
                case "show":
                    var shown = AutobahnScene.Find<Transform>(argument);
                    var text = shown ? shown.GetComponentInChildren<TMP_Text>() : null;
                    Say(text ? $"{argument}: {text.text}" : $"There is no active text named '{argument}'");
                    break;
                case "quit":
                    Host.QuitRequested = true;
                    break;
                // Reached only when Key returned null, because the guarded cases above match every
                // valid key.
                case "press" or "hold" or "release":
                    Say($"'{argument}' is not a key; keys are {string.Join(", ", Enum.GetNames<KeyCode>())}");
                    break;
                default:
                    Say($"Can't read '{line}'; commands: press KEY, hold KEY, release KEY, scroll N, click NAME, set NAME VALUE, wait FRAMES, show NAME, quit");
                    break;
            }
        }

        /// <summary>
        /// Case-insensitive, so "mouse0" and "Mouse0" both give KeyCode.Mouse0.
        /// </summary>
        private static KeyCode? Key(string name) => Enum.TryParse<KeyCode>(name, true, out var key) ? key : null;

        private static void Click(string name)
        {
            var button = AutobahnScene.Find<Button>(name);
            if (!button)
                Say($"There is no active button named '{name}'");
            else if (!button.interactable)
                Say($"'{name}' can't be clicked now");
            else
            {
                button.onClick.Invoke();
                Host.Frame();
            }
        }

        /// <summary>A toggle on or off, a slider to a number.</summary>
        private static void Set(string argument)
        {
            // Splits at the last space: "Invert item scroll on" gives the name "Invert item
            // scroll" and the value "on". With no space the value is empty and fails below.
            var split = argument.LastIndexOf(' ');
            var (name, value) = split < 0 ? (argument, "") : (argument[..split], argument[(split + 1)..]);
            var toggle = AutobahnScene.Find<Toggle>(name);
            var slider = AutobahnScene.Find<Slider>(name);
            // A toggle takes priority over a slider of the same name, and only lowercase "on" and
            // "off" are accepted.
            if (toggle && value is "on" or "off")
                toggle.isOn = value == "on";
            else if (slider && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                slider.value = number;
            else
            {
                Say(toggle || slider ? $"'{value}' does not fit '{name}'" : $"There is no active toggle or slider named '{name}'");
                return;
            }

            // A frame runs only after a change was made.
            Host.Frame();
        }
    }
}
