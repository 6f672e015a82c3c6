// The host's program: `Host <data folder>`, then one command a line on standard input (see Host.cs and README.md).
using System;
using UnityEngine.Hosting;

Host.Start(args[0]);
for (string line; !Engine.QuitRequested && (line = Console.ReadLine()) != null;)
	Host.Execute(line, Console.Out);
Engine.Quit();
