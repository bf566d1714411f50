// The start: one player. Usage: Player NAME [--server http://127.0.0.1:7350]; commands on standard input.
using System;
using UnityEngine;

int at = Array.IndexOf(args, "--server");
Engine.Init();
Scenes.Register(args.Length > 0 && at != 0 ? args[0] : "player", at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:7350");
Engine.LoadScene("Lobby");
Commands.Loop(Console.In);
