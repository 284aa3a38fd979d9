// The start: does Unity's part for the game's scripts. Loads Init, then reads one command a line
// (wait S, tap, swipe left|right, drag DX, key NAME, send OBJECT METHOD, show) and runs the game
// between them.
using System;
using UnityEngine;

Scenes.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
	Commands.Run(line);
}
