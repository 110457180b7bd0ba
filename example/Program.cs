using System;
using UnityEngine;

// The host's part: builds the scenes in code, loads Boot and runs the frames, driven by typed commands.
Scenes.Register();
Engine.Load("Boot");
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null) Commands.Run(line);
if (!Engine.quit) Application.Quit();
