/*
 * Starts from the splash level and checks that its logo fades in and its sound plays, then that
 * the game level loads with its GameController.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashPlaysItsSoundFadesAndLoadsTheGame ()
	{
		string output = Game.Start (level: "splash");
		var logo = Game.Get<UISprite> ("splash_logo");
		Game.Do ("wait 2");
		Assert.Equal (1f, logo.alpha, 2);
		Game.Do ("wait 4.5");
		Assert.Contains ("[audio] play splash_logo", output);
		Assert.Equal ("game", Engine.loadedLevel);
		Assert.NotNull (GameObject.Find ("GameController"));
	}
}
