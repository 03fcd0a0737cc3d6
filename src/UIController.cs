/*
 * Runs the game's menus, in-game bars, car shop and settings panel, and moves the end-of-run score
 * into the coin total. Start sets a static instance so other classes can call the static members,
 * so Start must run before any of them. Each frame, Update routes the Cancel button to whichever
 * screen is open; while the shop is open it also drags the car row and snaps it to a slot. That
 * snap sets shopIndex, which scaleUp, buyCar, buyCarFromMarket and chooseCar all read. Coroutines
 * time the transitions and clear receivingInput while they run, and ownership and claimed bonuses
 * are stored as PlayerPrefs keys.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class UIController : MonoBehaviour
{

	#region Inspector Variables

	public GameObject barDown, barTop, blackBg, mainMenuObjects, mainMenu, scoreObj, playingObj;

	public GameObject[] pausedObjects, deadObjects;

	public UILabel scoreLbl;

	public UISprite[] volumeOn, volumeOff, vibrationOn, vibrationOff;

	public UITexture deadAd;

	public GameObject newHsEffect;

	public GameObject shopPanel, shopCars, empty, shopLight, ambientLight;

	/// <summary>
	/// Becomes true only after the open slide ends (disableMenuObjects) and false when disableShop
	/// runs; Update drags the row and Cancel closes the shop only while it is true.
	/// </summary>
	public bool shopState;

	/// <summary>
	/// Divides the per-frame touch delta when dragging the car row, so a larger value moves the row
	/// less per pixel.
	/// </summary>
	public float slideSensivity = 24f;

	/// <summary>
	/// The last snap tween on the car row; callers set worldSpace and easing on it after Begin.
	/// </summary>
	private TweenPosition tp;

	public GameObject buyNow, playNow;

	public GameObject[] shopCarObjects;

	public GameObject[] men;

	/// <summary>
	/// Slot of the centered shop car, written by findNearestPos; slot i rests at local x = i *
	/// -400.
	/// </summary>
	public int shopIndex;

	public Material lockedMaterial, unlockedMaterial;

	/// <summary>
	/// Cleared while a panel slides or coins transfer; Update, openShop, closeShop, openMainMenu
	/// and restartGame do nothing while it is false.
	/// </summary>
	public bool receivingInput = true;

	/// <summary>
	/// Resting scale of each shop car, captured in Start so scaleUp can return unselected cars to
	/// it.
	/// </summary>
	private Vector3[] carScales;

	private Vector3[] carPositions;

	public ShareScreenshot shareSs;

	private bool admobEnabled;

	/// <summary>
	/// Per-slot data indexed like shopCarObjects: coin price, a 1 flag for double coins, and a 1
	/// flag for cars that also remove ads.
	/// </summary>
	public int[] prices, doubleCoins, adRemovers;

	/// <summary>
	/// Store price text per slot, filled in by billingSupportedEvent.
	/// </summary>
	public string[] marketPrices;

	public GameObject dblCoinObj, adRemover;

	public UILabel priceLbl, marketPriceLbl;

	public UILabel coinLbl;

	public GameObject shopCoinLbl;

	public UILabel coinLoseEffect;

	/// <summary>
	/// Coin balance; reloaded from ObscuredPrefs in Start, openShop and bonus grants, and written
	/// out through gameController.updateTotalCoins.
	/// </summary>
	private ObscuredInt totalCoins;

	/// <summary>
	/// Counts finished runs; flyCoins shows an interstitial whenever it is a multiple of
	/// interstital_frequency.
	/// </summary>
	private int adCount;

	/// <summary>
	/// Set by goRating while the rating bonus is unclaimed; OnApplicationPause pays the bonus on
	/// the next resume.
	/// </summary>
	private bool wentRating;

	public GameObject rateBonus, shareBonus;

	public GameObject flyCoinPrefab;

	public Transform targetCoin, startingCoin;

	public UILabel deadCurrCoinLbl;

	public GameObject coinDeadCurrent;

	/// <summary>
	/// Touch start and end positions in screen pixels, compared in Update to tell a swipe from a
	/// tap.
	/// </summary>
	private Vector2 spos, cpos;

	/// <summary>
	/// Minimum horizontal travel for a swipe, 5% of screen width; on a 1080 pixel screen that is 54
	/// pixels.
	/// </summary>
	private float slideSize;

	/// <summary>
	/// Original shop coin label color, restored by coinNotEnough after the red flash.
	/// </summary>
	private Color tempC;

	public GameObject settingsPanel;

	public bool settingsState;

	public GameObject vibrBox, volBox, shadowBox, settingsBg;

	public GameObject brakeGasBtns;

	public DropDownController ddc;

	#endregion

	#region Private Variables

	private gameController gc;

	/// <summary>
	/// Resting local y of the top and bottom bars, captured in Start as the targets hideBars
	/// returns to.
	/// </summary>
	private float startTopY, startDownY, currTopY, currDownY;

	private bool paused, deadScreen;

	/// <summary>
	/// Shared by showBars and hideBars, which change only its alpha to fade the score label.
	/// </summary>
	private Color scoreColor;

	private bool menuState = true;

	/// <summary>
	/// Set in Start; every static member reaches the scene's controller through it.
	/// </summary>
	private static UIController ins;

	private string admobAndroidBanner, admobIosBanner, admobAndroidInterstatial, admobIosInterstatial;

	/// <summary>
	/// Copied from settings only when ads are enabled, and flyCoins reads it only in that case.
	/// </summary>
	private int interstital_frequency;

	private int playingClipIndex;

	private string inAppKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	#endregion

	#region Localization Variables

	private string defaultLang;

	#endregion

	#region Mono Methods

	/// <summary>
	/// Registers a listener that freezes time and audio while an interstitial shows and restores
	/// both on hide, then starts the ad SDK.
	/// </summary>
	void Awake(){
		HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag) {
			if (adState.Equals("show")){
				AudioListener.pause = true;
				// A time scale of 0 also stalls WaitForSeconds in running coroutines, such as the
				// end of flyCoins, until the ad hides.
				Time.timeScale = 0F;
			}
			if (adState.Equals("hide")){
				AudioListener.pause = false;
										Time.timeScale = 1F;
			}
		};
		HZInterstitialAd.setDisplayListener( listener );
		HeyzapAds.start( "YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS );

	}

	// Use this for initialization
	private void Start () {
		// A stored lang value wins; otherwise the system language's enum name is used.
		defaultLang = PlayerPrefs.GetString("lang", Application.systemLanguage.ToString());
		Localization.language = defaultLang;
		tempC = shopCoinLbl.GetComponent<UILabel>().color;
		slideSize = Screen.width * 0.05F;
		spos = Vector2.one;

		PlayerPrefs.SetInt ("redcar", 1);
		// Loads the balance before anything reads totalCoins.
		totalCoins = ObscuredPrefs.GetInt ("totalCoins");
		// Sized for 12, so shopCarObjects may hold at most 12 entries for the loop below.
		carScales = new Vector3[12];
		carPositions = new Vector3[12];
		gc = GameObject.Find ("GameController").GetComponent<gameController> ();
		// ins has to be set before startAdmob, which reads and writes through it.
		ins = this;
		scoreColor = scoreObj.GetComponent<UILabel> ().color;
		startAdmob ();
		IAP.init (inAppKey);

		GoogleIAB.setAutoVerifySignatures(true);
		FacebookCombo.init ();
		startTopY = barTop.transform.localPosition.y;
		startDownY = barDown.transform.localPosition.y;
		// Toggle knobs sit at x +30 for on and -30 for off, the same spots the enable and disable
		// helpers tween to.
		if (settings.vibration == 1){
			vibrBox.transform.localPosition = Vector3.right * 30;
		} else {
			vibrBox.transform.localPosition = Vector3.left * 30;
		}
		if (settings.volume == 1){
			volBox.transform.localPosition = Vector3.right * 30;
		} else {
			volBox.transform.localPosition = Vector3.left * 30;
		}
		// Shadows on uses quality level 1 and off uses level 0, as in enableShadows and
		// disableShadows.
		if (settings.shadows == 1){
			shadowBox.transform.localPosition = Vector3.right * 30;
			QualitySettings.SetQualityLevel(1);
		} else {
			shadowBox.transform.localPosition = Vector3.left * 30;
			QualitySettings.SetQualityLevel(0);
		}
		restoreShopCars ();
		// Read once, before scaleUp first moves the cars, so these hold the resting layout.
		for (int i = 0; i < shopCarObjects.Length; i++) {
			carScales[i] = shopCarObjects[i].transform.localScale;
			carPositions[i] = shopCarObjects[i].transform.localPosition;
		}
		// Bonus badges show until OnApplicationPause stores the claimed-bonus keys.
		if (!PlayerPrefs.HasKey("ratedBonus")){
			rateBonus.SetActive(true);
		}
		if (!PlayerPrefs.HasKey("shared")){
			shareBonus.SetActive(true);
		}
		tp = TweenPosition.Begin (empty, 0, empty.transform.position);
	}

	/// <summary>
	/// Bought ad removal destroys the banner and turns ads off; otherwise settings.admob_enabled
	/// decides. Unit ids and frequency are copied only when ads end up enabled.
	/// </summary>
	public static void startAdmob (){
		if (settings.adsRemoved == 1) {
			HZBannerAd.destroy ();
			ins.admobEnabled = false;
		} else {
			if (settings.admob_enabled == 1) {
				ins.admobEnabled = true;
			} else {
				ins.admobEnabled = false;
			}
		}
		if (ins.admobEnabled) {
			ins.admobAndroidBanner = settings.admob_android_banner_id;
			ins.admobIosBanner = settings.admob_ios_banner_id;
			ins.admobAndroidInterstatial = settings.interstital_android_id;
			ins.admobIosInterstatial = settings.interstital_ios_id;
			ins.interstital_frequency = settings.interstital_frequency;
		}	
	}

	/// <summary>
	/// Subscribes four billing handlers; OnDisable removes the same four, so a disabled controller
	/// gets no billing callbacks.
	/// </summary>
	void OnEnable (){
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
	}

	void OnDisable (){
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
	}

	#region In-App Purchase Billing Events
	
	/// <summary>
	/// Once billing is available, requests the listed products and stores each returned price
	/// string in marketPrices at the slot whose shop object is named after the product id.
	/// </summary>
	void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );

		// Product ids match the shop objects' names, which findShopIndex and the PlayerPrefs
		// ownership keys also use.
		string[] skus = {"greencar", "blackcar", "taxi", "truck", "schoolbus", "redbike", "greenbike", "policecar", "llama", "skater" ,"riotpeople" };
		IAP.requestProductData(skus, skus, productList =>
		                       {
			foreach(IAPProduct product in productList)
			{
				Debug.Log(product.price);
				marketPrices[findShopIndex(product.productId)] = product.price;
			}
		});

	}

	/// <summary>
	/// Linear search by GameObject name; returns the first match, or -1 when no shop object has
	/// that name.
	/// </summary>
	private int findShopIndex (string name){
		int index = -1;
		for (int i = 0; i < shopCarObjects.Length; i++) {
			if (shopCarObjects[i].name == name){
				index = i;
				break;
			}
		}
		return index;
	}

	
	void billingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
	}

	/// <summary>
	/// Restores earlier purchases: remove_ads turns ads off, and any other product id is stored as
	/// an owned key, also turning ads off when adRemovers flags its slot. Materials are refreshed
	/// after each purchase.
	/// </summary>
	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log( string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );

		for (int i = 0; i < purchases.Count; i++) {
			if (purchases[i].productId == "remove_ads"){
				settings.setAdsRemoved(1);
				this.admobEnabled = false;
			}else {
				PlayerPrefs.SetInt(purchases[i].productId, 1);
				if(adRemovers[findShopIndex(purchases[i].productId)] == 1){
					settings.setAdsRemoved(1);
					this.admobEnabled = false;
					HZBannerAd.destroy();
				}
			}
			restoreShopCars();

		}
	}

	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}

	#endregion

	#region Google Billing Process Events
	
	/// <summary>
	/// Only logs; OnEnable does not subscribe it.
	/// </summary>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent" );
	}
	
	#endregion

	private void receivedAdEvent (){
	}
	
	private void failedToReceiveAdEvent (string error){
		Debug.Log("failedToReceiveAdEvent: " + error);
	}
	
	// Interstitial callbacks
	
	private void interstitialReceivedAdEvent(){
		Debug.Log("interstitialReceivedAdEvent");
	}
	
	private void interstitialFailedToReceiveAdEvent( string error ){
		Debug.Log("interstitialFailedToReceiveAdEvent: " + error);
	}
	/// <summary>
	/// Reads input only while receivingInput is true: Cancel acts on the open screen, and in the
	/// shop the first touch drags the car row and snaps it on release.
	/// </summary>
	void Update () {

		if (receivingInput) {
			if (Input.GetButtonUp("Cancel"))
				
			{
				// The first matching state wins, so an open settings panel closes before the shop,
				// and the shop before the menu.
				if (settingsState){
					closeSettings();
				}else if (shopState){
					closeShop();
				} else if (menuState) {
					// On the main menu, Cancel ends the process on Android and does nothing
					// elsewhere.
					if (Application.platform == RuntimePlatform.Android){
						Process.GetCurrentProcess().Kill();
					}
				} else if (deadScreen) {
					openMainMenu();		
				} else if (paused) {
					resumeGame();		
				} else {
					// Any other state is treated as live play; pauseGame itself ignores the call
					// after death.
					pauseGame();
				}
				
			}
			if (shopState) {
				if (Input.touchCount > 0){
					Touch touch = Input.GetTouch(0);
					// Frame-rate-corrected drag for this frame; see FixedTouchDelta.
					Vector2 delta = FixedTouchDelta(touch);
					// Dragging is allowed only while local x is between -4500 and 100, a 100-unit
					// margin around the 0 to -4400 range findNearestPos snaps to.
					if (shopCars.transform.localPosition.x > -4500F ) {
						if (shopCars.transform.localPosition.x < 100F ) {
							// With the default sensitivity of 24, a 48 pixel drag moves the row 2
							// units.
							shopCars.transform.position += Vector3.right * delta.x / slideSensivity;
							// More than 100 units from the current slot's x (shopIndex * -400)
							// hides the buy and play buttons until scaleUp picks a slot.
							if (shopCars.transform.localPosition.x < shopIndex*-400 - 100|| shopCars.transform.localPosition.x > shopIndex*-400 + 100){
								buyNow.SetActive(false);
								playNow.SetActive(false);
							} 
						}
					}
					// spos keeps its previous value when no Began phase was seen.
					if (touch.phase == TouchPhase.Began) {
						spos = touch.position;
					} else if (touch.phase == TouchPhase.Ended){
						cpos = touch.position;
						float v = cpos.x - spos.x;
						// Move position left
						if (v > slideSize) {
							// A rightward swipe longer than slideSize adds 400, stepping one slot
							// toward slot 0.
							tp = TweenPosition.Begin(shopCars, 0.2F, Vector3.right * findNearestPos(shopCars.transform.localPosition.x + 400F));
						}

						//Move position right
						else if (v < slideSize * -1F) {
							// A leftward swipe steps one slot toward the last car.
							tp = TweenPosition.Begin(shopCars, 0.2F, Vector3.right * findNearestPos(shopCars.transform.localPosition.x - 400F));
						}
				
						else if (cpos.x > Screen.width / 2 + Screen.width / 4) {
							// A short touch released in the right quarter also steps forward; on a
							// 1080 wide screen that means x > 810 (540 + 270, integer division).
							tp = TweenPosition.Begin(shopCars, 0.2F, Vector3.right * findNearestPos(shopCars.transform.localPosition.x - 400F));
						}
						else if (cpos.x < Screen.width / 2 - Screen.width / 4) {
							tp = TweenPosition.Begin(shopCars, 0.2F, Vector3.right * findNearestPos(shopCars.transform.localPosition.x + 400F));
						}
						else {
							// A short touch in the middle half only snaps to the nearest slot.
							tp = TweenPosition.Begin(shopCars, 0.2F, Vector3.right * findNearestPos(shopCars.transform.localPosition.x));

						}
						// Local space, so the target is the row's local x rather than its world
						// position.
						tp.worldSpace = false;
						tp.method = UITweener.Method.EaseOut;
						// findNearestPos has already updated shopIndex, so scaleUp highlights the
						// new slot.
						StartCoroutine(scaleUp());

				
					}}}}


	}

	/// <summary>
	/// Returns every other car to its resting scale and position, then enlarges the selected car
	/// 1.3 times and lifts it 20 units, all over 0.2 s.
	/// </summary>
	IEnumerator scaleUp () {
		for (int i = 0; i < shopCarObjects.Length; i++) {
			if (i != shopIndex) {
				TweenScale.Begin(shopCarObjects[i], 0.2F, carScales[i]);
				TweenPosition.Begin(shopCarObjects[i], 0.2F, carPositions[i]).worldSpace = false;
			}
		}
		TweenScale.Begin(shopCarObjects[shopIndex], 0.2F, carScales[shopIndex] * 1.3F);
		TweenPosition.Begin(shopCarObjects[shopIndex], 0.2F, new Vector3(carPositions[shopIndex].x, carPositions[shopIndex].y + 20,carPositions[shopIndex].z )).worldSpace = false;

		// The buttons appear 0.15 s in, near the end of the 0.2 s tween.
		yield return new WaitForSeconds(0.15F);
		// Slot 0 counts as owned without a key; an unowned car shows its coin price, its store
		// price and, if flagged, the ad-removal badge.
		if (!PlayerPrefs.HasKey (shopCarObjects [shopIndex].name) && shopIndex != 0) {
			priceLbl.text = prices [shopIndex].ToString ();
			marketPriceLbl.text = marketPrices [shopIndex];
			buyNow.SetActive (true);
			if (adRemovers [shopIndex] == 1) {
				adRemover.SetActive(true);
			} else {
				adRemover.SetActive(false);
			}
			playNow.SetActive (false);
		} else {
			buyNow.SetActive (false);
			playNow.SetActive (true);
		}
		// The double-coin badge depends only on the slot, owned or not.
		if (doubleCoins [shopIndex] == 1) {
			dblCoinObj.SetActive (true);
		} else {
			dblCoinObj.SetActive (false);		
		}
	}

	/// <summary>
	/// Buys the selected unowned car with coins and stores ownership as a PlayerPrefs key named
	/// after the car object; a short balance runs coinNotEnough instead.
	/// </summary>
	public void buyCar () {
		if (!PlayerPrefs.HasKey (shopCarObjects [shopIndex].name)) {
			// An equal balance is enough: 500 coins buys a 500 coin car and leaves 0.
			if (totalCoins >= prices [shopIndex]) {
				PlayerPrefs.SetInt (shopCarObjects [shopIndex].name, 1);
				restoreShopCars ();
				buyNow.SetActive (false);
				playNow.SetActive (true);
				totalCoins -= prices [shopIndex];
				coinLbl.text = totalCoins.ToString ();
				gameController.updateTotalCoins (totalCoins);
				// Shows the cost, e.g. -500, as a label reset to the origin at full alpha, then
				// moved to y -80 and faded over 1 s, so it replays on each purchase.
				coinLoseEffect.text = "-" + prices [shopIndex].ToString ();
				coinLoseEffect.transform.localPosition = Vector3.zero;
				coinLoseEffect.color = new Color (coinLoseEffect.color.r, coinLoseEffect.color.g, coinLoseEffect.color.b, 1);
				TweenPosition.Begin (coinLoseEffect.gameObject, 1F, new Vector3 (coinLoseEffect.transform.localPosition.x, -80, 0));
				TweenAlpha.Begin (coinLoseEffect.gameObject, 1F, 0);
				gameController.playClip(13);
				gc.analytics.LogEvent("Purchase", shopCarObjects[shopIndex].name, "Coin", 1);
			} else {
				StartCoroutine (coinNotEnough ());
			}
		}
	}

	/// <summary>
	/// Plays clip 12, tints the shop coin label red and grows it to 1.5 times for 0.25 s, then
	/// tweens back to the saved color and normal size.
	/// </summary>
	IEnumerator coinNotEnough () {
		gameController.playClip (12);
		Color denyColor = new Color (214F / 255F, 51F / 255F, 45F / 255F, 255F / 255F);
		TweenColor.Begin (shopCoinLbl, 0.25F, denyColor);
		TweenScale.Begin (shopCoinLbl, 0.25F, Vector3.one * 1.5F);
		yield return new WaitForSeconds (0.25F);
		TweenColor.Begin (shopCoinLbl, 0.25F, tempC);
		TweenScale.Begin (shopCoinLbl, 0.25F, Vector3.one);
	}

	/// <summary>
	/// Starts a store purchase for the selected car's product id. The callback reads shopIndex when
	/// it runs, stores ownership on success and logs the result either way.
	/// </summary>
	public void buyCarFromMarket () {
		if (!PlayerPrefs.HasKey (shopCarObjects [shopIndex].name)) {
			IAP.purchaseNonconsumableProduct (shopCarObjects [shopIndex].name, (didSucceed, error) =>
			                                  {
				Debug.Log("purchasing product " + shopCarObjects[shopIndex].name + " result: " + didSucceed);
				if(didSucceed)
				{
					PlayerPrefs.SetInt (shopCarObjects [shopIndex].name, 1);
					restoreShopCars ();
					buyNow.SetActive (false);
					playNow.SetActive (true);

					// Store purchases in slots above 7 also turn ads off and destroy the banner.
					if (shopIndex > 7){
						settings.setAdsRemoved(1);
						this.admobEnabled = false;
						HZBannerAd.destroy();
					}
					gc.analytics.LogEvent("Purchase", shopCarObjects[shopIndex].name, "Success", 1);
				} else {
					gc.analytics.LogEvent("Purchase", shopCarObjects[shopIndex].name, "Fail", 1);
					Debug.Log("purchase error: " + error);
				}
				} );
		}
	}

	/// <summary>
	/// Starts at 1 because the starter car is never re-skinned. Index 11 is a group of figures, so
	/// its material is applied to each object in men instead of the slot object. Owned entries get
	/// unlockedMaterial and unowned ones get lockedMaterial.
	/// </summary>
	private void restoreShopCars () {
		// A car counts as owned when a PlayerPrefs key with its object name exists, whatever the
		// stored value.
		for (int i = 1; i < shopCarObjects.Length; i++) {
			if (PlayerPrefs.HasKey (shopCarObjects [i].name)) {
				if (i != 11) {
					shopCarObjects [i].renderer.material = unlockedMaterial;
				} else {
					for (int j = 0; j < men.Length; j++) {
						men[j].renderer.material = unlockedMaterial;
					}
				}
			}else if (i == 11) {
				for (int j = 0; j < men.Length; j++) {
					men[j].renderer.material = lockedMaterial;
				}			
			}else {
				shopCarObjects [i].renderer.material = lockedMaterial;
			}
		}
	}

	/// <summary>
	/// Scales the touch movement by frame time over touch time, so drag speed doesn't depend on how
	/// often touch events arrive. Example: frame 0.016 s and touch 0.032 s give f = 0.5. A zero,
	/// NaN or infinite ratio, e.g. from a touch deltaTime of 0, falls back to 1.
	/// </summary>
	public static Vector2 FixedTouchDelta( Touch aTouch )
	{
		float f = Time.deltaTime / aTouch.deltaTime;
		if( f == 0f  || float.IsNaN(f) || float.IsInfinity(f) )
			f = 1f;
		return aTouch.deltaPosition * f;
	}

	/// <summary>
	/// Snaps a row x to the nearest multiple of -400 and sets shopIndex as a side effect; positive
	/// x clamps to slot 0, and x past the last slot clamps to it at -4400.
	/// </summary>
	private float findNearestPos (float x) {
		if (x > 0) {
									shopIndex = 0;
			return 0;			
		} else if (x < (shopCarObjects.Length - 1)*-400){
			shopIndex = shopCarObjects.Length - 1;
			return -4400;		
		} else {
			// The C# remainder keeps the sign of x, so r is zero or negative here; -950 % 400 is
			// -150.
			float r = x%400;
			float finalX;
			// Within 200 of the slot nearer 0 it rounds that way, so -950 becomes -800; otherwise
			// it rounds away, so -1130 (r = -330) becomes -1200.
			if (Mathf.Abs(r) < 200F) {
				finalX = x - r;
			} else {
				finalX = x - r - 400F;
			}
			// The cast applies to finalX before the division, so -1200 gives -3, and Abs turns
			// that into slot 3.
			shopIndex = (int) finalX/400;
			shopIndex = Mathf.Abs(shopIndex);
			return finalX;
		}
	}

	/// <summary>
	/// Opens at the scroll position saved by chooseCar and snaps it, which sets shopIndex before
	/// scaleUp reads it; then reloads the balance, swaps the lights and slides the panel in.
	/// </summary>
	public void openShop (){
		if (!shopState) {
			if (receivingInput) {
				float targetX = PlayerPrefs.GetFloat ("shopCarsPos", 0);
				shopCars.transform.localPosition = Vector3.right * targetX;
				tp = TweenPosition.Begin (shopCars, 0.2F, Vector3.right * findNearestPos (shopCars.transform.localPosition.x));
				tp.worldSpace = false;
				tp.method = UITweener.Method.EaseOut;
				StartCoroutine (scaleUp ());
				totalCoins = ObscuredPrefs.GetInt ("totalCoins");
				coinLbl.text = totalCoins.ToString ();
				shopLight.SetActive (true);
				ambientLight.SetActive (false);
				shopPanel.SetActive (true);
				TweenPosition.Begin (shopPanel, 0.25F, Vector3.zero).worldSpace = false;
				StartCoroutine (disableMenuObjects ());
				gameController.playClip (14);
			}
		}
	}

	/// <summary>
	/// Blocks input during the 0.25 s slide, then marks the shop open.
	/// </summary>
	IEnumerator disableMenuObjects () {
		receivingInput = false;
		yield return new WaitForSeconds (0.25F);
		shopState = true;
		receivingInput = true;
	}

	/// <summary>
	/// Only an owned car or slot 0 can be chosen; the row x is saved so openShop reopens on this
	/// car.
	/// </summary>
	public void chooseCar () {
		if (shopState) {
			if (PlayerPrefs.HasKey (shopCarObjects [shopIndex].name) || shopIndex ==  0){
				PlayerPrefs.SetFloat ("shopCarsPos", shopCars.transform.localPosition.x);
				gameController.assignPlayer (shopIndex);
				// restartGame runs while input is still enabled; closeShop after it then blocks
				// input for its own slide.
				restartGame();
				closeShop();
				mainMenu.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Slides the panel up to y 850 and swaps the lights back; disableShop deactivates it and
	/// clears shopState 0.25 s later.
	/// </summary>
	public void closeShop () {
		if (shopState) {
			if (receivingInput) {
				ambientLight.SetActive (true);
				shopLight.SetActive (false);
				TweenPosition.Begin (shopPanel, 0.25F, Vector3.up * 850).worldSpace = false;
				StartCoroutine (disableShop ());
				gameController.playClip (14);
			}
		}
	}

	IEnumerator disableShop () {
		receivingInput = false;
		yield return new WaitForSeconds (0.25F);
		shopPanel.SetActive (false);
		receivingInput = true;	
		shopState = false;
	}

	/// <summary>
	/// Bounces the panel in and fades the backdrop over 0.4 s; input stays blocked until
	/// enableSettings runs 0.25 s later.
	/// </summary>
	public void openSettings () {
		if (!settingsState){
			settingsPanel.SetActive(true);
			settingsBg.SetActive(true);
			receivingInput = false;
			TweenScale.Begin(settingsPanel, 0.4f, Vector3.one).method = UITweener.Method.BounceIn;
			TweenAlpha.Begin(settingsBg, 0.4f, 0.6862745f);
			StartCoroutine(enableSettings());
			gameController.playClip (14);
		}
	}

	IEnumerator enableSettings () {
		yield return new WaitForSeconds(0.25F);
		settingsState = receivingInput = true;
	}

	IEnumerator disableSettings () {
		yield return new WaitForSeconds(0.25F);
		settingsPanel.SetActive(false);
		settingsBg.SetActive(false);
		settingsState = false;
		receivingInput = true;
	}

	/// <summary>
	/// Blocks input, plays the pop-and-shrink, fades the backdrop and deactivates both after 0.25
	/// s.
	/// </summary>
	public void closeSettings () {
		if (settingsState) {
			receivingInput = false;
			StartCoroutine(scaleDownSettings());
			TweenAlpha.Begin(settingsBg, 0.4f, 0);
			StartCoroutine(disableSettings());
			gameController.playClip (14);
		}
	}

	/// <summary>
	/// Grows to 1.2 times over 0.1 s, then shrinks to zero over 0.3 s.
	/// </summary>
	IEnumerator scaleDownSettings () {
		TweenScale.Begin(settingsPanel, 0.1F, Vector3.one * 1.2f).method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(0.1f);
		TweenScale.Begin(settingsPanel, 0.3f, Vector3.zero).method = UITweener.Method.EaseOut;
	}

	/// <summary>
	/// Ignored when already paused or dead. Saves the ambient clip index so resumeGame can restart
	/// it; clip 16 plays while paused.
	/// </summary>
	public void pauseGame () {

		if (!paused) {
			if (!gameController.dead) {
				gameController.gamePlaying = false;
				paused = true;
				StartCoroutine (showBars ());
				for (int i = 0; i < pausedObjects.Length; i++) {
					pausedObjects [i].SetActive (true);
				}
				settings.sm = 0;
				gameController.playClip (14);
				gameController.playClip (16);
				playingClipIndex = gameController.getPlayingAmbientClipIndex();
				gameController.stopClip (playingClipIndex);
			}
		}
	}

	/// <summary>
	/// Reverses pauseGame: hides the bars, restarts the saved ambient clip and pauses clip 16.
	/// </summary>
	public void resumeGame () {
		if (paused) {
			gameController.gamePlaying = true;
			StartCoroutine (hideBars());
			// hideBars reads paused 0.25 s later to decide whether to bring back the driving
			// buttons.
			paused = false;
			for (int i = 0; i < pausedObjects.Length; i++) {
				pausedObjects [i].SetActive (false);
			}
			settings.sm = 1;
			gameController.playClip (14);
			gameController.playClip (playingClipIndex);
			gameController.pauseClip (16);
		}
	}

	/// <summary>
	/// Clears the pause and death overlays, slides the menu up from y -700 and hides the playing
	/// HUD.
	/// </summary>
	public void openMainMenu () {
		if (receivingInput) {
			gc.analytics.LogScreen("Menu");
			menuState = true;
			deadScreen = false;
			mainMenu.SetActive (true);
			StartCoroutine (hideBars ());
			for (int i = 0; i < pausedObjects.Length; i++) {
				pausedObjects [i].SetActive (false);
			}
			for (int i = 0; i < deadObjects.Length; i++) {
				deadObjects [i].SetActive (false);
			}
			mainMenu.transform.localPosition = Vector3.down * 700;
			TweenPosition.Begin (mainMenu, 0.25F, new Vector3 (0, 0, 0)).method = UITweener.Method.EaseOut;
			// pauseGame ignores calls from here until restartGame clears paused.
			paused = true;
			playingObj.SetActive (false);
			newHsEffect.SetActive (false);
			gameController.playClip (14);
		}
	}

	/// <summary>
	/// Hides the driving buttons, has shareSs save a screenshot, shows the bars and death overlay,
	/// counts the run, and starts the coin transfer.
	/// </summary>
	public static void finishGame (int score) {

		ins.brakeGasBtns.SetActive (false);
		ins.shareSs.saveSs ();
		ins.StartCoroutine (ins.showBars ());
		for (int i = 0; i < ins.deadObjects.Length; i++) {
			ins.deadObjects [i].SetActive (true);
		}
		ins.adCount += 1;
		ins.StartCoroutine (ins.enableDeadScreen());
		ins.StartCoroutine (ins.flyCoins (score));
	}
	/// <summary>
	/// Waits 0.1 s and does nothing more.
	/// </summary>
	IEnumerator showInterstital () {
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Moves the run's score into the coin total in steps. The step is score/10 above 20, 2 for 10
	/// to 20, and 1 below 10. Example: score 45 uses a step of 4, so eleven coins carry 4 each and
	/// a last coin carries the remaining 1.
	/// </summary>
	IEnumerator flyCoins (int score) {
		// Remembers whether the dead-screen ad was showing so it can be restored after the
		// transfer.
		bool isDeadAdEnabled = deadAd.gameObject.activeInHierarchy;
		deadAd.gameObject.SetActive (false);
		coinDeadCurrent.SetActive (true);
		startingCoin.parent.gameObject.SetActive (true);
		deadCurrCoinLbl.enabled = true;
		// Input stays blocked until the last coin is added.
		receivingInput = false;
		TweenScale.Begin (coinDeadCurrent, 0.6F, Vector3.one * 1.5F).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds (0.6F);
		gameController.playClip (10);
		int temp = score;
		int decay;
		// Score 20 takes the middle case, step 2; score 21 also gets 2 (21 / 10).
		if (temp > 20) {
			decay = temp / 10;
		}else if (temp < 10){
			decay = 1;
		}else{
			decay = 2;
		}
		// The test is strict, so the last coin carries from 1 up to decay: score 15 with step 2
		// sends seven coins of 2 and a last coin of 1. Score 0 skips the loop.
		while (temp > decay) {
			GameObject g = Instantiate(flyCoinPrefab) as GameObject;
			g.transform.parent = targetCoin.parent;
			coinEffectController sc = g.GetComponent<coinEffectController>();
			sc.target = targetCoin;
			sc.startPos = startingCoin;
			g.SetActive (true);
			temp = temp - decay;
			// The label counts down at launch; the amount reaches the total half a flight later.
			deadCurrCoinLbl.text = temp.ToString();
			yield return new WaitForSeconds(sc.duration/2);
			totalCoins += decay;
			gameController.updateTotalCoins(totalCoins);
		}
		// The last coin launches with no wait, and its amount is added at once.
		GameObject h = Instantiate(flyCoinPrefab) as GameObject;
		h.transform.parent = targetCoin.parent;
		coinEffectController sc2 = h.GetComponent<coinEffectController>();
		sc2.target = targetCoin;
		sc2.startPos = startingCoin;
		h.SetActive (true);
		gameController.stopClip (10);
		gameController.playClip(11);
		totalCoins += temp;
		gameController.updateTotalCoins(totalCoins);
		deadCurrCoinLbl.enabled = false;
		startingCoin.parent.gameObject.SetActive (false);
		coinDeadCurrent.SetActive (false);
		// Collects the coins spawned so far; they are destroyed after the last coin's flight plus
		// 0.1 s.
		GameObject[] fCoins = GameObject.FindGameObjectsWithTag ("flyingCoin");
		deadAd.gameObject.SetActive (isDeadAdEnabled);
		if (admobEnabled) {
			// With a frequency of 3, every third finished run shows an interstitial.
			if (adCount % interstital_frequency == 0){
				HZInterstitialAd.show();
			}
		}
		receivingInput = true;
		yield return new WaitForSeconds(sc2.duration + 0.1f);

		for (int i = 0; i < fCoins.Length; i++) {
			DestroyImmediate(fCoins[i]);
		}
	}

	/// <summary>
	/// For the first 0.5 s, Cancel falls through to pauseGame, which ignores dead runs.
	/// </summary>
	IEnumerator enableDeadScreen () {
		yield return new WaitForSeconds (0.5F);
		deadScreen = true;
	}

	/// <summary>
	/// Hides the banner, slides both bars 175 units inward, darkens the backdrop and fades the
	/// score out over 0.5 s.
	/// </summary>
	IEnumerator showBars () {
		if (admobEnabled) {
			HZBannerAd.hide();		
		}

		barTop.SetActive (true);
		barDown.SetActive (true);
		scoreColor.a = 0;
		TweenPosition.Begin (barTop, 0.5F, new Vector3 (0, startTopY - 175, 0)).method = UITweener.Method.EaseOut;
		TweenPosition.Begin (barDown, 0.5F, new Vector3 (0, startDownY + 175, 0)).method = UITweener.Method.EaseOut;
		TweenColor.Begin (blackBg, 0.5F, new Color (0, 0, 0, 190F / 255F)).method = UITweener.Method.EaseOut;
		TweenColor.Begin (scoreObj, 0.5F, scoreColor).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds (0.25F);
		// After 0.25 s the driving buttons hide, but only if still paused or dead.
		if (paused || deadScreen) {
			brakeGasBtns.SetActive(false);
		}
	}

	/// <summary>
	/// Reverses showBars; at 0.25 s it restores the driving buttons and at 0.5 s deactivates the
	/// bars, each only in live play, then shows the bottom banner if ads are on and play runs.
	/// </summary>
	IEnumerator hideBars () {

		scoreColor.a = 1;
		TweenPosition.Begin (barTop, 0.5F, new Vector3 (0, startTopY)).method = UITweener.Method.EaseOut;
		TweenPosition.Begin (barDown, 0.5F, new Vector3 (0, startDownY, 0)).method = UITweener.Method.EaseOut;
		TweenColor.Begin (blackBg, 0.5F, new Color (0, 0, 0, 0)).method = UITweener.Method.EaseOut;
		TweenColor.Begin (scoreObj, 0.5F, scoreColor).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds (0.25F);
		if (!paused && !deadScreen && !menuState) {
			brakeGasBtns.SetActive(true);
		}
		yield return new WaitForSeconds (0.25F);
		if (!paused && !deadScreen  && !menuState){
			barTop.SetActive (false);
			barDown.SetActive (false);
		}
		if (admobEnabled) {
			if (gameController.gamePlaying) {
				HZBannerAdAndroid.show(HZBannerAd.POSITION_BOTTOM);
			}
		}
	}

	public static void setScore (int newScore) {
		ins.scoreLbl.text = newScore.ToString ();
	}

	/// <summary>
	/// Clears overlays and states, slides the menu off left and deactivates it after 0.5 s, then
	/// asks gameController for a new run.
	/// </summary>
	public void restartGame () {
		if (receivingInput) {
			newHsEffect.SetActive (false);
			playingObj.SetActive (true);
			for (int i = 0; i < deadObjects.Length; i++) {
				deadObjects [i].SetActive (false);
			}
			for (int i = 0; i < pausedObjects.Length; i++) {
				pausedObjects [i].SetActive (false);
			}
			menuState = false;
			deadScreen = false;
			TweenPosition.Begin (mainMenu, 0.5F, new Vector3 (-1450, 65, 0)).method = UITweener.Method.EaseOut;
			StartCoroutine (disableMainMenu ());
			StartCoroutine (hideBars ());
			gameController.restartNewGame ();
			paused = false;
			shareSs.reset();
		}
	}

	IEnumerator disableMainMenu () {
		yield return new WaitForSeconds (0.5F);
		mainMenu.SetActive (false);
	}

		
	/// <summary>
	/// Opens the leaderboard when signed in; otherwise it only starts sign-in.
	/// </summary>
	public void showLeaderboard () {
		gc.analytics.LogEvent("Status", "Menu Buttons", "Leaderboard", 1);
		if (PlayGameServices.isSignedIn ()) {
			PlayGameServices.showLeaderboard (gameController.ldrId);
		} else {
			gc.logIn ();
		}
	}
	
	public void showAchivements () {
		gc.analytics.LogEvent("Status", "Menu Buttons", "Achievements", 1);
		if (PlayGameServices.isSignedIn ()) {
			PlayGameServices.showAchievements ();
		} else {
			gc.logIn ();
		}
	}
	
	public void triggerVolume () {
		// Switches between 0 and 1, the values that the settings panel writes.
		settings.setVolume (1 - settings.volume);
		// Each state uses two sprites, shown or hidden together.
		if (settings.volume == 1) {
			volumeOn [0].enabled = true;
			volumeOn [1].enabled = true;
			volumeOff [0].enabled = false;
			volumeOff [1].enabled = false;
			gameController.playClip (4);
			gc.analytics.LogEvent("Status", "Menu Buttons", "Volume ON", 1);
		} else {
			volumeOn [0].enabled = false;
			volumeOn [1].enabled = false;
			volumeOff [0].enabled = true;
			volumeOff [1].enabled = true;
			// Turning sound off stops clips 4 to 6, the same clips disableVolume stops.
			gameController.stopClip (4);
			gameController.stopClip (5);
			gameController.stopClip (6);
			gc.analytics.LogEvent("Status", "Menu Buttons", "Volume OFF", 1);
		}
	}

	public void triggerVibration () {
		settings.setVibration (1 - settings.vibration);
		if (settings.vibration == 1) {
			vibrationOn [0].enabled = true;
			vibrationOn [1].enabled = true;
			vibrationOff [0].enabled = false;
			vibrationOff [1].enabled = false;	
			gc.analytics.LogEvent("Status", "Menu Buttons", "Vibration ON", 1);
		} else {
			vibrationOn [0].enabled = false;
			vibrationOn [1].enabled = false;
			vibrationOff [0].enabled = true;
			vibrationOff [1].enabled = true;
			gc.analytics.LogEvent("Status", "Menu Buttons", "Vibration OFF", 1);
		}
	}

	/// <summary>
	/// Entrance ads open only while the main menu shows.
	/// </summary>
	public static void showEntranceAd () {
		if (ins.menuState) {
			EntranceAd.openAd ();
		}
	}

	/// <summary>
	/// Uses the texture held in WebSettings; flyCoins hides this ad during the transfer and
	/// restores it afterwards.
	/// </summary>
	public static void showDeadAd () {
		ins.deadAd.gameObject.SetActive (true);
		ins.deadAd.mainTexture = WebSettings.deadTexture;
	}

	public void openDeadAd () {
		Application.OpenURL (WebSettings.deadAdUrl);
	}

	public void playBabaHorn () {
		gc.analytics.LogEvent("Status", "Menu Buttons", "The Godfather", 1);
		gameController.playClip (7);
	}

	public static void highScoreEffect () {
		ins.newHsEffect.SetActive (true);
		ins.StartCoroutine (ins.showHighScoreEffect ());
	}

	/// <summary>
	/// Starts at double size and bounces to normal over 0.5 s while fading in, holds for 1 s, then
	/// fades out over 0.2 s.
	/// </summary>
	IEnumerator showHighScoreEffect () {
		newHsEffect.transform.localScale = Vector3.one * 2F;
		TweenScale.Begin (newHsEffect, 0.5F, Vector3.one).method = UITweener.Method.BounceIn;

		TweenAlpha.Begin (newHsEffect, 0.3F, 1);
		yield return new WaitForSeconds (1);
		TweenAlpha.Begin (newHsEffect, 0.2F, 0);
	}

	/// <summary>
	/// wentRating is set only while the bonus is unclaimed, so OnApplicationPause pays it once.
	/// </summary>
	public void goRating () {
		if (!PlayerPrefs.HasKey ("ratedBonus")) {
			wentRating = true;
		}
		Application.OpenURL ("market://details?id=com.example.carloop");
		settings.setRated(1);
		closeRatePopup ();
	}

	/// <summary>
	/// Same as goRating but closes the popup through gameController with true.
	/// </summary>
	public void goRatingMenu () {
		if (!PlayerPrefs.HasKey ("ratedBonus")) {
			wentRating = true;
		}
		Application.OpenURL ("market://details?id=com.example.carloop");
		settings.setRated (1);
		gameController.closeRatePopup (true);
	}
	
	public void closeRatePopup () {
		gameController.closeRatePopup (false);
	}

	/// <summary>
	/// Going to the background pauses a running game. On return, if WebSettings allows bonuses, a
	/// pending rating bonus is paid first, otherwise a share bonus, never both on one resume.
	/// </summary>
	void OnApplicationPause (bool pause) {
		if (pause) {
			if (gameController.gamePlaying) {
				pauseGame();		
			}
		}else{
			if (WebSettings.bonusEnabled) {
				if (wentRating) {
					// Reloads the stored balance before adding, so 1000 stored becomes 1150.
					totalCoins = ObscuredPrefs.GetInt ("totalCoins");
					totalCoins += 150;
					gameController.updateTotalCoins (totalCoins);
					rateBonus.SetActive (false);
					wentRating = false;
					// The key hides the rate badge on later starts and stops goRating from setting
					// wentRating again.
					PlayerPrefs.SetInt ("ratedBonus", 1);
				} else if (shareSs.wentSharing) {
					shareSs.wentSharing = false;
					PlayerPrefs.SetInt ("shared", 1);
					totalCoins = ObscuredPrefs.GetInt ("totalCoins");
					totalCoins += 100;
					gameController.updateTotalCoins (totalCoins);
					shareBonus.SetActive (false);
				}
			}
		}
	}

	#endregion

	#region Menu Functions

	/// <summary>
	/// Reads the current setting, where 0 means off, and always plays click clip 15.
	/// </summary>
	public void triggerMenuVibration () {
		if (settings.vibration == 0) {
			enableVibration();
		} else {
			disableVibration();
		}
		gameController.playClip (15);
	}

	public void triggerMenuVolume () {
		if (settings.volume == 0) {
			enableVolume();
		} else {
			disableVolume();
		}
		gameController.playClip (15);
	}
	public void triggerMenuShadows () {
		if (settings.shadows == 0) {
			enableShadows();
		} else {
			disableShadows ();
		}
		gameController.playClip (15);
	}

	private void enableVibration () {
		settings.setVibration(1);
		TweenPosition.Begin (vibrBox, 0.1F, Vector3.right * 30);
		// Vibrates once so turning vibration on can be felt.
		Handheld.Vibrate ();
		gc.analytics.LogEvent("Status", "Menu Buttons", "Vibration ON", 1);
	}
	
	private void disableVibration () {
		settings.setVibration(0);
		TweenPosition.Begin (vibrBox, 0.1F, Vector3.left * 30);
		gc.analytics.LogEvent("Status", "Menu Buttons", "Vibration OFF", 1);
	}

	private void enableVolume() {
		settings.setVolume(1);
		TweenPosition.Begin (volBox, 0.1F, Vector3.right * 30);
		// Turning sound on plays clip 16, which disableVolume pauses.
		gameController.playClip (16);
		gc.analytics.LogEvent("Status", "Menu Buttons", "Volume ON", 1);
	}

	private void disableVolume () {
		settings.setVolume (0);
		TweenPosition.Begin (volBox, 0.1F, Vector3.left * 30);
		gameController.stopClip (4);
		gameController.stopClip (5);
		gameController.stopClip (6);
		gameController.pauseClip (16);
		gc.analytics.LogEvent("Status", "Menu Buttons", "Volume OFF", 1);
	}

	private void enableShadows() {
		settings.setShadows (1);
		TweenPosition.Begin (shadowBox, 0.1F, Vector3.right * 30);
		QualitySettings.SetQualityLevel(1);
		gc.analytics.LogEvent("Status", "Menu Buttons", "Shadows ON", 1);
	}
	
	private void disableShadows () {
		settings.setShadows (0);
		TweenPosition.Begin (shadowBox, 0.1F, Vector3.left * 30);
		QualitySettings.SetQualityLevel(0);
		gc.analytics.LogEvent("Status", "Menu Buttons", "Shadows OFF", 1);
	}

	#endregion
}
