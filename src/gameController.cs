/*
 * Runs a round-based driving game from one live instance: each frame it reads touch or arrow-key
 * input to choose a target speed, eases the current speed and car tilt toward their targets, and
 * hands the speed to the active car's playerSpin script. Other scripts reach the instance through
 * static methods. increaseRound drives score, achievements, enemy spawns and coin combos, and
 * restart handles a crash, saves the high score and crash count, and schedules the end-of-game
 * flow. restartNewGame clears enemies and calls startGame, which resets per-run state and picks
 * the scene variant and enemy set from the selected car index. Saved values live in PlayerPrefs
 * and ObscuredPrefs, and sounds are played by their index in clips.
 */
using UnityEngine;
using System.Collections;

using CodeStage.AntiCheat.ObscuredTypes;

public class gameController : MonoBehaviour {
	public GameObject PlayerObject;

	public playerSpin playerSc;
	
	/// <summary>
	/// currSpeed is eased toward aimSpeed every frame, and input sets aimSpeed to brakeSpeed,
	/// minSpeed or maxSpeed.
	/// </summary>
	public float currSpeed;
	public float aimSpeed;

	/// <summary>
	/// Tilt about the car's X axis in degrees; 270 is the resting value, and the rotate coroutine
	/// briefly offsets aimRotation from it.
	/// </summary>
	private float currRotation;
	private float aimRotation;

	public GameObject enemyRoad;
	public GameObject playerCar;
	public GameObject playerCarEx;
	public GameObject[] enemyCarObjects;
	public float[] enemySpawnTimes;
	/// <summary>
	/// enemyCars is the pool spawnEnemy takes from, last element first; enemyCarsTemp only holds
	/// the remaining candidates while generateRandomCars draws.
	/// </summary>
	private ArrayList enemyCars;
	private ArrayList enemyCarsTemp;

	/// <summary>
	/// Assigned in Start, and read by every static method, so none of them can run before this
	/// component's Start.
	/// </summary>
	private static gameController instance;

	public UILabel scoreLbl;
	public UILabel score_effect;
	public UILabel hsLbl;
	public UILabel hsLblMenu;
	public UILabel hsLblDead;

	private bool hs_effect_done;

	public ParticleSystem duman;
	public TrailRenderer fren1 ;
	public GameObject brakeLamp;
	public GameObject explosionObject;

	public GameObject carLight;
	public GameObject isik;

	public Animator ator;

	public GameObject[] playerObjs;

	public GameObject cam;

	public Material m;

	public static bool dead;
	public static bool gamePlaying;

	private ObscuredInt highScore;
	private ObscuredInt roundCount;

	private Color nightColor = new Color(45f/255f, 58f/255f, 148f/255f, 0f);
	private Color dayColor = new Color(171f/255f, 171f/255f, 194f/255f, 0f);

	public float minSpeed = 2f;
	public float maxSpeed = 3.5f;
	public float brakeSpeed = 1f;

	private string FiveToursGas = "ACHIEVEMENT_ID_FIVE_TOURS_GAS";
	private string TenToursGas = "ACHIEVEMENT_ID_TEN_TOURS_GAS";
	private string ThreeToursBrake = "ACHIEVEMENT_ID_THREE_TOURS_BRAKE";
	private string SixToursBrake = "ACHIEVEMENT_ID_SIX_TOURS_BRAKE";
	private string TenToursNoTouch = "ACHIEVEMENT_ID_TEN_TOURS_NO_TOUCH";
	private string SeeThreeCars = "ACHIEVEMENT_ID_SEE_THREE_CARS";
	private string SeeFourCars = "ACHIEVEMENT_ID_SEE_FOUR_CARS";
	private string Noob = "ACHIEVEMENT_ID_NOOB";
	private string VeryNoob = "ACHIEVEMENT_ID_VERY_NOOB";
	private string Crash100Times = "ACHIEVEMENT_ID_CRASH_100_TIMES";
	private string Crash500Times = "ACHIEVEMENT_ID_CRASH_500_TIMES";
	private string FirstCrash = "ACHIEVEMENT_ID_FIRST_CRASH";

	private Vector3 tempPos;
	private Vector3 tempRota;

	/// <summary>
	/// frennable lets the brake trail start only once per braking cycle; brakeStartSpeed feeds the
	/// smoothing factor computed in Update.
	/// </summary>
	private bool frennable = true;
	private float brakeStartSpeed = 1.5f;

	private bool dayState;

	private Vector3 startPos;

	/// <summary>
	/// Streak counters for achievements: increaseRound adds one to each per round, and input resets
	/// the matching streak.
	/// </summary>
	public int roundsWithGas;
	public int roundsWithBrake;
	public int roundsWithNoTouch;
	public int crushBeforeTwo;
	public int crushBeforeThree;
	public int totalCrush;
	public int sessionTotalCrush;

	public AudioSource[] clips;

	public GoogleAnalyticsV3 analytics;

	public GameObject brakeGasButtons;

	public GameObject ratePopup;
	/// <summary>
	/// Used as a modulo divisor in waitAndRestart, so it must be nonzero.
	/// </summary>
	public int ratePopupFreq = 20;

	public float currSmooth;
	public float smoothMultiplier = 2f;

	public ObscuredInt totalCoins = 0;
	public ObscuredInt currCoins = 0;
	public int coinCombo = 1;

	public GameObject[] mekans;

	public UILabel[] coinLabels;
	public UILabel[] currCoinLabels;

	public int enemyCount;

	private int playerIndex;

	public GameObject[] enemyPoliceCars;

	public GameObject kids;

	public AudioSource defaultBrake;

	public PoliceCarLight[] policeLights;

	public GameObject riotTorch;

	public static string ldrId = "LEADERBOARD_ID";

	public UILabel[] usernames;
	public GameObject[] loginBtns;

	/// <summary>
	/// realEnemySpawnRounds is a randomly shifted copy of enemySpawnRounds, rebuilt by each
	/// startGame; increaseRound compares the round count against it and against
	/// coinComboIncreaseRounds.
	/// </summary>
	public int[] coinComboIncreaseRounds;
	public int[] enemySpawnRounds;
	public int[] realEnemySpawnRounds;

	public GameObject wonCoin;
	public GameObject wonCoinIcon;
	private UILabel wonCoinLbl;
	/// <summary>
	/// Captured once so every coin popup starts from the same local position before it tweens
	/// upward.
	/// </summary>
	private Vector3 wonCoinStartingPos;

	private AudioSource brakeSound;
	private AudioSource gasSound;

	void Start () {
		wonCoinLbl = wonCoin.GetComponent<UILabel> ();
		wonCoinStartingPos = wonCoin.transform.localPosition;

		// assign components of the current player object
		assignPlayerComponents ();

		// send analytics trackers
		analytics.StartSession();
		analytics.LogScreen("Menu");
		
		// Set before playClip at the end of Start, because playClip reads the instance.
		instance = this;
		dead = true;

		// if it is available, login to Google Play
		if (PlayerPrefs.HasKey("LoggedIn")) {
			PlayGameServices.authenticate();
		}

		// On first run, copies the high score from plain PlayerPrefs into ObscuredPrefs;
		// PlayerPrefs.GetInt returns 0 when the key is absent.
		if (!ObscuredPrefs.HasKey("hs")) {
			highScore = PlayerPrefs.GetInt("hs");
			ObscuredPrefs.SetInt("hs", highScore);
		} else {
			highScore = ObscuredPrefs.GetInt("hs");
		}

		totalCoins = ObscuredPrefs.GetInt("totalCoins", 0);
		updateCoinLabels ();

		hsLblMenu.text = highScore.ToString();

		// When the key is newly created, totalCrush keeps its field default of 0.
		if (!PlayerPrefs.HasKey("totalCrush")) {
			PlayerPrefs.SetInt("totalCrush", 0);
		} else {
			totalCrush = PlayerPrefs.GetInt("totalCrush");
		}

		playClip(16);
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable so a disabled object no longer receives Google Play
	/// auth callbacks.
	/// </summary>
	void OnEnable() {
		//Listen to authentication events
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
	}
	
	
	void OnDisable() {
		//Remove all event handlers
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
	}

	/// <summary>
	/// Hides every login button and shows the username label with the same index, so usernames
	/// needs at least as many entries as loginBtns.
	/// </summary>
	void authenticationSucceededEvent(string param) {
		Debug.Log("authenticationSucceededEvent: " + param);
		GPGPlayerInfo info = PlayGameServices.getLocalPlayerInfo();

		for (int i = 0; i < loginBtns.Length; i++) {
			loginBtns[i].SetActive(false);
		}

		for (int i = 0; i < loginBtns.Length; i++) {
			usernames[i].transform.parent.gameObject.SetActive(true);	
			usernames[i].text = info.name;
		}
	}
	
	
	void authenticationFailedEvent(string error) {
		Debug.Log("authenticationFailedEvent: " + error);
	}


	public void logOut() {
		PlayGameServices.signOut();
		for (int i = 0; i < loginBtns.Length; i++) {
			loginBtns[i].SetActive(true);
		}

		for (int i = 0; i < loginBtns.Length; i++) {
			usernames[i].transform.parent.gameObject.SetActive(false);	
		}
	}

	/// <summary>
	/// The LoggedIn key makes Start authenticate automatically on later launches.
	/// </summary>
	public void logIn() {
		PlayerPrefs.SetInt("LoggedIn", 1);
		PlayGameServices.authenticate();
	}

	void Update () {
		// Only input depends on gamePlaying; the easing below runs every frame, so the car keeps
		// settling after a crash.
		if (gamePlaying) {
			// input
			
			// iOS & Android
			for (int i = 0; i < Input.touchCount; ++i) {
				// reset roundsWithNoTouch to zero if there is a touch
				roundsWithNoTouch = 0;
				
				if (Input.GetTouch(i).phase != TouchPhase.Ended) {
					if (Input.GetTouch(i).position.x < Screen.width / 2) { // brake	
						brakeLamp.renderer.enabled = true;
						aimSpeed = brakeSpeed;
						duman.enableEmission = false;
						// show FREN! if car is not near to stop
						if (frennable && currSpeed > 2f) {
							StartCoroutine(fren());
							StartCoroutine(rotate(1));
						}
						
						if (Input.GetTouch (i).phase == TouchPhase.Began) {
							// Braking from a slow speed yields a larger value here, which makes
							// the speed change faster; see the worked example at currSmooth.
							brakeStartSpeed = maxSpeed - currSpeed;
						}

						roundsWithGas = 0;
						break;
					} else { // gas
						aimSpeed = maxSpeed;
						duman.enableEmission = true;
						
						if (Input.GetTouch(i).phase == TouchPhase.Began) {
							StartCoroutine(rotate(-1));
							brakeStartSpeed = currSpeed;
							if (gasSound != null) {
								playClip(9);
							}
						}

						roundsWithBrake = 0;

						// Car index 8 with a gas sound keeps its police lights running and
						// restarts the gas loop for as long as gas is held.
						if (gasSound != null && playerIndex == 8) {
							policeLights[0].play();
							policeLights[1].play();
							if (clips[9].isPlaying == false) {
								playClip(9);
							}
						}
					}
				} else {
					// A lifted touch ends the action: a brake release detaches the trail, a gas
					// release stops the gas loop, and both fall back to minSpeed cruising.
					if (Input.GetTouch(i).position.x < Screen.width / 2) { // brake						
						StartCoroutine(unparentTrail());
					} else { // gas						
						if (gasSound != null) {
							stopClip(9);
							if (playerIndex == 8) {
								policeLights[0].stop();
								policeLights[1].stop();
							}
						}
					}

					roundsWithBrake = 0;
					roundsWithGas = 0;

					aimSpeed = minSpeed;
					duman.enableEmission = false;
					brakeLamp.renderer.enabled = false;
				}	
			}

			// With no touches the gas and brake streaks reset, but roundsWithNoTouch keeps
			// counting.
			if (Input.touchCount == 0) {
				roundsWithBrake = 0;
				roundsWithGas = 0;
			}
			
			// if key nothing pressed, default is gas(cruise)
			if (Input.GetKey(KeyCode.DownArrow)) {
				brakeLamp.renderer.enabled = true;
				aimSpeed = brakeSpeed;
				duman.enableEmission = false;
				
				// show FREN! if car is not near to stop
				if (frennable && currSpeed > 2f) {
					StartCoroutine(fren());
					StartCoroutine(rotate(1));
				}
			} else if (Input.GetKey(KeyCode.UpArrow)){
				aimSpeed = maxSpeed;
				duman.enableEmission = true;
			} else if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.UpArrow)) {
				aimSpeed = minSpeed;
				duman.enableEmission = false;
				brakeLamp.renderer.enabled = false;
			}

			if (Input.GetKeyDown(KeyCode.DownArrow)) {
				brakeStartSpeed = maxSpeed - currSpeed;
			} else if (Input.GetKeyDown(KeyCode.UpArrow)) {
				StartCoroutine(rotate(-1));
				brakeStartSpeed = currSpeed;
			}
		}

		// With smoothMultiplier 2, maxSpeed 3.5 and brakeStartSpeed 1.5, currSmooth = 2 +
		// (1.5/3.5)*3 ≈ 3.29; at 60 fps each Lerp then moves about 5.5% of the remaining gap.
		currSmooth = smoothMultiplier + (brakeStartSpeed / maxSpeed) * 3;

		// smooth transitions
		currSpeed = Mathf.Lerp(currSpeed, aimSpeed, Time.deltaTime * currSmooth);

		// set speed to playerObj's controller
		playerSc.speed = currSpeed;

		// Tilt eases at a fixed rate of 2; Y is kept, and Z comes from the car script's carRot.
		currRotation = Mathf.Lerp(currRotation, aimRotation, Time.deltaTime * 2f);
		playerCar.transform.localRotation = Quaternion.Euler(currRotation, playerCar.transform.localRotation.eulerAngles.y, playerSc.carRot);

		if (ator != null) {
			// With brakeSpeed 1 and currSpeed 3.5 the ratio 3.5 is clamped to 3; settings.sm is 0
			// after a crash, which freezes the animation.
			ator.speed = Mathf.Clamp(currSpeed / brakeSpeed, 1f, 3f) * settings.sm;
		}
	}

	/// <summary>
	/// Writes the total to every label and saves it on each call.
	/// </summary>
	void updateCoinLabels() {
		for (int i = 0; i < coinLabels.Length; i++) {
			coinLabels[i].text = totalCoins.ToString();
		}

		ObscuredPrefs.SetInt("totalCoins", totalCoins);
	}

	public static void updateTotalCoins(ObscuredInt newValue) {
		instance.totalCoins = newValue;
		instance.updateCoinLabels();
	}

	/// <summary>
	/// Swaps the active car object and rebinds all cached child references; index must be valid for
	/// playerObjs.
	/// </summary>
	public static void assignPlayer(int index) {
		instance.playerIndex = index;
		instance.PlayerObject.SetActive(false);
		instance.PlayerObject = instance.playerObjs[index];
		instance.PlayerObject.SetActive(true);
		instance.assignPlayerComponents();
	}

	/// <summary>
	/// Required children are looked up by fixed paths, and Transform.Find returns null when one is
	/// absent, so .gameObject on a missing child throws; brakeSound, gasSound and the animator are
	/// optional and fall back to null.
	/// </summary>
	public void assignPlayerComponents() {
		playerSc = PlayerObject.GetComponent<playerSpin>();
		playerCar = PlayerObject.transform.Find("carParent/car").gameObject;
		duman = PlayerObject.transform.Find("carParent/car/DUMAN").GetComponent<ParticleSystem>();
		fren1 = PlayerObject.transform.Find("carParent/car/FREN").GetComponent<TrailRenderer>();
		brakeLamp = PlayerObject.transform.Find("carParent/car/red_light").gameObject;
		explosionObject = PlayerObject.transform.Find("explosion").gameObject;
		carLight = PlayerObject.transform.Find("Point light").gameObject;
		isik = PlayerObject.transform.Find("isik").gameObject;
		playerCarEx = PlayerObject.transform.Find("player_car_ex").gameObject;

		Transform tempClip = PlayerObject.transform.Find("brakeSound");
		if (tempClip != null) {
			brakeSound = tempClip.GetComponent<AudioSource>();
		} else {
			brakeSound = null;
		}

		tempClip = PlayerObject.transform.Find("gasSound");
		if (tempClip != null) {
			gasSound = tempClip.GetComponent<AudioSource>();
		} else {
			gasSound = null;
		}

		if (PlayerObject.transform.Find("carParent/car/llama") != null) {
			ator = PlayerObject.transform.Find("carParent/car/llama").GetComponent<Animator>();
		} else {
			ator = null;
		}

		// The trail's local pose is saved so unparentTrail can put it back after detaching it.
		tempPos = fren1.transform.localPosition;
		tempRota = fren1.transform.localRotation.eulerAngles;
	}

	void startGame() {
		coinCombo = 1;
		analytics.LogScreen("Game");
		roundsWithGas = roundsWithBrake = roundsWithNoTouch = 0;
		dead = false;
		settings.sm = 1f;
		int mekanIndex = 1;
		// Random.Range with ints excludes the maximum, so dayOrNight is 0, 1 or 2 and indexes
		// mekans.
		int dayOrNight = Random.Range(0, 3);

		// mekanIndex defaults to 1; after more than two crashes this session it becomes 0 or 1 at
		// random.
		if (sessionTotalCrush > 2) {
			mekanIndex = Random.Range(0, 2);
		}

		playerSc.currentAngle = UnityEngine.Random.Range(0, 361);

		playerCarEx.SetActive(false);
		playerCar.SetActive(true);

		kids.SetActive(false);
		// Some cars replace clips 3 and 9 with their own sounds, so the default brake sound is
		// restored at the start of every run.
		clips[3] = defaultBrake;
		settings.coinMultiplier = 1;

		// Per-car overrides. Range(0,2)*2 gives only 0 or 2, index 11 uses the police enemy set
		// with double coins, and index 5 forces mekanIndex 1.
		if (playerIndex == 0) {
			dayOrNight = 0;
		} else if (playerIndex == 6 || playerIndex == 7) {
			dayOrNight = 1;
		} else if (playerIndex == 4) {
			dayOrNight = Random.Range(0, 2);
		} else if (playerIndex == 5) {
			mekanIndex = 1;
			kids.SetActive(true);
			clips[3] = brakeSound;
			clips[9] = gasSound;
		} else if (playerIndex == 11) {
			dayOrNight = Random.Range(0, 2) * 2;
			generatePoliceCars();
			clips[3] = brakeSound;
			clips[9] = gasSound;
			settings.coinMultiplier = 2;
		} else if (playerIndex == 8) {
			clips[9] = gasSound;
			policeLights[0].stop();
			policeLights[1].stop();
		} else if (playerIndex == 9) {
			mekanIndex = 1;
			dayOrNight = Random.Range(0, 2);
			clips[3] = brakeSound;
			clips[9] = gasSound;
		} else if (playerIndex == 10) {
			mekanIndex = 1;
			settings.coinMultiplier = 2;
		} else if (playerIndex == 3) {
			dayOrNight = Random.Range(0, 2) * 2;
		}

		// mekanIndex 1 applies dayColor with the lights off; any other value applies nightColor
		// with the lights on. dayState is passed to each spawned enemy.
		if (mekanIndex == 1) {
			dayState = false;
			carLight.SetActive(false);
			m.color = dayColor;
			isik.SetActive(false);
			riotTorch.SetActive(false);
		} else {
			dayState = true;
			carLight.SetActive(true);
			isik.SetActive(true);
			m.color = nightColor;
			riotTorch.SetActive(true);
		}

		activateMekan(dayOrNight);

		duman.enableEmission = false;
		currSpeed = aimSpeed = minSpeed;
		currRotation = aimRotation = 270f;

		roundCount = 0;
		scoreLbl.text = "0";

		highScore = ObscuredPrefs.GetInt("hs");
		hsLbl.text = highScore.ToString();
		hsLblMenu.text = highScore.ToString();

		fren1.gameObject.SetActive(false);

		// For index 11 the enemy pool was already filled by generatePoliceCars.
		if (playerIndex != 11) {
			generateRandomCars();
		}
		brakeLamp.renderer.enabled = false;

		gamePlaying = true;

		// Game music restarts only when clip 4 is not already playing.
		if (clips[4].isPlaying == false) {
			stopClip(5);
			stopClip(6);
			pauseClip(16);
			playClip(4);
		}

		enemyCount = 0;

		currCoins = 0;
		updateCurrCoinLabels (0);

		currCoinLabels [0].transform.parent.gameObject.SetActive (true);

		CancelInvoke ("spawnEnemy");
		// Entries 0 and 1 stay fixed. Each later entry gets a random offset in [-i-1, i] plus the
		// shift already applied to the previous one, so the offsets add up: with 10 and 20 at i=2
		// and 3, +1 then -2 gives 11 and 19.
		realEnemySpawnRounds = (int[])enemySpawnRounds.Clone();
		for (int i = 2; i < realEnemySpawnRounds.Length; i++) {
			realEnemySpawnRounds[i] += Random.Range(-1 * i - 1, i + 1) + 
				realEnemySpawnRounds[i-1] - enemySpawnRounds[i-1];
		}
	}

	/// <summary>
	/// mekans needs at least three entries; only the chosen one is left active.
	/// </summary>
	void activateMekan(int index) {
		for (int i = 0; i < 3; i++) {
			mekans[i].SetActive(false);	
		}

		mekans[index].SetActive(true);
	}

	/// <summary>
	/// Tilts by maxRotation in the given direction for 0.3 s; with overlapping calls, whichever
	/// finishes last resets aimRotation to 270.
	/// </summary>
	IEnumerator rotate(int sign) {
		aimRotation = 270f + sign * playerSc.maxRotation;
		yield return new WaitForSeconds(0.3f);
		aimRotation = 270f;
	}

	IEnumerator fren() {
		playClip(3);
		frennable = false;
		fren1.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		// Detaches the trail only if a touch release has not already done so.
		if (fren1.transform.parent != enemyRoad.transform) {
			StartCoroutine(unparentTrail());	
		}
	}

	/// <summary>
	/// Moving the trail under the road leaves it behind as the car moves. After 1 s it is hidden
	/// and put back on the car at the saved pose, and braking can show it again 1.5 s later.
	/// </summary>
	IEnumerator unparentTrail() {
		if (brakeSound == null)
			stopClip (3);
		fren1.transform.parent = enemyRoad.transform;

		yield return new WaitForSeconds(1f);
		fren1.gameObject.SetActive(false);
		fren1.transform.parent = playerCar.transform;
		fren1.transform.localPosition = tempPos;
		fren1.transform.localRotation = Quaternion.Euler(tempRota);

		yield return new WaitForSeconds(1.5f);
		frennable = true;
	}

	/// <summary>
	/// Draws six distinct cars without replacement, so enemyCarObjects needs at least six entries.
	/// </summary>
	void generateRandomCars() {
		enemyCars = new ArrayList();
		enemyCarsTemp = new ArrayList();

		for (int i = 0; i < enemyCarObjects.Length; i++) {
			enemyCarsTemp.Add(enemyCarObjects[i]);
		}
		
		for (int i = 0; i < 6; i++) {
			int rand = Random.Range( 0, enemyCarsTemp.Count);
			enemyCars.Add(enemyCarsTemp[rand]);
			enemyCarsTemp.RemoveAt(rand);
		}
	}

	void generatePoliceCars() {
		enemyCars = new ArrayList();

		for (int i = 0; i < 6; i++) {
			enemyCars.Add(enemyPoliceCars[i]);
		}
	}

	/// <summary>
	/// The achievement checks form an else-if chain, so at most one unlocks per round; enemyCount
	/// is checked before this round's spawn.
	/// </summary>
	public static void increaseRound() {
		instance.roundCount++;
		instance.roundsWithGas++;
		instance.roundsWithBrake++;
		instance.roundsWithNoTouch++;

		// check achievement status
		if (instance.roundsWithGas == 5) {
			PlayGameServices.unlockAchievement(instance.FiveToursGas, true);
		} else if (instance.roundsWithGas == 10) {
			PlayGameServices.unlockAchievement(instance.TenToursGas, true);
		} else if (instance.roundsWithBrake == 3) {
			PlayGameServices.unlockAchievement(instance.ThreeToursBrake, true);
		} else if (instance.roundsWithBrake == 6) {
			PlayGameServices.unlockAchievement(instance.SixToursBrake, true);
		} else if (instance.roundsWithNoTouch == 10) {
			PlayGameServices.unlockAchievement(instance.TenToursNoTouch, true);
		} else if (instance.enemyCount == 3) {
			PlayGameServices.unlockAchievement(instance.SeeThreeCars, true);
		} else if (instance.enemyCount == 4) {
			PlayGameServices.unlockAchievement(instance.SeeFourCars, true);
		}

		// The high score burst plays once per run; waitAndRestart clears hs_effect_done.
		if (instance.roundCount > instance.highScore && instance.hs_effect_done == false) {
			instance.hs_effect_done = true;
			instance.score_effect.text = instance.roundCount.ToString();
			instance.score_effect.alpha = 1f;
			instance.score_effect.transform.localScale = Vector3.one;
			TweenAlpha.Begin(instance.score_effect.gameObject, 1.5f, 0f);
			TweenScale.Begin(instance.score_effect.gameObject, 1.5f, Vector3.one * 5);
			TweenColor.Begin(instance.scoreLbl.gameObject, 1.5f, new Color(216f/255f, 51f/255f, 46f/255f, 1f));
		}

		
		instance.scoreLbl.text = instance.roundCount.ToString();

		bool shouldSpawnEnemy = false;

		// The round spawns one enemy if it matches any entry, even when several entries share that
		// round.
		for (int i = 0; i < instance.realEnemySpawnRounds.Length; i++) {
			if (instance.roundCount == instance.realEnemySpawnRounds[i]) {
				shouldSpawnEnemy = true;
				break;
			}
		}

		if (shouldSpawnEnemy) {
			instance.spawnEnemy();
		}

		// Coins use the combo from before this round's increase; with combo 1 and multiplier 2 the
		// award is 2, and a raised combo takes effect from the next round.
		increaseCoins (instance.coinCombo * settings.coinMultiplier);

		bool shouldIncreaseCoinCombo = false;

		for (int i = 0; i < instance.coinComboIncreaseRounds.Length; i++) {
			if (instance.roundCount == instance.coinComboIncreaseRounds[i]) {
				shouldIncreaseCoinCombo = true;
				break;
			}
		}

		if (shouldIncreaseCoinCombo) {
			instance.coinCombo++;
		}
	}

	/// <summary>
	/// Adds only to the run's currCoins, not totalCoins; the 0.75 s tween matches disableWonCoin's
	/// delay.
	/// </summary>
	public static void increaseCoins(int val) {
		instance.currCoins += val;

		// effect of gaining coins
		instance.wonCoinLbl.text = val.ToString();
		instance.wonCoin.transform.localPosition = instance.wonCoinStartingPos;
		instance.wonCoin.SetActive(true);
		instance.wonCoinLbl.color = new Color (instance.wonCoinLbl.color.r, instance.wonCoinLbl.color.g, instance.wonCoinLbl.color.b, 1f);
		instance.wonCoinIcon.renderer.material.color = new Color (1f, 1f, 1f, 1f);

		TweenPosition tp = TweenPosition.Begin (instance.wonCoin, 0.75f, instance.wonCoinStartingPos + Vector3.up * 20);
		tp.worldSpace = false;
		TweenAlpha.Begin (instance.wonCoin, 0.75f, 0f);
		TweenAlpha.Begin (instance.wonCoinIcon, 0.75f, 0f);

		instance.StartCoroutine (instance.disableWonCoin ());

		instance.updateCurrCoinLabels(instance.currCoins);
	}

	IEnumerator disableWonCoin() {
		yield return new WaitForSeconds (0.75f);
		wonCoin.SetActive (false);
	}
	
	void updateCurrCoinLabels(int val) {
		for (int i = 0; i < currCoinLabels.Length; i++) {
			currCoinLabels[i].text = val.ToString();
		}
	}

	private void spawnEnemy() {
		// Takes the last pooled car, so the pool must be non-empty; the pool holds six cars, which
		// limits a run to six spawns.
		GameObject go = (GameObject)enemyCars[enemyCars.Count-1];

		enemySpin esScript = go.GetComponent<enemySpin>();

		esScript.setLightState(dayState);
		esScript.setCarColor(m.color);
		esScript.setCarState(true);

		enemyCars.RemoveAt(enemyCars.Count-1);

		// enemyCount is checked before the increment, so the third and fourth spawns switch the
		// music to clips 5 and 6.
		if (enemyCount == 2) {
			stopClip(4);
			playClip(5);
		} else if (enemyCount == 3) {
			stopClip(5);
			playClip(6);
		}

		enemyCount++;
	}

	/// <summary>
	/// Crash handler. It stops play, updates crash achievements and the high score, shows the
	/// explosion, then hands off to waitAndRestart.
	/// </summary>
	public static void restart(GameObject enemy) {
		// stop objects production
		instance.CancelInvoke("spawnEnemy");

		// stop music
		stopClip(4);
		stopClip(5);
		stopClip(6);

		// play menu music
		playClip(16);

		// set game playing to false
		gamePlaying = false;

		// achievements
		PlayGameServices.unlockAchievement(instance.FirstCrash, true);

		instance.sessionTotalCrush++;
		// Crashes before round 3 count toward VeryNoob, before round 9 toward Noob, and reaching
		// round 9 resets both streaks.
		if (instance.roundCount < 3) {
			instance.crushBeforeTwo++;
			if (instance.crushBeforeTwo == 10) {
				PlayGameServices.unlockAchievement(instance.VeryNoob, true);
			}
		} else if (instance.roundCount < 9) {
			instance.crushBeforeThree++;
			if (instance.crushBeforeThree == 10) {
				PlayGameServices.unlockAchievement(instance.Noob, true);
			}
		} else {
			instance.crushBeforeThree = instance.crushBeforeTwo = 0;
		}

		// total crush achievements
		PlayerPrefs.SetInt("totalCrush", instance.totalCrush + 1);
		instance.totalCrush = PlayerPrefs.GetInt("totalCrush");

		if (instance.totalCrush == 100) {
			PlayGameServices.unlockAchievement(instance.Crash100Times, true);
		} else if (instance.totalCrush == 500) {
			PlayGameServices.unlockAchievement(instance.Crash500Times, true);
		}

		// dead
		dead = true;

		// The high score is saved before the leaderboard submit and the label update so both use
		// the new value.
		if (instance.roundCount > instance.highScore) {
			ObscuredPrefs.SetInt("hs", instance.roundCount);
			instance.highScore = instance.roundCount;
		}

		PlayGameServices.submitScore(ldrId, instance.roundCount);
		
		instance.hsLbl.text = instance.hsLblMenu.text = instance.hsLblDead.text = instance.highScore.ToString();
		// Places the explosion midway between the player car and the enemy it hit.
		instance.explosionObject.transform.position = (instance.playerCar.transform.position + enemy.transform.position) / 2f ;
		instance.explosionObject.particleSystem.Play();

		instance.playerCar.SetActive(false);
		instance.playerCarEx.SetActive(true);

		settings.sm = 0f;

		instance.StartCoroutine(Shake(instance.playerCar, 0.08f, 0.5f));
		instance.StartCoroutine(Shake(enemy, 0.08f, 0.5f));
		instance.StartCoroutine(Shake(instance.cam, 0.01f, 0.05f));

		instance.StartCoroutine(instance.waitAndRestart());
		UIController.setScore (instance.roundCount);

		instance.analytics.LogScreen("Dead");
		instance.analytics.LogEvent ("Status", "Dead", "Score", instance.roundCount);

		if (instance.gasSound != null) {
			stopClip(9);
		}
	}

	/// <summary>
	/// Waits 1 s, plus 1 s more if a new high score was set. With the rate popup unseen, it opens
	/// when totalCrush is 5 or a multiple of ratePopupFreq (20 gives crashes 20, 40, ...), and
	/// finishGame is then left to closeRatePopup.
	/// </summary>
	IEnumerator waitAndRestart() {
		yield return new WaitForSeconds(1f);
		currCoinLabels[0].transform.parent.gameObject.SetActive(false);

		if (hs_effect_done) {
			hs_effect_done = false;
			UIController.highScoreEffect();
			playClip(8);
			yield return new WaitForSeconds(1f);
		}

		if (settings.rated == 0) {
			if (instance.totalCrush == 5 || instance.totalCrush % instance.ratePopupFreq == 0) {
				instance.ratePopup.SetActive(true);
				instance.showRatePopup();
			}  else {
			UIController.finishGame(currCoins);
		}
		} else {
			UIController.finishGame(currCoins);
		}
	}

	/// <summary>
	/// Runs until the intensity drops below zero: 0.5 with decay 0.08 takes 7 steps of 0.05 s,
	/// about 0.35 s; each step adds random noise to the quaternion components.
	/// </summary>
	public static IEnumerator Shake(GameObject g, float ShakeDecay = 0.08f, float ShakeIntensity = .5f) {
		Quaternion OriginalRot = g.transform.rotation;
	
		while(ShakeIntensity > 0){
			g.transform.rotation = new Quaternion(
				OriginalRot.x + Random.Range(-ShakeIntensity,ShakeIntensity)*.2f,
				OriginalRot.y + Random.Range(-ShakeIntensity,ShakeIntensity)*.2f,
				OriginalRot.z + Random.Range(-ShakeIntensity,ShakeIntensity)*.2f,
				OriginalRot.w + Random.Range(-ShakeIntensity,ShakeIntensity)*.2f);
			ShakeIntensity -= ShakeDecay;

			yield return new WaitForSeconds(0.05f);
		}
	}

	void showRatePopup() {
		TweenScale.Begin (ratePopup, 0.2f, Vector3.one);
	}

	/// <summary>
	/// Acts only while the popup is showing; fromMenu true closes it without finishing the game.
	/// </summary>
	public static void closeRatePopup(bool fromMenu = false) {
		if (instance.ratePopup.activeInHierarchy) {
			TweenScale.Begin (instance.ratePopup, 0.2f, Vector3.zero);
			instance.StartCoroutine (instance.disableRatePopup ());

			if (fromMenu == false) {
				UIController.finishGame (instance.currCoins);
			}
		}
	}

	IEnumerator disableRatePopup() {
		yield return new WaitForSeconds(0.2f);
		ratePopup.SetActive (false);
	}

	/// <summary>
	/// Deactivates every regular and police enemy before startGame rebuilds the pool.
	/// </summary>
	public static void restartNewGame() {
		for (int i = 0; i < instance.enemyCarObjects.Length; i++) {
			instance.enemyCarObjects[i].GetComponent<enemySpin>().setCarState(false);
		}

		for (int i = 0; i < instance.enemyPoliceCars.Length; i++) {
			instance.enemyPoliceCars[i].GetComponent<enemySpin>().setCarState(false);
		}

		instance.startGame ();
	}

	/// <summary>
	/// Only playback checks the volume setting; stopClip and pauseClip always act.
	/// </summary>
	public static void playClip(int index) {
		if (settings.volume == 1) {
			instance.clips[index].Play();
		}
	}

	public static void stopClip (int index) {
		instance.clips[index].Stop();
	}

	public static void pauseClip (int index) {
		instance.clips[index].Pause();
	}

	/// <summary>
	/// Returns the highest index in 4–6 whose clip is playing, or 0 if none is.
	/// </summary>
	public static int getPlayingAmbientClipIndex () {
		int playingClipIndex = 0;
		for (int i = 4; i < 7; i++) {
			if (instance.clips[i].isPlaying) {
				playingClipIndex = i;
			}
		}

		return playingClipIndex;
	}

	public static float getSpeed () {
		return instance.currSpeed;
	}

	public static int getScore () {
		return instance.roundCount;
	}

	public static int getHighScore () {
		return instance.highScore;
	}
}
