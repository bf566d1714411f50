// The start's input: typed commands, one a line, turned into pointer events on named objects.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;

public static class Commands
{
    public static bool Quit { get; private set; }

    /// <summary>
    /// Reads lines on a background thread; the calling (main) thread runs frames and one command at
    /// a time. The end of input quits once the queued commands are done.
    /// </summary>
    public static void Loop(TextReader input)
    {
        var queue = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = input.ReadLine()) != null;)
            {
                queue.Add(line);
            }
            queue.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Quit && !queue.IsCompleted)
        {
            if (queue.TryTake(out var line))
            {
                Run(line);
            }
            else
            {
                Engine.RunFor(0.02f);
            }
        }
    }

    /// <summary>
    /// Runs one command and returns when it is done: click NAME, hold NAME SECONDS, drag NAME TARGET,
    /// hover NAME X Y, type NAME TEXT, wait SECONDS, show NAME, quit.
    /// </summary>
    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith('#'))
        {
            return;
        }
        Console.WriteLine("> " + string.Join(' ', words));
        try
        {
            Dispatch(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            Console.WriteLine("bad command: " + string.Join(' ', words));
        }
    }

    static void Dispatch(string[] words)
    {
        string Name(int trailing) => string.Join(' ', words[1..^trailing]);
        float Number(int fromEnd) => float.Parse(words[^fromEnd], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "click":
                With(Name(0), Engine.Click);
                break;
            case "hold":
                With(Name(1), go =>
                {
                    Engine.PointerDown(go);
                    Engine.RunFor(Number(1));
                    Engine.PointerUp(go);
                });
                break;
            case "drag":
                // Names may hold spaces: the split is where both halves name objects.
                var split = Enumerable.Range(2, Math.Max(0, words.Length - 2)).FirstOrDefault(i => Find(string.Join(' ', words[1..i])) != null && Find(string.Join(' ', words[i..])) != null);
                if (split == 0)
                {
                    Console.WriteLine("no such objects: " + Name(0));
                    break;
                }
                Engine.Drag(Find(string.Join(' ', words[1..split])), Find(string.Join(' ', words[split..])));
                break;
            case "hover":
                With(Name(2), go => Engine.Hover(go, new Vector2(Number(2), Number(1))));
                break;
            case "type":
                With(words[1], go => go.GetComponent<TMP_InputField>().text = string.Join(' ', words[2..]));
                break;
            case "wait":
                Engine.RunFor(Number(1));
                break;
            case "show":
                With(Name(0), go => Console.WriteLine(Engine.Describe(go)));
                break;
            case "quit":
                Quit = true;
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    static GameObject Find(string name) => Engine.Find(name);

    static void With(string name, Action<GameObject> action)
    {
        var go = Find(name);
        if (go == null)
        {
            Console.WriteLine("no such object: " + name);
            return;
        }
        action(go);
    }
}
