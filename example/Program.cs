using System;

// The start: loads the scene named by the first argument and plays the commands typed on standard
// input, one a line, printing what the screen would show after each.
Host.Start(args.Length > 0 ? args[0] : "GameScene");
Console.WriteLine(Host.Show());
string line;
while (!Host.Quit && (line = Console.ReadLine()) != null)
{
    Host.Run(line);
    Console.WriteLine(Host.Show());
}
