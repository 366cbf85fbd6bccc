// The start: does the host's part of Unity. It registers the scenes and prefabs (built in code, Scenes.cs),
// loads level 0, then runs frames while it reads typed commands from standard input or a file.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

static class Program
{
    /// <summary>
    /// The first argument, if any, names a script file; otherwise commands come from standard
    /// input. Level 0 is loaded and one frame runs before the first command. The loop ends at end
    /// of input or when the engine asks to quit, and the program returns 0 either way.
    /// </summary>
    static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Scenes.Register();
        Engine.LoadLevel(0);
        Engine.Frame();
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            // A line whose first non-blank character is # is skipped.
            if (line.TrimStart().StartsWith("#")) continue;
            // The line is split only at the first space, so an argument may contain spaces: a path
            // such as "UI Root/MiscUICtrl" stays whole.
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                // A blank line gives an empty command, which does nothing.
                case "": break;
                case "key":
                    KeyCode key;
                    // Key names are matched without regard to case, so "return" and "Return" both
                    // parse.
                    if (!Enum.TryParse(arg, true, out key)) { Console.WriteLine("no key " + arg); break; }
                    Engine.PressKey(key);
                    // A key press is followed by two frames, while click and tap below get one.
                    Engine.Frame();
                    Engine.Frame();
                    break;
                case "click":
                case "tap":
                    GameObject go = Scenes.FindPath(arg);
                    if (go == null) { Console.WriteLine("no active object at " + arg); break; }
                    if (parts[0] == "click") UICamera.Click(go); else FingerGestures.Tap(go);
                    Engine.Frame();
                    break;
                case "wait":
                    float seconds;
                    // The number is parsed with the invariant culture, so "0.5" means half a
                    // second whatever the machine's locale.
                    if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("wait takes seconds: " + arg); break; }
                    Engine.RunFor(seconds);
                    break;
                case "look":
                    Console.Write(Scenes.Look());
                    break;
                case "quit":
                    // quit returns at once without running another frame.
                    return 0;
                default:
                    Console.WriteLine("commands: key NAME | click PATH | tap PATH | wait SECONDS | look | quit");
                    break;
            }
        }
        return 0;
    }
}
