// The console host: loads scene 0, then reads one command a line from standard input until the input
// ends or the game quits. Logs go to standard error, `screen` to standard output.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads the command-line options, points the persistent data folder at the chosen directory
/// (creating it if needed), and has the host build the scene through Scene.Build. It then splits
/// each input line into words and passes them to Run, which drives the host by clicking, holding,
/// pressing keys, dragging or printing the screen. A command that cannot be carried out is reported
/// and skipped, and the loop goes on. The process returns 2 on a bad option and 0 otherwise.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = "save";
        for (int i = 0; i < args.Length; i++)
        {
            // The value of --data is the next argument. A trailing --data with nothing after it
            // fails this test and falls through to the usage message.
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--offline") Application.offline = true;
            else
            {
                Console.Error.WriteLine("usage: dotnet run --project example [-- --data DIR] [--offline] < commands.txt");
                return 2;
            }
        }
        // A relative directory, including the default "save", is resolved against the current
        // working directory.
        Application.persistentDataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(Application.persistentDataPath);
        EngineHost.Load(Scene.Build);

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // empty words that runs of spaces would leave.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without being
            // reported.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (!Run(words)) Console.Error.WriteLine("Cannot do: " + line);
        }
        return 0;
    }

    static bool Run(string[] w)
    {
        // The second word is the argument for every command. When it is absent it becomes the
        // empty string.
        string name = w.Length > 1 ? w[1] : "";
        KeyCode key;
        switch (w[0])
        {
            case "wait":
                // Parsing with the invariant culture makes "0.5" mean half a second whatever the
                // machine's locale.
                EngineHost.Wait(float.Parse(name, System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "click":
                if (!EngineHost.Click(name)) return false;
                EngineHost.Step();
                return true;
            case "hold":
            case "release":
                // A named object is tried first. Only if Hold does not accept the name is it read
                // as a KeyCode name, so an object and a key with the same name resolve to the
                // object.
                if (EngineHost.Hold(name, w[0] == "hold")) return true;
                if (!Enum.TryParse(name, out key)) return false;
                if (w[0] == "hold") EngineHost.HoldKey(key); else EngineHost.ReleaseKey(key);
                return true;
            case "key":
                if (!Enum.TryParse(name, out key)) return false;
                EngineHost.PressKey(key);
                EngineHost.Step();
                return true;
            case "drag":
                GameObject go = EngineHost.Find(name);
                if (go == null || w.Length < 3) return false;
                // Only the x position moves, by the third word: "drag Car 2.5" shifts the object
                // 2.5 units along x.
                go.transform.position += new Vector3(float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), 0, 0);
                return true;
            case "screen":
                // An object with an enabled Text prints "name: text", and one with a Button prints
                // "[name]". An object with both prints both lines, and "--" closes the listing.
                foreach (GameObject o in EngineHost.LiveObjects)
                {
                    Text t = o.GetComponent<Text>();
                    if (t != null && t.enabled) Console.WriteLine(o.name + ": " + t.text);
                    if (o.GetComponent<Button>() != null) Console.WriteLine("[" + o.name + "]");
                }
                Console.WriteLine("--");
                return true;
        }
        // Any unrecognised first word returns false, and Main prints "Cannot do" for it.
        return false;
    }
}
