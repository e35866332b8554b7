// Starts the race scene under the Unity stand-in and steps it for the given seconds, holding the
// keys named after them, e.g. `dotnet run --project example -- 20 UpArrow`. Once a second it
// prints the HUD's texts and the player's car.
using System;
using System.Linq;
using UnityEngine;

RaceScene scene = RaceScene.Build();
Host.Play();
float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 20;
foreach (string key in args.Skip(1))
{
	Input.SetKey(Enum.Parse<KeyCode>(key), true);
}
IRDSCarControllerAI player = scene.manager.OpponentsVar.First(car => car.GetCarInputs().GetCarPilot());
for (int second = 1; second <= seconds; second++)
{
	Host.Run(1);
	IRDSCarControllInput input = player.GetCarInputs();
	Console.WriteLine("{0,3}s  info \"{1}\"  position {2}  lap {3}  \"{4}\"  speed {5:0.0} km/h  rpm {6:0}  gear {7}",
		second, scene.carCamera.infoText.enabled ? scene.carCamera.infoText.text : "",
		scene.statistics.positionLabel.text, scene.statistics.carLapLabel.text, scene.statistics.lapTimeLabel.text,
		input.GetCarSpeed() * 3.6f, input.GetRpms(), input.GetGearInput() - 1);
	foreach (GUIText line in scene.statistics.GetComponentsInChildren<GUIText>().Where(t => t.name.StartsWith("Driver#") && t.text != ""))
	{
		Console.WriteLine("      " + line.text.Replace("\n", " | "));
	}
}
