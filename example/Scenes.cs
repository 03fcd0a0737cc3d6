// The host's part of the game: the two scenes, built in code with the objects, names, tags and
// inspector values that the scripts look up.
using System.Linq;
using UnityEngine;

public static class Scenes
{
	// Radius of the road: the player's car, the enemies and the finish line all lie on it.
	public const float Radius = 100f;

	/// <summary>
	/// Order matters: a sku's index is the index of its player car in gc.playerObjs and of its shop
	/// car, and PlayerCar adds extra parts for indexes 5, 8, 9 and 11 (schoolbus, policecar, llama,
	/// riotpeople).
	/// </summary>
	public static readonly string[] Skus = {
		"redcar", "greencar", "blackcar", "taxi", "truck", "schoolbus",
		"redbike", "greenbike", "policecar", "llama", "skater", "riotpeople"
	};

	/// <summary>
	/// Each name becomes one AudioSource in gc.clips, in this order, so gc.clips[3] is "brake", the
	/// source BuildGame takes as defaultBrake; inserting a name before it shifts that.
	/// </summary>
	static readonly string[] clipNames = {
		"crash", "near_miss_horn", "lap", "brake", "music_1", "music_2", "music_3", "baba_horn",
		"new_high_score", "gas", "coin_count", "coin_total", "not_enough_coins", "purchase",
		"button", "switch", "menu_music"
	};

	/// <summary>
	/// Only pairs each scene name with its builder; no objects are made here.
	/// </summary>
	public static void Register ()
	{
		Engine.RegisterScene ("splash", BuildSplash);
		Engine.RegisterScene ("game", BuildGame);
	}

	/// <summary>
	/// A child is put at its parent's origin with no rotation, so any localPosition set afterwards
	/// is an offset from the parent.
	/// </summary>
	static GameObject Obj (string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject (name);
		if (parent != null) {
			g.transform.parent = parent.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localRotation = Quaternion.identity;
		}
		g.SetActive (active);
		return g;
	}

	static T Add<T> (GameObject g) where T : Component { return g.AddComponent<T> (); }

	/// <summary>
	/// Each shown object gets its own Renderer and its own material named after the object, so
	/// changing one object's material color leaves the others alone; TweenColor falls back to this
	/// material when the object has no widget.
	/// </summary>
	static GameObject Shown (string name, GameObject parent = null, bool active = true)
	{
		var g = Obj (name, parent, active);
		Add<Renderer> (g).material = new Material { name = name };
		return g;
	}

	static UILabel Label (string name, GameObject parent, string text = "", bool active = true)
	{
		var label = Add<UILabel> (Obj (name, parent, active));
		label.text = text;
		return label;
	}

	static UISprite Sprite (string name, GameObject parent, bool active = true) { return Add<UISprite> (Obj (name, parent, active)); }

	/// <summary>
	/// Gives the object a collider of the given radius: 6 for cars and the finish line, 20 for the
	/// player's sensor.
	/// </summary>
	static Collider Trigger (GameObject g, float radius)
	{
		var c = Add<Collider> (g);
		c.radius = radius;
		return c;
	}

	static void BuildSplash ()
	{
		// The splash scene is this one object: its sprite starts fully transparent (alpha 0) next
		// to an audio source and the Starter script.
		var logo = Obj ("splash_logo");
		Add<AudioSource> (logo);
		Add<UISprite> (logo).alpha = 0f;
		Add<Starter> (logo);
	}

	static void BuildGame ()
	{
		var mainCamera = Obj ("Main Camera");
		// The MainCamera tag is what Unity's Camera.main goes by.
		mainCamera.tag = "MainCamera";
		Add<Camera> (mainCamera).orthographicSize = 1f;
		Add<CameraResize> (mainCamera);

		var gcObj = Obj ("GameController");
		// The gameController's inspector fields are filled in directly below, in place of values
		// saved with a scene.
		var gc = Add<gameController> (gcObj);
		gc.analytics = Add<GoogleAnalyticsV3> (gcObj);
		Add<settings> (Obj ("settings"));
		Add<WebSettings> (Obj ("WebSettings"));
		Shown ("green_light");
		Obj ("ScreenShotPlace");

		var world = Obj ("world");
		gc.enemyRoad = Obj ("enemy_road", world);
		gc.cam = mainCamera;
		gc.m = new Material { name = "road" };
		// Built inactive, unlike riot_torch and the mekan objects.
		gc.kids = Shown ("kids", world, false);
		gc.riotTorch = Shown ("riot_torch", world);
		gc.mekans = Enumerable.Range (0, 3).Select (i => Shown ("mekan_" + i, world)).ToArray ();
		var finish = Obj ("finish_line", world);
		finish.tag = "line";
		// The line lies on the road circle, Radius units out along x, with tag "line" and a radius
		// 6 trigger.
		finish.transform.position = new Vector3 (Radius, 0, 0);
		Trigger (finish, 6f);

		var audio = Obj ("audio");
		gc.clips = clipNames.Select (n => Add<AudioSource> (Obj (n, audio))).ToArray ();
		gc.defaultBrake = gc.clips[3];

		// One player object per sku, built in Skus order; only index 0 is active, and PlayerObject
		// starts as that redcar.
		gc.playerObjs = Enumerable.Range (0, Skus.Length).Select (i => PlayerCar (i, world, gc)).ToArray ();
		gc.PlayerObject = gc.playerObjs[0];
		// Six ordinary enemies and six police enemies, built the same way and differing only in
		// name.
		gc.enemyCarObjects = Enumerable.Range (0, 6).Select (i => EnemyCar ("enemy_" + i, world)).ToArray ();
		gc.enemyPoliceCars = Enumerable.Range (0, 6).Select (i => EnemyCar ("police_" + i, world)).ToArray ();
		// Both lists rise; the first has one entry per enemy slot, six in all.
		gc.enemySpawnRounds = new[] { 3, 5, 8, 12, 17, 23 };
		gc.coinComboIncreaseRounds = new[] { 2, 4, 8, 16 };

		BuildUi (gc);
	}

	static GameObject PlayerCar (int index, GameObject world, gameController gc)
	{
		// Only player_redcar (index 0) starts active; the other eleven are built inactive.
		var p = Obj ("player_" + Skus[index], world, index == 0);
		Add<playerSpin> (p);
		var carParent = Obj ("carParent", p);
		// Moves the car, its sensor and everything under them Radius units out along local z from
		// the root that carries playerSpin, so they sit on the road.
		carParent.transform.localPosition = new Vector3 (0, 0, Radius);
		var car = Shown ("car", carParent);
		Trigger (car, 6f);
		// The car's trigger of radius 6 keeps collisionDetection at its default crash setting.
		Add<collisionDetection> (car);
		Add<ParticleSystem> (Obj ("DUMAN", car));
		// FREN starts inactive; DUMAN is active from the start.
		Add<TrailRenderer> (Obj ("FREN", car, false));
		Shown ("red_light", car);
		if (index == 9) Add<Animator> (Obj ("llama", car));
		var sensor = Obj ("sensor", carParent);
		Trigger (sensor, 20f);
		// The sensor's wider trigger of radius 20 uses the same script with crash set to false.
		Add<collisionDetection> (sensor).crash = false;
		Add<ParticleSystem> (Obj ("explosion", p));
		Obj ("Point light", p);
		Shown ("isik", p);
		Shown ("player_car_ex", p, false);
		// Brake sounds go to schoolbus, llama and riotpeople; gas sounds go to those three and
		// policecar.
		if (index == 5 || index == 9 || index == 11) Add<AudioSource> (Obj ("brakeSound", p));
		if (index == 5 || index == 8 || index == 9 || index == 11) Add<AudioSource> (Obj ("gasSound", p));
		if (index == 8) {
			// Only the policecar gets these two lamps, whose lights become gc.policeLights in the
			// order red, blue.
			gc.policeLights = new[] { "police_light_red", "police_light_blue" }.Select (n => {
				var lamp = Shown (n, car);
				// Each lamp starts with its renderer off and playOnStart false.
				lamp.renderer.enabled = false;
				var light = Add<PoliceCarLight> (lamp);
				light.interval = 0.5f;
				light.playOnStart = false;
				// Both lamps share the 0.5 interval; blue's delay of 0.25 is half of it, red's is
				// 0.
				light.delay = n.EndsWith ("red") ? 0f : 0.25f;
				return light;
			}).ToArray ();
		}
		return p;
	}

	static GameObject EnemyCar (string name, GameObject world)
	{
		var e = Obj (name, world);
		Add<enemySpin> (e);
		// The enemy's visible car starts inactive, tagged "enemy", Radius units out along z like
		// the player's car, with a radius 6 trigger.
		var car2 = Shown ("car2", e, false);
		car2.tag = "enemy";
		car2.transform.localPosition = new Vector3 (0, 0, Radius);
		Trigger (car2, 6f);
		Shown ("child", Shown ("isik", car2));
		Shown ("shadow_plane", car2);
		return e;
	}

	static void BuildUi (gameController gc)
	{
		// Everything hangs under UI Root except UIController, the two bonus enablers, ShareCamera,
		// ShopCamera, shop_light and ambient_light, which are top-level.
		var root = Obj ("UI Root");
		// NGUI's UI camera, through which the widgets are seen.
		var uiCamera = Add<Camera> (Obj ("UI Camera", root));
		uiCamera.orthographicSize = 1f;
		var ui = Add<UIController> (Obj ("UIController"));

		// bars, score and play screens
		ui.barTop = Sprite ("bar_top", root).gameObject;
		// The bars sit 300 units above and below the root's origin.
		ui.barTop.transform.localPosition = new Vector3 (0, 300, 0);
		ui.barDown = Sprite ("bar_bottom", root).gameObject;
		ui.barDown.transform.localPosition = new Vector3 (0, -300, 0);
		ui.blackBg = Sprite ("black_bg", root).gameObject;
		ui.playingObj = Obj ("playing", root, false);
		// gc.scoreLbl and ui.scoreObj are the same in-play label; ui.scoreLbl, set further down,
		// is the separate dead_score label.
		gc.scoreLbl = Label ("score", ui.playingObj, "0");
		ui.scoreObj = gc.scoreLbl.gameObject;
		gc.score_effect = Label ("score_effect", ui.playingObj);
		gc.hsLbl = Label ("high_score", ui.playingObj, "0");
		var runCoins = Obj ("run_coins_panel", ui.playingObj, false);
		gc.currCoinLabels = new[] { Label ("run_coins", runCoins, "0") };
		gc.wonCoin = Label ("won_coin", ui.playingObj, "", false).gameObject;
		gc.wonCoinIcon = Shown ("won_coin_icon", ui.playingObj);
		// gc and ui hold the same object, which starts inactive.
		gc.brakeGasButtons = ui.brakeGasBtns = Obj ("brake_gas_buttons", root, false);
		ui.pausedObjects = new[] { Label ("paused", root, "PAUSED", false).gameObject };

		// main menu
		ui.mainMenuObjects = ui.mainMenu = Obj ("main_menu", root);
		var menu = ui.mainMenu;
		gc.hsLblMenu = Label ("high_score_menu", menu, "0");
		// Each array is the pair [menu version, dead-screen version].
		ui.volumeOn = new[] { Sprite ("volume_on", menu), Sprite ("volume_on_dead", menu) };
		ui.volumeOff = new[] { Sprite ("volume_off", menu), Sprite ("volume_off_dead", menu) };
		ui.vibrationOn = new[] { Sprite ("vibration_on", menu), Sprite ("vibration_on_dead", menu) };
		ui.vibrationOff = new[] { Sprite ("vibration_off", menu), Sprite ("vibration_off_dead", menu) };
		var loginMenu = Obj ("login_menu", menu);
		var loginDead = Obj ("login_dead", menu);
		// Both name labels sit under inactive parents; the order [menu, dead] matches
		// gc.loginBtns.
		gc.usernames = new[] { Label ("username_menu", Obj ("user_menu", menu, false)), Label ("username_dead", Obj ("user_dead", menu, false)) };
		gc.loginBtns = new[] { loginMenu, loginDead };
		// Kept for gc.coinLabels, where it becomes entry 0.
		var menuCoins = Label ("total_coins_menu", menu, "0");
		ui.rateBonus = Obj ("rate_bonus_button", menu, false);
		ui.shareBonus = Obj ("share_bonus_button", menu, false);
		// The enabler scripts are top-level objects that only point at the inactive bonus buttons.
		Add<ratingBonusEnable> (Obj ("ratingBonusEnable")).obj = ui.rateBonus;
		Add<shareBonusEnable> (Obj ("shareBonusEnable")).obj = ui.shareBonus;
		var menuCar = Shown ("menu_car", menu);
		var carMove = Add<UiCarMove> (menuCar);
		carMove.spawnPos = Obj ("menu_car_spawn", menu).transform;
		// Spawn and finish are 800 units left and right of the menu's origin, and the car starts
		// at spawn.
		carMove.spawnPos.localPosition = new Vector3 (-800, 0, 0);
		carMove.finishPos = Obj ("menu_car_finish", menu).transform;
		carMove.finishPos.localPosition = new Vector3 (800, 0, 0);
		menuCar.transform.localPosition = carMove.spawnPos.localPosition;
		var hint = Sprite ("play_hint", menu).gameObject;
		// Begin resets style to Once, so PingPong has to be set afterwards; the sprite's alpha
		// starts at 1 (white), so it fades 1 → 0.3 over one second and then back, repeating.
		TweenAlpha.Begin (hint, 1f, 0.3f).style = UITweener.Style.PingPong;
		Add<tweenenabler> (hint);

		// start ad
		var entrance = Obj ("EntranceAd", root);
		// At scale zero the ad is not seen until its scale is raised.
		entrance.transform.localScale = Vector3.zero;
		Add<EntranceAd> (entrance).t = Add<UITexture> (Obj ("entrance_ad_image", entrance, false));

		// language drop-down
		var ddcObj = Obj ("DropDownController", menu);
		var ddc = ui.ddc = Add<DropDownController> (ddcObj);
		// The drop-down starts showing "EN", with only the EN and TR labels in its box.
		ddc.selectedLbl = Label ("selected_language", ddcObj, "EN");
		ddc.closeBg = Sprite ("language_close_bg", ddcObj, false).gameObject;
		ddc.dropDownBox = Obj ("language_box", ddcObj, false);
		Label ("EN", ddc.dropDownBox, "EN");
		Label ("TR", ddc.dropDownBox, "TR");

		// dead screen
		var dead = Obj ("dead_panel", root, false);
		// The dead screen's objects list is just this panel.
		ui.deadObjects = new[] { dead };
		ui.scoreLbl = Label ("dead_score", dead, "0");
		gc.hsLblDead = Label ("high_score_dead", dead, "0");
		ui.deadAd = Add<UITexture> (Obj ("dead_ad", dead, false));
		ui.newHsEffect = Sprite ("new_high_score", root, false).gameObject;
		ui.coinDeadCurrent = Obj ("dead_run_coins_box", dead, false);
		ui.deadCurrCoinLbl = Label ("dead_run_coins", ui.coinDeadCurrent, "0");
		// starting_coin is active, but its parent is built inactive, so it stays hidden with it.
		ui.startingCoin = Obj ("starting_coin", Obj ("starting_coin_parent", dead, false)).transform;
		ui.targetCoin = Obj ("target_coin", dead).transform;
		// The target coin sits at (-500, 300) in the dead panel's frame.
		ui.targetCoin.localPosition = new Vector3 (-500, 300, 0);
		// Entry 0 is the menu's total, entry 1 the dead screen's.
		gc.coinLabels = new[] { menuCoins, Label ("total_coins_dead", dead, "0") };
		var coin = Obj ("flying_coin", root, false);
		// The inactive flying coin, tagged "flyingCoin" and with a 0.5 second
		// coinEffectController, is what ui.flyCoinPrefab points to.
		coin.tag = "flyingCoin";
		Add<UISprite> (coin);
		Add<coinEffectController> (coin).duration = 0.5f;
		ui.flyCoinPrefab = coin;
		gc.ratePopup = Obj ("rate_popup", root, false);
		// Like EntranceAd and the settings panel, the popup starts at scale zero.
		gc.ratePopup.transform.localScale = Vector3.zero;

		// screenshot and share
		var shareCam = Obj ("ShareCamera");
		// The share camera draws into a 256x256 texture with a 24-bit depth buffer; resWidth and
		// resHeight are set to the same 256.
		Add<Camera> (shareCam).targetTexture = new RenderTexture (256, 256, 24);
		ui.shareSs = Add<ShareScreenshot> (shareCam);
		ui.shareSs.resWidth = ui.shareSs.resHeight = 256;
		ui.shareSs.target = Add<UITexture> (Obj ("screenshot", Obj ("screenshot_frame", dead)));
		ui.shareSs.bg = Add<UI2DSprite> (Obj ("screenshot_bg", dead));
		ui.shareSs.shareBtn = Obj ("share_button", dead, false);

		// shop
		ui.shopPanel = Obj ("shop_panel", root, false);
		// The shop panel waits 850 units above the root.
		ui.shopPanel.transform.localPosition = Vector3.up * 850;
		ui.shopCars = Obj ("shop_cars", ui.shopPanel);
		ui.empty = Obj ("empty", root);
		// shop_light has no parent and starts inactive.
		ui.shopLight = Obj ("shop_light", null, false);
		ui.ambientLight = Obj ("ambient_light");
		ui.buyNow = Obj ("buy_now", ui.shopPanel, false);
		ui.priceLbl = Label ("price", ui.buyNow);
		ui.marketPriceLbl = Label ("market_price", ui.buyNow);
		ui.playNow = Obj ("play_now", ui.shopPanel, false);
		ui.dblCoinObj = Obj ("double_coins", ui.shopPanel, false);
		ui.adRemover = Obj ("ad_remover", ui.shopPanel, false);
		ui.coinLbl = Label ("shop_coins", ui.shopPanel, "0");
		ui.shopCoinLbl = ui.coinLbl.gameObject;
		ui.coinLoseEffect = Label ("coin_lose_effect", ui.shopPanel);
		// Shop cars are 400 apart along x in Skus order, so riotpeople (index 11) stands at x =
		// 4400.
		ui.shopCarObjects = Skus.Select ((sku, i) => {
			var car = Shown (sku, ui.shopCars);
			car.transform.localPosition = new Vector3 (i * 400, 0, 0);
			return car;
		}).ToArray ();
		// The three men hang under shopCarObjects[11], the riotpeople car.
		ui.men = Enumerable.Range (0, 3).Select (i => Shown ("man_" + i, ui.shopCarObjects[11])).ToArray ();
		ui.lockedMaterial = new Material { name = "locked" };
		ui.unlockedMaterial = new Material { name = "unlocked" };
		// Price is index times 250: redcar 0, greencar 250, riotpeople 2750.
		ui.prices = Enumerable.Range (0, 12).Select (i => i * 250).ToArray ();
		// Index 0 gives "$0.99" and index 11 gives "$11.99"; the invariant culture keeps the
		// decimal point a dot.
		ui.marketPrices = Enumerable.Range (0, 12).Select (i => "$" + (i + 0.99f).ToString ("F2", System.Globalization.CultureInfo.InvariantCulture)).ToArray ();
		// Double coins are 1 only for indexes 10 and 11 (skater, riotpeople); ad removers are 1
		// for indexes 8 to 11.
		ui.doubleCoins = Enumerable.Range (0, 12).Select (i => i >= 10 ? 1 : 0).ToArray ();
		ui.adRemovers = Enumerable.Range (0, 12).Select (i => i > 7 ? 1 : 0).ToArray ();
		var shopCamera = Obj ("ShopCamera");
		Add<Camera> (shopCamera);
		var viewport = Add<UIViewport> (shopCamera);
		viewport.sourceCamera = uiCamera;
		// The corners stand in the panel's own frame, where they are once the panel slides in.
		viewport.topLeft = Obj ("shop_view_top_left", ui.shopPanel).transform;
		// The corners span 16/9 by 1 in the panel's units, the 16:9 shape of the default 1280x720
		// screen.
		viewport.topLeft.localPosition = new Vector3 (-8f / 9f, 0.5f, 0);
		viewport.bottomRight = Obj ("shop_view_bottom_right", ui.shopPanel).transform;
		viewport.bottomRight.localPosition = new Vector3 (8f / 9f, -0.5f, 0);

		// settings panel
		ui.settingsPanel = Obj ("settings_panel", root, false);
		// Starts at scale zero and inactive, with its three switch objects inside.
		ui.settingsPanel.transform.localScale = Vector3.zero;
		ui.vibrBox = Obj ("vibration_switch", ui.settingsPanel);
		ui.volBox = Obj ("volume_switch", ui.settingsPanel);
		ui.shadowBox = Obj ("shadows_switch", ui.settingsPanel);
		ui.settingsBg = Sprite ("settings_bg", root, false).gameObject;
	}
}
