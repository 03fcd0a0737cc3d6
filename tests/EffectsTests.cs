/*
 * Starts the game through the Game helper and checks menu effects: the menu car sliding across and
 * starting over, a reactivated widget turning its disabled tween back on, and camera sizes picked
 * from the screen's proportions and from the open shop panel.
 */
using UnityEngine;
using Xunit;

public class EffectsTests
{
	[Fact]
	public void TheMenuCarDrivesAcrossAndStartsOver ()
	{
		Game.Start ();
		var car = Game.Obj ("menu_car").transform;
		float x = car.localPosition.x;
		Game.Do ("wait 0.5");
		// Half a second moves the car 300 units, so 600 per second; three seconds in, it must lie
		// between -800 and that mark, so it has started over instead of running on.
		Assert.Equal (x + 300f, car.localPosition.x, 0);
		Game.Do ("wait 2.5");
		Assert.InRange (car.localPosition.x, -800f, x + 300f);
	}

	[Fact]
	public void EnablingAWidgetRestartsItsTweens ()
	{
		Game.Start ();
		var hint = Game.Obj ("play_hint");
		var tween = hint.GetComponent<TweenAlpha> ();
		tween.enabled = false;
		hint.SetActive (false);
		hint.SetActive (true);
		Assert.True (tween.enabled);
	}

	[Theory]
	[InlineData (1024, 768, 173f)]
	[InlineData (1280, 720, 1f)]
	public void OnlyFourToThreeScreensGetCameraSize173 (int width, int height, float size)
	{
		Game.Start (width: width, height: height);
		Assert.Equal (size, Camera.main.orthographicSize);
	}

	[Fact]
	public void TheShopCameraFitsItsOpenPanel ()
	{
		Game.Start ();
		Game.Do ("click UIController openShop", "wait 1");
		var shopCamera = Game.Get<Camera> ("ShopCamera");
		Assert.Equal (new Rect (0.25f, 0.25f, 0.5f, 0.5f).ToString (), shopCamera.rect.ToString ());
		Assert.Equal (0.5f, shopCamera.orthographicSize, 3);

		Game.Start (width: 1024, height: 768);
		Game.Do ("click UIController openShop", "wait 1");
		Rect r = Game.Get<Camera> ("ShopCamera").rect;
		Assert.True (r.x >= 0 && r.y >= 0 && r.width > 0 && r.height > 0 && r.x + r.width <= 1 && r.y + r.height <= 1, r.ToString ());
	}
}
