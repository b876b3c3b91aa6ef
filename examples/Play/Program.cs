using System;

//Each line typed is a row of key presses, then half a second is played and the grids are drawn
var scene = new Scene();
Console.Write(scene.Draw());

// Null from ReadLine means input has ended, so play stops.
for (string line; (line = Console.ReadLine()) != null;)
{
    foreach (char key in line)
    {
        scene.input.PressKey(key);
    }

    scene.Play(0.5f);
    Console.Write(scene.Draw());
}

scene.Send("OnDisable");
