using System.Linq;
using UnityEngine;
using Xunit;

public class RaceSetupTests
{
	[Fact]
	public void PlacesPlayerAndAiCarsOnTheGrid()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		var cars = scene.manager.OpponentsVar;
		Assert.Equal(4, cars.Count);
		Assert.Equal(new[] { "Anna", "Bruno", "Carla", "Player" }, cars.Select(c => c.answersName).OrderBy(n => n));
		Assert.Single(cars, c => c.GetCarInputs().GetCarPilot());
		Assert.NotNull(GameObject.Find("CurrentLevelSettings"));
	}
}
