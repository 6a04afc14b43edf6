/*
 * Drives the game from a script on standard input. Main boots through GameScene and then handles
 * each line: blank lines and lines starting with # are skipped, and the rest are echoed after "> "
 * and dispatched by Run. A failing command prints one error line and the loop goes on; Main
 * returns 0 once input ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start program: stands in for the Unity player. It plays the splash into scene P001, then reads one
/// command a line from standard input (see README.md).
/// </summary>
public static class Program
{
    public const string DataPathVariable = "BALL_ISLAND_DATA";

    public static int Main()
    {
        string dataPath = Environment.GetEnvironmentVariable(DataPathVariable);
        if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Environment.CurrentDirectory, "persistent");
        // GetFullPath turns a relative BALL_ISLAND_DATA into a path under the current directory.
        GameScene.Setup(Path.GetFullPath(dataPath));
        GameScene.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // The split keeps at most three parts, so the last one keeps its spaces: "click
            // anniu_zu Method 2" gives click, anniu_zu and "Method 2", which Click splits again.
            // Exceptions thrown inside Invoke arrive wrapped, so the inner message is the one
            // printed.
            try { Run(line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        return 0;
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frames": Engine.Step(int.Parse(words[1])); break;
            // A click with no method name fails on words[2] with an index error, which is printed
            // like any other error.
            case "click": Click(words[1], words[2].Split(new[] { ' ' }, 2)); break;
            // type with no text clears the field.
            case "type": Found(words[1], false).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
            // touch and drag both just move the pressed pointer; release keeps the last pointer
            // position and only lifts it.
            case "touch":
            case "drag": Engine.SetMouse(float.Parse(words[1]), float.Parse(words[2]), true); break;
            case "release": Engine.SetMouse(Input.mousePosition.x, Input.mousePosition.y, false); break;
            case "key":
                if (words[1] != "escape") throw new ArgumentException("unknown key " + words[1]);
                Engine.ReleaseKey(KeyCode.Escape);
                break;
            case "background": Engine.Broadcast("OnApplicationPause", true); break;
            case "foreground": Engine.Broadcast("OnApplicationPause", false); break;
            case "look": Console.WriteLine(Look(Found(words[1], false))); break;
            case "balls": Balls(); break;
            default: throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static GameObject Found(string name, bool activeOnly)
    {
        GameObject g = Engine.Find(name, activeOnly);
        if (g == null) throw new ArgumentException("no " + (activeOnly ? "active " : "") + "object " + name);
        return g;
    }

    /// <summary>What a UI button does: the public method on the behaviours of the active object.</summary>
    static void Click(string objectName, string[] call)
    {
        GameObject target = Found(objectName, true);
        string argument = call.Length > 1 ? call[1] : null;
        foreach (var behaviour in target.GetComponents<MonoBehaviour>())
        {
            // Only active objects take clicks. Behaviours are tried in the order GetComponents
            // returns them, and the first public method with the name and a parameter count that
            // matches the argument (0 or 1) is called once. The argument text is converted to the
            // parameter's type, so "3" becomes the int 3.
            MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == call[0] && m.GetParameters().Length == (argument == null ? 0 : 1));
            if (method == null) continue;
            object[] arguments = argument == null ? new object[0]
                : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType) };
            method.Invoke(behaviour, arguments);
            return;
        }
        throw new ArgumentException("no public " + call[0] + " on " + objectName);
    }

    static string Look(GameObject g)
    {
        string shown = "";
        var text = g.GetComponent<Text>();
        var input = g.GetComponent<InputField>();
        var image = g.GetComponent<Image>();
        // Text wins over InputField, and InputField over Image, when an object has more than one;
        // newlines in text are printed as a backslash and n.
        if (text != null) shown = " text=\"" + text.text.Replace("\n", "\\n") + "\" color=" + text.color;
        else if (input != null) shown = " text=\"" + input.text + "\"";
        else if (image != null) shown = " sprite=" + (image.sprite == null ? "none" : image.sprite.name);
        return g.name + " active=" + g.activeInHierarchy + " position=" + g.transform.position + shown;
    }

    static void Balls()
    {
        var youxi = Found("youxi", true).GetComponent<Youxi_Script>();
        Console.WriteLine("balls left: " + youxi.qiu_shuliang);
        foreach (GameObject ball in youxi.qiu)
        {
            // Null entries in qiu are skipped; qiu_shuliang is printed as the script holds it, not
            // counted here.
            if (ball == null) continue;
            var mover = ball.GetComponent<Yidong_Script>();
            Console.WriteLine(ball.name + " position=" + ball.transform.position + " zhuangtai=" + mover.zhuangtai +
                              " jisha=" + mover.jisha + " scale=" + ball.transform.localScale.x.ToString("F1"));
        }
    }
}
