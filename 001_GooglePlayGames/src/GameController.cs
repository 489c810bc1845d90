/*
 * Runs the whole game flow on one scene object: the start menu, level select, shop, levels,
 * results screens and credits, each moved between by a coroutine that fades the screen, swaps
 * cameras and UI, then sets gameState. Progress lives in ZPlayerPrefs: one key per unlocked level
 * holding its best stars, plus gold, item counts, achievement flags and the hen count. During a
 * level, targets register through SetMaxLevelScore and report hits through SetScore; the level
 * completes when that count returns to zero, or fails when GameTimer runs out. Most state changes
 * call StopAllCoroutines first, so any running animation or timer ends when the screen changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;
using GooglePlayGames;
using System.Collections;
using System;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Screens the controller can be on; Update, SetScore and PauseGame check it to decide whether
	/// input and scoring apply.
	/// </summary>
	public enum GameState
	{
		STARTMENU,
		LEVELMENU,
		LEVEL,
		LEVELCOMPLETE,
		LEVELGAMEOVER,
		LEVELPAUSED,
		SHOP,
		CREDITS
	}

	public Image titlePanel;
	public Image titleImage;
	public Text titleTex;
	public Text titleSubText;
	public Transform player;
	public Bow bow;
	public GameObject arrows;
	public GameObject menuUI;
	public GameObject levelIconns;
	public GameObject levelUI;
	public GameObject startCam;
	public GameObject levelCam;
	public GameObject shopCamera;
	public GameObject shopObjects;
	public GameObject worldSpecificObjects;
	public Transform levelCamTransform;
	public GameObject howToPlayWrapper;
	public Camera levelCamera;
	public GameObject startWrapper;
	public GameObject settingsWrapper;
	public GameObject levelSelectUI;
	public GameObject levelCompleteUI;
	public RectTransform levelCompleteWrapper;
	public RectTransform levelCompleteStar1;
	public RectTransform levelCompleteStar2;
	public RectTransform levelCompleteStar3;
	public Text levelCompleteHeaderText;
	public Text levelCompleteScoreText;
	public Text levelBonusText;
	public RectTransform levelFailedWrapper;
	public Text levelFailedHeaderText;
	public Text levelFailedScoreText;
	public GameObject pauseWrapper;
	public Text levelPauseText;
	public Text shopGoldText;
	public Text item1QtyText;
	public Text item2QtyText;
	public Text item3QtyText;
	public Text levelItem1QtyText;
	public Text levelItem2QtyText;
	public Text levelItem3QtyText;
	public Image item1Underlay1;
	public Image item1Underlay2;
	public Image item1Underlay3;
	public Image magicFrame1;
	public Image magicFrame2;
	public Image magicFrame3;
	public Image magicFrame4;
	public LevelSelect levelSelect;
	public MouseLook_x mouseLook;
	public ScreenFader screenFader;
	public Text timeText;
	public Text levelText;
	public Text scoreText;
	public Text startGoldText;
	public Text startStarsText;
	public CamReset camReset;
	public AudioEngine audioEngine;
	public GameObject creditsWrapper;
	public Text creditsText;
	public Text sensitivityText;

	/// <summary>
	/// Leaderboard used both to show the Play Games leaderboard UI and to report the star total in
	/// CheckAchievements.
	/// </summary>
	private string leaderboardID = "LEADERBOARD_ID";

	private Transform tr;
	/// <summary>
	/// Name of the level being played; it is the child object name under this transform and also
	/// the ZPlayerPrefs key holding that level's best stars.
	/// </summary>
	private string activeLevelString;
	/// <summary>
	/// Seconds left in the level; GameTimer counts it down and item 1 adds 10 to it.
	/// </summary>
	private float timer;
	private int score;
	/// <summary>
	/// Number of targets still to hit: SetMaxLevelScore adds one per registered target and SetScore
	/// removes one per hit, so reaching 0 completes the level.
	/// </summary>
	private int levelTargetCount;
	/// <summary>
	/// Sum of the scores of all registered targets; LevelCompleteAnim compares the final score
	/// against it to pick stars and the bonus.
	/// </summary>
	private int maxLevelScore;
	/// <summary>
	/// Owned item counts, loaded from ZPlayerPrefs in Awake and written back whenever they change.
	/// </summary>
	private int item1;
	private int item2;
	private int item3;
	/// <summary>
	/// Every TargetBase under the active level's Targets child, inactive ones included; item 2
	/// freezes them all.
	/// </summary>
	private TargetBase[] targets;
	/// <summary>
	/// Achievement flags, 0 or 1, mirrored to keys a1..a5 so each achievement is reported once.
	/// </summary>
	private int achievement1;
	private int achievement2;
	private int achievement3;
	private int achievement4;
	private int achievement5;
	private int hittedHens;
	/// <summary>
	/// Result of the last Play Games authentication; only when true is the star total sent to the
	/// leaderboard.
	/// </summary>
	private bool playService;
	/// <summary>
	/// Counts level exits and restarts since the last ad; an ad needs at least 2 of them.
	/// </summary>
	private int adCounter;
	/// <summary>
	/// Seconds until an ad may be shown again; Update decrements it every frame and it is reset to
	/// 120 when an ad slot is used.
	/// </summary>
	private float adTimer = 120f;

	private GameState gameState;

	void Awake()
	{
		// Caps the frame rate at 60 and starts Play Games sign-in, whose result arrives later in
		// the callback.
		Application.targetFrameRate = 60;

		PlayGamesPlatform.Activate ();
		Social.localUser.Authenticate ((bool success) => {
			playService = success;
		});

		// Opens ZPlayerPrefs with a key built from the device model and graphics device, so stored
		// values are tied to this hardware.
		ZPlayerPrefs.Initialize("PREFS_PASSWORD", SystemInfo.deviceModel + SystemInfo.graphicsDeviceName + SystemInfo.graphicsDeviceID);
		// A missing "Level 1" key marks a first launch: level 1 is unlocked with 0 stars and gold,
		// items, achievement flags and hen count all start at 0.
		if (!ZPlayerPrefs.HasKey("Level 1"))
		{
			ZPlayerPrefs.SetInt("Level 1", 0);
			ZPlayerPrefs.SetInt("Gold", 0);
			ZPlayerPrefs.SetInt("Item1", 0);
			ZPlayerPrefs.SetInt("Item2", 0);
			ZPlayerPrefs.SetInt("Item3", 0);
			ZPlayerPrefs.SetInt("a1", 0);
			ZPlayerPrefs.SetInt("a2", 0);
			ZPlayerPrefs.SetInt("a3", 0);
			ZPlayerPrefs.SetInt("a4", 0);
			ZPlayerPrefs.SetInt("a5", 0);
			ZPlayerPrefs.SetInt("Hens", 0);
		}

		// Sensitivity is set back to NORMAL (1.0) on every launch, matching the label text that
		// ChangeJoySensitivity uses to track the current setting.
		sensitivityText.text = "SENSITIVITY: NORMAL";
		ZPlayerPrefs.SetFloat("Sensitivity", 1f);

		ZPlayerPrefs.Save();

		int gold = ZPlayerPrefs.GetInt("Gold");
		int stars = 0;
		// Sums best stars over keys "Level 1" to "Level 10"; locked levels have no key and are
		// skipped, and at 3 stars each the maximum is 30.
		for (int i = 1; i < 11; i++)
		{
			if (ZPlayerPrefs.HasKey("Level "+i.ToString()))
			{
				stars = stars + ZPlayerPrefs.GetInt("Level "+i.ToString());
			}
		}

		startGoldText.text = gold.ToString();
		shopGoldText.text = gold.ToString();
		startStarsText.text = stars.ToString()+" / 30";

		item1 = ZPlayerPrefs.GetInt("Item1");
		item2 = ZPlayerPrefs.GetInt("Item2");
		item3 = ZPlayerPrefs.GetInt("Item3");
		item1QtyText.text = item1.ToString();
		item2QtyText.text = item2.ToString();
		item3QtyText.text = item3.ToString();
		levelItem1QtyText.text = item1.ToString();
		levelItem2QtyText.text = item2.ToString();
		levelItem3QtyText.text = item3.ToString();

		achievement1 = ZPlayerPrefs.GetInt("a1");
		achievement2 = ZPlayerPrefs.GetInt("a2");
		achievement3 = ZPlayerPrefs.GetInt("a3");
		achievement4 = ZPlayerPrefs.GetInt("a4");
		achievement5 = ZPlayerPrefs.GetInt("a5");

		hittedHens = ZPlayerPrefs.GetInt("Hens");

		tr = GetComponent<Transform>();
		gameState = GameState.STARTMENU;

		// The state starts as STARTMENU before the title fade begins.
		StartCoroutine(FadeStartTitle());
	}

	/// <summary>
	/// Waits half a second, then fades the title overlay over 0.5 s. The panel alpha runs t/0.5
	/// from 1 to 0, while the texts use t/2.5 and so start at 0.2 and reach 0 at the same moment;
	/// all three are then deactivated.
	/// </summary>
	IEnumerator FadeStartTitle()
	{
		yield return new WaitForSeconds(0.5f);

		float t = 0.5f;
		while (t > 0)
		{
			titlePanel.color = new Color(1,1,1,t / 0.5f);
			titleTex.color = new Color(1,1,1,t / 2.5f);
			titleSubText.color = new Color(1,1,1,t / 2.5f);
			yield return null;
			t = t - Time.deltaTime;
		}
		titlePanel.gameObject.SetActive(false);
		titleTex.gameObject.SetActive(false);
		titleSubText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Menu button handler that plays the click sound and moves from the start menu to level
	/// select.
	/// </summary>
	public void StartGame()
	{
		audioEngine.PlaySound(0,1f);
		StartCoroutine(StartGameAnim ());
	}

	/// <summary>
	/// Fades to black over 0.5 s, swaps the start camera for the level-select camera and icons
	/// while the screen is dark, then fades back in and sets LEVELMENU, which is what lets Update
	/// accept icon clicks.
	/// </summary>
	IEnumerator StartGameAnim()
	{
		audioEngine.ChamgeMusicTrack(1);
		screenFader.FadeIn (0.5f);
		menuUI.SetActive (false);
		yield return new WaitForSeconds (0.5f);
		startCam.SetActive (false);
		levelIconns.SetActive (true);
		levelSelectUI.SetActive (true);
		levelCam.SetActive (true);
		screenFader.FadeOut (0.5f);
		gameState = GameState.LEVELMENU;
	}

	public void ExitLevelSelectScreen()
	{
		audioEngine.PlaySound(1,1f);
		StartCoroutine(ExitLevelSelectScreenAnim ());
	}

	/// <summary>
	/// Reverse of StartGameAnim: hides level select under the fade and returns to the start camera
	/// and menu with STARTMENU.
	/// </summary>
	IEnumerator ExitLevelSelectScreenAnim()
	{
		audioEngine.ChamgeMusicTrack(0);
		screenFader.FadeIn (0.5f);
		levelSelectUI.SetActive (false);
		levelIconns.SetActive (false);
		yield return new WaitForSeconds (0.5f);
		levelCam.SetActive (false);
		startCam.SetActive (true);
		menuUI.SetActive (true);
		screenFader.FadeOut (0.5f);
		gameState = GameState.STARTMENU;
	}

	public void ExitCreditsScreen()
	{
		audioEngine.PlaySound(1,1f);
		StartCoroutine(ExitCreditsScreenAnim ());
	}

	/// <summary>
	/// After the fade-out it stops every coroutine, which halts CreditsTextFade if the player
	/// leaves before the credits finish, then restores the start menu.
	/// </summary>
	IEnumerator ExitCreditsScreenAnim()
	{
		screenFader.FadeIn (0.5f);
		yield return new WaitForSeconds (0.5f);
		StopAllCoroutines ();
		creditsWrapper.SetActive (false);
		startCam.SetActive (true);
		menuUI.SetActive (true);
		screenFader.FadeOut (0.5f);
		gameState = GameState.STARTMENU;
	}

	/// <summary>
	/// Starts a level only if its prefs key exists, meaning it is unlocked, and levelSelect reports
	/// the same level; otherwise the click does nothing. Score, the target count and max score are
	/// zeroed before the level is activated, so targets that register later start from a clean
	/// total. All bonus, star and item overlay visuals are reset to hidden.
	/// </summary>
	public void StartLevel(string level)
	{
		if (ZPlayerPrefs.HasKey(level) && levelSelect.GetLevelIndex() == level)
		{
			audioEngine.PlaySound(0,1f);
			// Stops any coroutine left over from menus or the previous level so none of them touch
			// the new level's UI.
			StopAllCoroutines();

			activeLevelString = level;
			score = 0;
			levelTargetCount = 0;
			maxLevelScore = 0;
			scoreText.text = "0";

			levelBonusText.rectTransform.localPosition = new Vector3(-15f, 0f, 0f);
			levelBonusText.color = new Color(1f, 0.74f, 0.21f, 0f);
			timeText.color = Color.white;
			levelCompleteStar1.gameObject.SetActive(false);
			levelCompleteStar2.gameObject.SetActive(false);
			levelCompleteStar3.gameObject.SetActive(false);
			levelItem1QtyText.rectTransform.localScale = Vector3.one;
			levelItem2QtyText.rectTransform.localScale = Vector3.one;
			levelItem3QtyText.rectTransform.localScale = Vector3.one;
			item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
			item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
			item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
			magicFrame1.color = item1Underlay1.color;
			magicFrame2.color = item1Underlay1.color;
			magicFrame3.color = item1Underlay1.color;
			magicFrame4.color = item1Underlay1.color;
			item1Underlay1.gameObject.SetActive(false);
			item1Underlay2.gameObject.SetActive(false);
			item1Underlay3.gameObject.SetActive(false);
			magicFrame1.gameObject.SetActive(false);
			magicFrame2.gameObject.SetActive(false);
			magicFrame3.gameObject.SetActive(false);
			magicFrame4.gameObject.SetActive(false);

			camReset.ResetCameras();
			StartCoroutine(StartLevelAnim(activeLevelString));
		}
	}
	
	IEnumerator StartLevelAnim(string level)
	{
		// The state becomes LEVEL before the camera move, so SetScore already accepts hits once
		// the level is active.
		gameState = GameState.LEVEL;

		// The level is found as a child of this object by the same name, and the player is placed
		// on its "Start" child.
		GameObject activeLevel = tr.FindChild(level).gameObject;
		player.position = activeLevel.transform.FindChild("Start").position;
		player.localRotation = activeLevel.transform.FindChild("Start").rotation;
		targets = activeLevel.transform.FindChild("Targets").GetComponentsInChildren<TargetBase>(true);
		// Waits for the camera glide and fade before switching the level on, so the swap happens
		// behind a dark screen.
		yield return StartCoroutine(LevelCamStartAnim());

		levelCam.SetActive(false);
		levelSelect.SetBlockedStatus(false);
		worldSpecificObjects.SetActive(false);
		activeLevel.SetActive(true);
		player.gameObject.SetActive(true);
		arrows.SetActive(true);

		levelText.text = level.ToUpper();
		levelUI.SetActive(true);
		mouseLook.enabled = true;
		screenFader.FadeOut(1f);

		// Started by name so it can be addressed as "GameTimer"; it runs until time is up or
		// StopAllCoroutines ends it.
		StartCoroutine("GameTimer");
	}

	/// <summary>
	/// Fades out over 1 s and hides level select while moving the level-select camera toward the
	/// player for about one second. Each frame it lerps by deltaTime, so it closes part of the
	/// remaining distance rather than arriving exactly.
	/// </summary>
	IEnumerator LevelCamStartAnim()
	{
		audioEngine.ChamgeMusicTrack(2);
		screenFader.FadeIn(1f);
		levelIconns.SetActive(false);
		levelSelectUI.SetActive(false);
		levelSelect.SetBlockedStatus(true);

		float t = 0f;
		while (t < 1f)
		{
			levelCamTransform.position = Vector3.Lerp(levelCamTransform.position, player.position, Time.deltaTime);
			yield return null;
			t = t + Time.deltaTime;
		}
		yield return true;
	}

	/// <summary>
	/// Leaves a level for level select. Achievements are checked first while star totals are
	/// current, then all coroutines, including GameTimer, are stopped. An ad is shown only when at
	/// least 120 s have passed since the last ad slot and this is at least the second exit or
	/// restart; leaving "Level 10" never triggers it. Example: adTimer -5 and adCounter 2 resets
	/// both to 120 and 0, then shows an ad if one is ready.
	/// </summary>
	public void BackToLevelSelection()
	{
		CheckAchievements();
		audioEngine.PlaySound(1,1f);
		StopAllCoroutines();

		adCounter++;
		if (adTimer < 0 && adCounter >= 2 && activeLevelString != "Level 10")
		{
			adTimer = 120f;
			adCounter = 0;
			if (Advertisement.IsReady())
				Advertisement.Show();
		}
		StartCoroutine(BackToLevelSelectionAnim());
	}

	/// <summary>
	/// Two paths: finishing "Level 10" leads to the credits screen, and every other case returns to
	/// level select. Both wait with WaitForSecondsRealtime because QuitLevel can arrive from the
	/// pause screen with timeScale at 0, and both set timeScale back to 1 afterward.
	/// </summary>
	IEnumerator BackToLevelSelectionAnim()
	{
		if (gameState == GameState.LEVELCOMPLETE && activeLevelString == "Level 10")
		{
			// Credits text starts fully transparent so CreditsTextFade can fade it in from zero.
			creditsText.color = new Color(1f,1f,1f,0f);
			levelSelect.UpdateStars();
			audioEngine.ChamgeMusicTrack(0);
			screenFader.FadeIn(0.5f);
			yield return new WaitForSecondsRealtime(0.5f);

			Time.timeScale = 1;
			GameObject activeLevel = tr.FindChild(activeLevelString).gameObject;
			activeLevel.SetActive(false);
			levelCompleteWrapper.gameObject.SetActive(false);
			levelFailedWrapper.gameObject.SetActive(false);
			levelCompleteUI.SetActive(false);
			player.gameObject.SetActive(false);
			arrows.SetActive(false);
			worldSpecificObjects.SetActive(true);

			creditsWrapper.SetActive(true);
			StartCoroutine(CreditsTextFade());

			mouseLook.ResetJoystick();
			UpdateStarsAndGold();

			gameState = GameState.CREDITS;
			screenFader.FadeOut(0.5f);
		}
		else
		{
			levelSelect.UpdateStars();
			audioEngine.ChamgeMusicTrack(1);
			screenFader.FadeIn(0.5f);
			yield return new WaitForSecondsRealtime(0.5f);

			Time.timeScale = 1;
			GameObject activeLevel = tr.FindChild(activeLevelString).gameObject;
			activeLevel.SetActive(false);
			levelCompleteWrapper.gameObject.SetActive(false);
			levelFailedWrapper.gameObject.SetActive(false);
			levelCompleteUI.SetActive(false);
			player.gameObject.SetActive(false);
			arrows.SetActive(false);
			worldSpecificObjects.SetActive(true);
			levelSelectUI.SetActive(true);
			levelIconns.SetActive(true);
			levelCam.SetActive(true);

			mouseLook.ResetJoystick();
			UpdateStarsAndGold();

			gameState = GameState.LEVELMENU;
			screenFader.FadeOut(0.5f);
		}
	}

	/// <summary>
	/// Fades the credits text in over 2 s, holds it for 16 s, fades it out over 2 s, then forces
	/// alpha to 0 in case the last frame stopped just short.
	/// </summary>
	IEnumerator CreditsTextFade()
	{
		float t = 0f;
		while (t < 2)
		{
			creditsText.color = new Color(1f,1f,1f, t / 2f);
			yield return null;
			t = t + Time.deltaTime;
		}
		yield return new WaitForSeconds(16f);

		t = 0f;
		while (t < 2)
		{
			creditsText.color = new Color(1f,1f,1f, 1f - t / 2f);
			yield return null;
			t = t + Time.deltaTime;
		}
		creditsText.color = new Color(1f,1f,1f,0);
	}

	/// <summary>
	/// Re-reads gold and the 10-level star total from ZPlayerPrefs and refreshes the start-menu and
	/// shop labels; it uses the same sum as Awake.
	/// </summary>
	public void UpdateStarsAndGold()
	{
		int gold = ZPlayerPrefs.GetInt("Gold");
		int stars = 0;
		for (int i = 1; i < 11; i++)
		{
			if (ZPlayerPrefs.HasKey("Level "+i.ToString()))
			{
				stars = stars + ZPlayerPrefs.GetInt("Level "+i.ToString());
			}
		}

		startGoldText.text = gold.ToString();
		shopGoldText.text = gold.ToString();
		startStarsText.text = stars.ToString()+" / 30";
	}

	/// <summary>
	/// Same achievement check, coroutine stop and ad rule as BackToLevelSelection, except that
	/// restarting "Level 10" can also trigger an ad.
	/// </summary>
	public void RestartLevel()
	{
		CheckAchievements();
		audioEngine.PlaySound(0,1f);
		StopAllCoroutines();

		adCounter++;
		if (adTimer < 0 && adCounter >= 2)
		{
			adTimer = 120f;
			adCounter = 0;
			if (Advertisement.IsReady())
				Advertisement.Show();
		}
		StartCoroutine(RestartLevelAnim());
	}

	/// <summary>
	/// Reloads the current level behind a fade. It clears the result screens, score and item
	/// effects, sets LEVEL, then turns the level object off and back on across one frame so its
	/// components go through disable and enable again before the player is moved back to "Start".
	/// </summary>
	IEnumerator RestartLevelAnim()
	{
		screenFader.FadeIn(0.5f);
		yield return new WaitForSeconds(0.5f);

		levelFailedWrapper.gameObject.SetActive(false);
		levelCompleteWrapper.gameObject.SetActive(false);
		levelCompleteUI.SetActive(false);
		levelCompleteStar1.gameObject.SetActive(false);
		levelCompleteStar2.gameObject.SetActive(false);
		levelCompleteStar3.gameObject.SetActive(false);

		score = 0;
		levelTargetCount = 0;
		maxLevelScore = 0;
		scoreText.text = "0";
		levelBonusText.rectTransform.localPosition = new Vector3(-15f, 0f, 0f);
		levelBonusText.color = new Color(1f, 0.74f, 0.21f, 0f);
		timeText.color = Color.white;
		levelItem1QtyText.rectTransform.localScale = Vector3.one;
		levelItem2QtyText.rectTransform.localScale = Vector3.one;
		levelItem3QtyText.rectTransform.localScale = Vector3.one;
		item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
		item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
		item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
		magicFrame1.color = item1Underlay1.color;
		magicFrame2.color = item1Underlay1.color;
		magicFrame3.color = item1Underlay1.color;
		magicFrame4.color = item1Underlay1.color;
		item1Underlay1.gameObject.SetActive(false);
		item1Underlay2.gameObject.SetActive(false);
		item1Underlay3.gameObject.SetActive(false);
		magicFrame1.gameObject.SetActive(false);
		magicFrame2.gameObject.SetActive(false);
		magicFrame3.gameObject.SetActive(false);
		magicFrame4.gameObject.SetActive(false);

		gameState = GameState.LEVEL;

		// The target count is zeroed above, before this reactivation, so targets that register on
		// enable count toward the fresh total.
		GameObject activeLevel = tr.FindChild(activeLevelString).gameObject;
		activeLevel.SetActive(false);
		yield return new WaitForEndOfFrame();

		activeLevel.SetActive(true);
		player.position = activeLevel.transform.FindChild("Start").position;
		player.rotation = activeLevel.transform.FindChild("Start").rotation;
		activeLevel.SetActive(true);
		player.gameObject.SetActive(true);
		arrows.SetActive(true);

		levelText.text = activeLevelString.ToUpper();
		levelUI.SetActive(true);
		mouseLook.enabled = true;
		audioEngine.FadeIn();
		screenFader.FadeOut(0.5f);

		StartCoroutine("GameTimer");
		yield return true;
	}

	/// <summary>
	/// Ignored if already paused. Setting timeScale to 0 freezes every deltaTime-driven loop,
	/// GameTimer included, until ContinueLevel or the return to level select sets it back to 1.
	/// </summary>
	public void PauseGame()
	{
		if (gameState != GameState.LEVELPAUSED)
		{
			audioEngine.PlaySound(0,1f);
			gameState = GameState.LEVELPAUSED;
			levelPauseText.text = activeLevelString.ToUpper();
			pauseWrapper.SetActive(true);
			Time.timeScale = 0;
		}
	}

	/// <summary>
	/// Resumes from pause by restoring LEVEL and timeScale 1.
	/// </summary>
	public void ContinueLevel()
	{
		audioEngine.PlaySound(0,1f);
		gameState = GameState.LEVEL;
		pauseWrapper.SetActive(false);
		Time.timeScale = 1;
	}

	/// <summary>
	/// Hides the pause and level UI, then takes the normal exit path, including its achievement
	/// check and ad rule.
	/// </summary>
	public void QuitLevel()
	{
		pauseWrapper.SetActive(false);
		levelUI.SetActive(false);
		BackToLevelSelection();
	}

	public void OpenSettings()
	{
		audioEngine.PlaySound(0,1f);
		howToPlayWrapper.SetActive(false);
		startWrapper.SetActive(false);
		settingsWrapper.SetActive(true);
	}

	public void CloseSettings()
	{
		audioEngine.PlaySound(1,1f);
		settingsWrapper.SetActive(false);
		startWrapper.SetActive(true);
	}

	/// <summary>
	/// Authentication is requested again if it has not succeeded, but the leaderboard UI is opened
	/// right away without waiting for that callback.
	/// </summary>
	public void OpenHighscores()
	{
		howToPlayWrapper.SetActive(false);
		settingsWrapper.SetActive(false);

		if (!playService)
		{
			PlayGamesPlatform.Activate ();
			Social.localUser.Authenticate ((bool success) => {
				playService = success;
			});
		}

		PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
	}

	public void OpenHowToPlay()
	{
		audioEngine.PlaySound(0,1f);
		howToPlayWrapper.SetActive(true);
	}

	public void CloseHowToPlay()
	{
		audioEngine.PlaySound(1,1f);
		howToPlayWrapper.SetActive(false);
	}

	/// <summary>
	/// StartCoroutine returns at the first yield, so the state is SHOP and the gold labels are
	/// refreshed before the camera swap finishes.
	/// </summary>
	public void GotoTheShop()
	{
		audioEngine.PlaySound(0,1f);
		StartCoroutine(GotoTheShopAnim());
		gameState = GameState.SHOP;
		UpdateStarsAndGold();
	}

	IEnumerator GotoTheShopAnim()
	{
		screenFader.FadeIn(0.5f);
		levelSelectUI.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		screenFader.FadeOut(0.5f);

		levelCam.SetActive(false);
		shopCamera.SetActive(true);
		shopObjects.SetActive(true);
	}

	public void ExitTheShop()
	{
		audioEngine.PlaySound(1,1f);
		StartCoroutine(ExitTheShopAnim());
		gameState = GameState.LEVELMENU;
		UpdateStarsAndGold();
	}

	/// <summary>
	/// Puts the shop labels back to white at normal scale in case a flash animation is still
	/// mid-way, then swaps back to the level-select camera behind the fade.
	/// </summary>
	IEnumerator ExitTheShopAnim()
	{
		item1QtyText.color = Color.white;
		item1QtyText.rectTransform.localScale = Vector3.one;
		item2QtyText.color = Color.white;
		item2QtyText.rectTransform.localScale = Vector3.one;
		item3QtyText.color = Color.white;
		item3QtyText.rectTransform.localScale = Vector3.one;
		shopGoldText.color = Color.white;
		shopGoldText.rectTransform.localScale = Vector3.one;

		screenFader.FadeIn(0.5f);
		shopObjects.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		shopCamera.SetActive(false);
		levelCam.SetActive(true);
		levelSelectUI.SetActive(true);

		screenFader.FadeOut(0.5f);
	}

	/// <summary>
	/// Every item costs 10000 gold. Gold is read from ZPlayerPrefs and not from a field, so it
	/// matches what level results saved; for example, 25000 gold buys one item and leaves 15000.
	/// Any other value of i, or too little gold, takes the failure path.
	/// </summary>
	public void BuyItem(int i)
	{
		bool purchased = false;
		int gold = ZPlayerPrefs.GetInt("Gold");

		if (i == 1)
		{
			if (gold >= 10000)
			{
				gold = gold - 10000;
				item1++;
				ZPlayerPrefs.SetInt("Item1", item1);
				purchased = true;
			}
		}
		else if (i == 2)
		{
			if (gold >= 10000)
			{
				gold = gold - 10000;
				item2++;
				ZPlayerPrefs.SetInt("Item2", item2);
				purchased = true;
			}
		}
		else if (i == 3)
		{
			if (gold >= 10000)
			{
				gold = gold - 10000;
				item3++;
				ZPlayerPrefs.SetInt("Item3", item3);
				purchased = true;
			}
		}

		if (purchased)
		{
			audioEngine.PlaySound(0,1f);
			ZPlayerPrefs.SetInt("Gold", gold);
			ZPlayerPrefs.Save();

			item1QtyText.text = item1.ToString();
			item2QtyText.text = item2.ToString();
			item3QtyText.text = item3.ToString();
			levelItem1QtyText.text = item1.ToString();
			levelItem2QtyText.text = item2.ToString();
			levelItem3QtyText.text = item3.ToString();
			startGoldText.text = gold.ToString();
			shopGoldText.text = gold.ToString();
			// Named coroutines are stopped before restarting so only one flash drives the labels
			// at a time; they must be started by string for StopCoroutine(string) to find them.
			StopCoroutine("ShopTextGreenFlashAnim");
			StartCoroutine("ShopTextGreenFlashAnim", i);
		}
		else
		{
			// On failure, all labels are reset and any green flash is cancelled, so the red flash
			// always starts from normal white labels.
			item1QtyText.color = Color.white;
			item1QtyText.rectTransform.localScale = Vector3.one;
			item2QtyText.color = Color.white;
			item2QtyText.rectTransform.localScale = Vector3.one;
			item3QtyText.color = Color.white;
			item3QtyText.rectTransform.localScale = Vector3.one;
			shopGoldText.color = Color.white;
			shopGoldText.rectTransform.localScale = Vector3.one;
			StopCoroutine("ShopTextRedFlashAnim");
			StopCoroutine("ShopTextGreenFlashAnim");
			StartCoroutine("ShopTextRedFlashAnim");
		}
	}

	/// <summary>
	/// Turns the gold label red and pops its scale along the easing curve for one second, then
	/// returns it to white at scale 1.
	/// </summary>
	IEnumerator ShopTextRedFlashAnim()
	{
		shopGoldText.color = Color.red;
		shopGoldText.rectTransform.localScale = Vector3.one;

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			// The curve 56t^5 - 175t^4 + 200t^3 - 100t^2 + 20t gives 0 at t=0 and 1 at t=1,
			// overshooting on the way: about 1.34 at t=0.2 and 0.81 at t=0.5. Here t/duration
			// leaves t unchanged because duration is 1.
			shopGoldText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			yield return null;
			t = t + Time.deltaTime;
		}
		shopGoldText.color = Color.white;
		shopGoldText.rectTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Shows a successful purchase by turning the gold label and the bought item's count green and
	/// popping both with the same curve; all labels are reset to white and scale 1 at the end.
	/// </summary>
	IEnumerator ShopTextGreenFlashAnim(int i)
	{
		item1QtyText.color = Color.white;
		item1QtyText.rectTransform.localScale = Vector3.one;
		item2QtyText.color = Color.white;
		item2QtyText.rectTransform.localScale = Vector3.one;
		item3QtyText.color = Color.white;
		item3QtyText.rectTransform.localScale = Vector3.one;
		shopGoldText.color = new Color(0.58f,0.74f,0f);
		shopGoldText.rectTransform.localScale = Vector3.one;

		if (i == 1)
		{
			item1QtyText.color = new Color(0.58f,0.74f,0f);
			item1QtyText.rectTransform.localScale = Vector3.one;
		}
		else if (i == 2)
		{
			item2QtyText.color = new Color(0.58f,0.74f,0f);
			item2QtyText.rectTransform.localScale = Vector3.one;
		}
		else if (i == 3)
		{
			item3QtyText.color = new Color(0.58f,0.74f,0f);
			item3QtyText.rectTransform.localScale = Vector3.one;
		}

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			shopGoldText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			if (i == 1)
			{
				item1QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			}
			else if (i == 2)
			{
				item2QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			}
			else if (i == 3)
			{
				item3QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			}
			yield return null;
			t = t + Time.deltaTime;
		}
		item1QtyText.color = Color.white;
		item1QtyText.rectTransform.localScale = Vector3.one;
		item2QtyText.color = Color.white;
		item2QtyText.rectTransform.localScale = Vector3.one;
		item3QtyText.color = Color.white;
		item3QtyText.rectTransform.localScale = Vector3.one;
		shopGoldText.color = Color.white;
		shopGoldText.rectTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Opens the game's store listing through a market URL.
	/// </summary>
	public void RateGame()
	{
		Application.OpenURL("market://details?id=com.examplestudio.bowisland");
	}

	/// <summary>
	/// Opens a store search for the publisher's other games.
	/// </summary>
	public void MoreGames()
	{
		Application.OpenURL("market://search?q=pub:examplestudio.example");
	}

	/// <summary>
	/// Counts down from 120 s by deltaTime and shows the time as MM:SS, floored. For example, 75.4
	/// s gives minutes 1 and seconds 15, shown as "01:15". Below 11 s the text turns red. The loop
	/// ends once the display has reached "00:00" or the timer is at or below 0, then calls TimesUp.
	/// </summary>
	IEnumerator GameTimer()
	{
		timer = 120;
		string niceTime = string.Empty;

		while (true)
		{
			if (timer > 0)
			{
				timer = timer - Time.deltaTime;
			}

			if (timer < 11)
			{
				timeText.color = new Color(1f, 0f, 0.25f);
				if (niceTime == "00:00")
				{
					break;
				}
			}
			if (timer <= 0)
			{
				break;
			}

			int minutes = Mathf.FloorToInt(timer / 60f);
			int seconds = Mathf.FloorToInt(timer - minutes * 60);
			niceTime = minutes.ToString("00")+":"+seconds.ToString("00");
			timeText.text = niceTime;
			// Any yielded value other than the special Unity instructions just waits one frame.
			yield return true;
		}
		TimesUp();
	}

	/// <summary>
	/// StopAllCoroutines ends item animations and anything else still running before the failure
	/// sequence starts.
	/// </summary>
	public void TimesUp()
	{
		StopAllCoroutines();
		StartCoroutine(TimesUpAnim());
	}

	/// <summary>
	/// Ends a level on timeout. Music fades and the level UI hides, then the score is still added
	/// to stored gold, but no stars are saved. ScoreAnim(0) counts the score up with no stars or
	/// bonus, the player is turned back to the start rotation, and the failed panel pops in with
	/// the easing curve.
	/// </summary>
	IEnumerator TimesUpAnim()
	{
		gameState = GameState.LEVELGAMEOVER;
		audioEngine.FadeOut();
		yield return new WaitForSeconds(0.5f);
		audioEngine.PlaySound(3,0.5f);
		levelUI.SetActive(false);
		mouseLook.SoftResetJoy();

		yield return new WaitForSeconds(0.5f);

		int prevGold = ZPlayerPrefs.GetInt("Gold");
		int gold = prevGold + score;
		ZPlayerPrefs.SetInt("Gold", gold);
		ZPlayerPrefs.Save();

		levelFailedHeaderText.text = activeLevelString.ToUpper();
		levelFailedWrapper.gameObject.SetActive(true);
		levelCompleteUI.SetActive(true);
		StartCoroutine(ScoreAnim(0));
		StartCoroutine(ResetPlayerRotation());

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			levelFailedWrapper.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			yield return null;
			t = t + Time.deltaTime;
		}
		levelFailedWrapper.localScale = Vector3.one;
	}

	/// <summary>
	/// Counted only while the state is LEVEL, so hits after completion, timeout or pause have no
	/// effect. Each call removes one target, and the call that brings the count to 0 stops the
	/// timer and every other coroutine and runs LevelCompleteAnim.
	/// </summary>
	public void SetScore(int amount)
	{
		if (gameState == GameState.LEVEL)
		{
			levelTargetCount--;
			score = score + amount;
			scoreText.text = score.ToString();

			if (levelTargetCount == 0)
			{
				StopAllCoroutines();
				StartCoroutine(LevelCompleteAnim());
			}
		}
	}

	/// <summary>
	/// Adds points without touching the target count or checking the state, so a bonus never
	/// completes the level.
	/// </summary>
	public void SetBonus(int amount)
	{
		score = score + amount;
		scoreText.text = score.ToString();
	}

	/// <summary>
	/// Sets LEVELCOMPLETE at once so further SetScore calls are ignored, then after the sound and
	/// UI change it works out stars, bonus gold and unlocks, saves them, and shows the results
	/// panel.
	/// </summary>
	IEnumerator LevelCompleteAnim()
	{
		audioEngine.FadeOut();
		gameState = GameState.LEVELCOMPLETE;
		yield return new WaitForSeconds(0.5f);
		audioEngine.PlaySound(2,0.5f);
		levelUI.SetActive(false);
		mouseLook.SoftResetJoy();

		yield return new WaitForSeconds(0.5f);

		levelCompleteHeaderText.text = activeLevelString.ToUpper()+" COMPLETE";
		int stars = 1;
		int prevStars = ZPlayerPrefs.GetInt(activeLevelString);
		int prevGold = ZPlayerPrefs.GetInt("Gold");

		// Score as a whole percent of the level's maximum. Example: max 1000 and score 700 gives
		// 70, which earns 2 stars and a bonus of 1000/2 = 500, so 1200 gold is added. Bonuses use
		// integer division, so a max of 1001 gives a 1-star bonus of 250. A percent of 0 matches
		// no branch: stars stays 1, no bonus is added, and the bonus text is left unchanged.
		int scorePercent = (int)Mathf.Round(100f / maxLevelScore * score);
		if (scorePercent > 0 && scorePercent < 65)
		{
			stars = 1;
			score = score + maxLevelScore / 4;
			levelBonusText.text = "+"+(maxLevelScore/4).ToString();
		}
		else if (scorePercent >= 65 && scorePercent < 80)
		{
			stars = 2;
			score = score + maxLevelScore / 2;
			levelBonusText.text = "+"+(maxLevelScore/2).ToString();
		}
		else if (scorePercent >= 80)
		{
			stars = 3;
			score = score + maxLevelScore;
			levelBonusText.text = "+"+maxLevelScore.ToString();
		}

		int gold = prevGold + score;
		ZPlayerPrefs.SetInt("Gold", gold);

		// Only a better result overwrites the level's stored stars, so replaying can never lower
		// them.
		if (stars > prevStars)
		{
			ZPlayerPrefs.SetInt(activeLevelString, stars);
		}

		// Parses the number from the level name and unlocks the next one by creating its key with
		// 0 stars. "Level 3" unlocks "Level 4", and "Level 10" creates "Level 11", which the
		// 10-level star sums never read.
		int nextLevel = int.Parse(activeLevelString.Replace("Level ", string.Empty));
		nextLevel++;

		if (!ZPlayerPrefs.HasKey("Level "+nextLevel.ToString()))
		{
			ZPlayerPrefs.SetInt("Level "+nextLevel.ToString(), 0);
		}
		ZPlayerPrefs.Save();

		levelCompleteWrapper.gameObject.SetActive(true);
		// The panel starts at scale 0 so the easing pop below grows it from nothing.
		levelCompleteWrapper.localScale = Vector3.zero;
		levelCompleteUI.SetActive(true);
		StartCoroutine(ScoreAnim(stars));
		StartCoroutine(ResetPlayerRotation());

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			levelCompleteWrapper.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			yield return null;
			t = t + Time.deltaTime;
		}

		levelCompleteWrapper.localScale = Vector3.one;
	}

	/// <summary>
	/// Runs alongside the result panel for 3 s. The shown score climbs linearly as score/3*t, so
	/// the final total (bonus already included) is reached near the end and then set exactly. When
	/// stars are earned, the first appears after 1 s, the second after 2 s and the third in the
	/// last 0.03 s. From 1 s the bonus text rises 100 units per second and fades in, and after 2 s
	/// it fades out.
	/// </summary>
	IEnumerator ScoreAnim(int starsCount)
	{
		int newScore;
		float t = 0f;
		float duration = 3f;

		while (t < duration)
		{
			newScore = (int)(score / 3f * t);
			levelCompleteScoreText.text = newScore.ToString();
			levelFailedScoreText.text = newScore.ToString();

			if (starsCount > 0)
			{
				if (starsCount == 1)
				{
					// The activeSelf check makes each star start its bounce only once; StartLevel
					// and RestartLevelAnim hide the stars again for the next result.
					if (t > 1 && !levelCompleteStar1.gameObject.activeSelf)
					{
						levelCompleteStar1.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar1));
					}
				}
				else if (starsCount == 2)
				{
					if (t > 1 && !levelCompleteStar1.gameObject.activeSelf)
					{
						levelCompleteStar1.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar1));
					}
					if (t > 2 && !levelCompleteStar2.gameObject.activeSelf)
					{
						levelCompleteStar2.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar2));
					}
				}
				else if (starsCount == 3)
				{
					if (t > 1 && !levelCompleteStar1.gameObject.activeSelf)
					{
						levelCompleteStar1.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar1));
					}
					if (t > 2 && !levelCompleteStar2.gameObject.activeSelf)
					{
						levelCompleteStar2.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar2));
					}
					if (t >= duration - 0.03f && !levelCompleteStar3.gameObject.activeSelf)
					{
						levelCompleteStar3.gameObject.SetActive(true);
						StartCoroutine(StarBouncer(levelCompleteStar3));
					}
				}

				if (t > 1)
				{
					if (!levelBonusText.gameObject.activeSelf)
					{
						levelBonusText.gameObject.SetActive(true);
					}
					levelBonusText.rectTransform.localPosition = new Vector3(-15f, 100f * (t - 1), 0f);
					levelBonusText.color = new Color(1f, 0.74f, 0.21f, 1f * (t - 1));
				}
				if (t > 2)
				{
					levelBonusText.color = new Color(1f, 0.74f, 0.21f, 1f - (t - 2));
				}
			}
			yield return true;
			t = t + Time.deltaTime;
		}
		levelBonusText.gameObject.SetActive(false);
		newScore = score;
		levelCompleteScoreText.text = newScore.ToString();
		levelFailedScoreText.text = newScore.ToString();
	}

	/// <summary>
	/// Plays the star sound and grows the star from 0 along the easing curve for one second.
	/// </summary>
	IEnumerator StarBouncer(RectTransform star)
	{
		audioEngine.PlaySound(4,0.3f);
		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			star.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			yield return null;
			t = t + Time.deltaTime;
		}
	}

	/// <summary>
	/// Turns mouse look off, then each frame lerps the player's rotation toward the level's "Start"
	/// rotation by 5×deltaTime until the two are within 1 degree.
	/// </summary>
	IEnumerator ResetPlayerRotation()
	{
		GameObject activeLevel = tr.FindChild(activeLevelString).gameObject;
		Quaternion wantedRotation = activeLevel.transform.FindChild("Start").rotation;

		mouseLook.enabled = false;

		while (true)
		{
			player.rotation = Quaternion.Lerp(player.rotation, wantedRotation, Time.deltaTime * 5f);

			if (Quaternion.Angle(player.rotation, wantedRotation) < 1f)
			{
				break;
			}
			yield return null;
		}
		yield return true;
	}

	/// <summary>
	/// On level select, a left click is raycast from the level camera. A hit on an object tagged
	/// "LevelIcon" passes that object's name to StartLevel, so icon names must match the level
	/// child names and prefs keys. The ad cooldown counts down on every frame, whatever the state.
	/// </summary>
	public void Update()
	{
		if (gameState == GameState.LEVELMENU && levelCam.activeSelf && Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = levelCamera.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.tag == "LevelIcon")
				{
					StartLevel(hit.transform.name);
				}
			}
		}
		adTimer = adTimer - Time.deltaTime;
	}

	/// <summary>
	/// Each target adds its score to the level maximum and raises the count of targets still to
	/// hit; SetScore undoes one count per hit.
	/// </summary>
	public void SetMaxLevelScore(int targetScore)
	{
		maxLevelScore = maxLevelScore + targetScore;
		levelTargetCount++;
	}

	public GameState GetGameState()
	{
		return gameState;
	}

	/// <summary>
	/// Spends one owned item if the count is above 0. Item 1 adds 10 s to the timer, item 2 freezes
	/// every target in the level, and item 3 calls the bow's multi-arrow mode. Starting an item
	/// animation first stops all three by name so their shared overlays are never driven by two at
	/// once. The counts and labels are shared with the shop, and prefs are saved only when an item
	/// was actually used.
	/// </summary>
	public void UseItem(int i)
	{
		bool itemUsed = false;

		if (i == 1)
		{
			if (item1 > 0)
			{
				item1--;
				ZPlayerPrefs.SetInt("Item1", item1);
				item1QtyText.text = item1.ToString();
				levelItem1QtyText.text = item1.ToString();
				timer += 10;
				StopCoroutine("Item1Anim");
				StopCoroutine("Item2Anim");
				StopCoroutine("Item3Anim");
				StartCoroutine("Item1Anim");
				itemUsed = true;
			}
		}
		else if (i == 2)
		{
			if (item2 > 0)
			{
				item2--;
				ZPlayerPrefs.SetInt("Item2", item2);
				item2QtyText.text = item2.ToString();
				levelItem2QtyText.text = item2.ToString();
				foreach (TargetBase tb in targets)
				{
					tb.Freeze();
				}
				StopCoroutine("Item1Anim");
				StopCoroutine("Item2Anim");
				StopCoroutine("Item3Anim");
				StartCoroutine("Item2Anim");
				itemUsed = true;
			}
		}
		else if (i == 3)
		{
			if (item3 > 0)
			{
				item3--;
				ZPlayerPrefs.SetInt("Item3", item3);
				item3QtyText.text = item3.ToString();
				levelItem3QtyText.text = item3.ToString();
				bow.SetMultiArrow();
				StopCoroutine("Item1Anim");
				StopCoroutine("Item2Anim");
				StopCoroutine("Item3Anim");
				StartCoroutine("Item3Anim");
				itemUsed = true;
			}
		}

		if (itemUsed)
		{
			audioEngine.PlaySound(0,1f);
			ZPlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Item 1 effect: the time text turns green and pops with the count label and underlay 1.
	/// Underlay 1's alpha rises with t for 1 s and falls back over another second, and the four
	/// frames copy its colour, so they fade in and out together. Everything is then hidden and the
	/// time text returns to white.
	/// </summary>
	IEnumerator Item1Anim()
	{
		audioEngine.PlaySound(5,1f);
		levelItem1QtyText.rectTransform.localScale = Vector3.one;
		levelItem2QtyText.rectTransform.localScale = Vector3.one;
		levelItem3QtyText.rectTransform.localScale = Vector3.one;
		item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
		item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
		item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
		item1Underlay1.gameObject.SetActive(true);
		item1Underlay2.gameObject.SetActive(true);
		item1Underlay3.gameObject.SetActive(true);
		magicFrame1.gameObject.SetActive(true);
		magicFrame2.gameObject.SetActive(true);
		magicFrame3.gameObject.SetActive(true);
		magicFrame4.gameObject.SetActive(true);

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		timeText.color = new Color(0.58f,0.74f,0f);

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			timeText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			levelItem1QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay1.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, t);
			magicFrame1.color = item1Underlay1.color;
			magicFrame2.color = item1Underlay1.color;
			magicFrame3.color = item1Underlay1.color;
			magicFrame4.color = item1Underlay1.color;
			yield return null;
			t = t + Time.deltaTime;
		}

		t = 1f;
		while (t > 0)
		{
			item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, t);
			magicFrame1.color = item1Underlay1.color;
			magicFrame2.color = item1Underlay1.color;
			magicFrame3.color = item1Underlay1.color;
			magicFrame4.color = item1Underlay1.color;
			yield return null;
			t = t - Time.deltaTime;
		}
		item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
		magicFrame1.color = item1Underlay1.color;
		magicFrame2.color = item1Underlay1.color;
		magicFrame3.color = item1Underlay1.color;
		magicFrame4.color = item1Underlay1.color;
		magicFrame1.gameObject.SetActive(false);
		magicFrame2.gameObject.SetActive(false);
		magicFrame3.gameObject.SetActive(false);
		magicFrame4.gameObject.SetActive(false);
		item1Underlay1.gameObject.SetActive(false);
		item1Underlay2.gameObject.SetActive(false);
		item1Underlay3.gameObject.SetActive(false);

		timeText.color = Color.white;
	}

	/// <summary>
	/// Same fade-in and fade-out as Item1Anim, driven by underlay 2 and the item 2 count label,
	/// with no change to the time text except resetting it to white.
	/// </summary>
	IEnumerator Item2Anim()
	{
		audioEngine.PlaySound(6,0.45f);
		timeText.color = Color.white;
		levelItem1QtyText.rectTransform.localScale = Vector3.one;
		levelItem2QtyText.rectTransform.localScale = Vector3.one;
		levelItem3QtyText.rectTransform.localScale = Vector3.one;
		item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
		item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
		item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
		item1Underlay1.gameObject.SetActive(true);
		item1Underlay2.gameObject.SetActive(true);
		item1Underlay3.gameObject.SetActive(true);
		magicFrame1.gameObject.SetActive(true);
		magicFrame2.gameObject.SetActive(true);
		magicFrame3.gameObject.SetActive(true);
		magicFrame4.gameObject.SetActive(true);

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			levelItem2QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay2.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, t);
			magicFrame1.color = item1Underlay2.color;
			magicFrame2.color = item1Underlay2.color;
			magicFrame3.color = item1Underlay2.color;
			magicFrame4.color = item1Underlay2.color;
			yield return null;
			t = t + Time.deltaTime;
		}

		t = 1f;
		while (t > 0)
		{
			item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, t);
			magicFrame1.color = item1Underlay2.color;
			magicFrame2.color = item1Underlay2.color;
			magicFrame3.color = item1Underlay2.color;
			magicFrame4.color = item1Underlay2.color;
			yield return null;
			t = t - Time.deltaTime;
		}
		item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
		magicFrame1.color = item1Underlay2.color;
		magicFrame2.color = item1Underlay2.color;
		magicFrame3.color = item1Underlay2.color;
		magicFrame4.color = item1Underlay2.color;
		magicFrame1.gameObject.SetActive(false);
		magicFrame2.gameObject.SetActive(false);
		magicFrame3.gameObject.SetActive(false);
		magicFrame4.gameObject.SetActive(false);
		item1Underlay1.gameObject.SetActive(false);
		item1Underlay2.gameObject.SetActive(false);
		item1Underlay3.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same pattern as Item2Anim, using underlay 3 and the item 3 count label.
	/// </summary>
	IEnumerator Item3Anim()
	{
		audioEngine.PlaySound(7,0.5f);
		timeText.color = Color.white;
		levelItem1QtyText.rectTransform.localScale = Vector3.one;
		levelItem2QtyText.rectTransform.localScale = Vector3.one;
		levelItem3QtyText.rectTransform.localScale = Vector3.one;
		item1Underlay1.color = new Color(item1Underlay1.color.r, item1Underlay1.color.g, item1Underlay1.color.b, 0);
		item1Underlay2.color = new Color(item1Underlay2.color.r, item1Underlay2.color.g, item1Underlay2.color.b, 0);
		item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
		item1Underlay1.gameObject.SetActive(true);
		item1Underlay2.gameObject.SetActive(true);
		item1Underlay3.gameObject.SetActive(true);
		magicFrame1.gameObject.SetActive(true);
		magicFrame2.gameObject.SetActive(true);
		magicFrame3.gameObject.SetActive(true);
		magicFrame4.gameObject.SetActive(true);

		float t = 0f;
		float duration = 1f;
		float ts;
		float b = 0f;
		float c = 1f;
		float tc;

		while (t < duration)
		{
			t = t/duration;
			ts = t * t;
			tc = ts * t;
			levelItem3QtyText.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay3.rectTransform.localScale = new Vector3(b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t), b + c * (56f * tc * ts + -175f * ts * ts + 200f * tc + -100f * ts + 20f * t));
			item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, t);
			magicFrame1.color = item1Underlay3.color;
			magicFrame2.color = item1Underlay3.color;
			magicFrame3.color = item1Underlay3.color;
			magicFrame4.color = item1Underlay3.color;
			yield return null;
			t = t + Time.deltaTime;
		}

		t = 1f;
		while (t > 0)
		{
			item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, t);
			magicFrame1.color = item1Underlay3.color;
			magicFrame2.color = item1Underlay3.color;
			magicFrame3.color = item1Underlay3.color;
			magicFrame4.color = item1Underlay3.color;
			yield return null;
			t = t - Time.deltaTime;
		}
		item1Underlay3.color = new Color(item1Underlay3.color.r, item1Underlay3.color.g, item1Underlay3.color.b, 0);
		magicFrame1.color = item1Underlay3.color;
		magicFrame2.color = item1Underlay3.color;
		magicFrame3.color = item1Underlay3.color;
		magicFrame4.color = item1Underlay3.color;
		magicFrame1.gameObject.SetActive(false);
		magicFrame2.gameObject.SetActive(false);
		magicFrame3.gameObject.SetActive(false);
		magicFrame4.gameObject.SetActive(false);
		item1Underlay1.gameObject.SetActive(false);
		item1Underlay2.gameObject.SetActive(false);
		item1Underlay3.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts hen hits for this session. Once the count reaches 10 and achievement 5 is not yet
	/// held, it checks achievements at once instead of waiting for the next exit or restart.
	/// </summary>
	public void HittedHenCount()
	{
		hittedHens++;

		if (hittedHens >= 10 && achievement5 == 0)
		{
			CheckAchievements();
		}
	}

	/// <summary>
	/// Recomputes the 10-level star total and grants achievements at 10, 20 and 30 stars, any stars
	/// on "Level 10", and 10 hen hits. Each one sets its field and stored flag to 1 before
	/// reporting. If a report fails, the callback sets the stored flag back to 0 while the field
	/// stays 1, so it is not retried this session; the stored value is what Awake reads on the next
	/// launch. The hen count is stored every time, but prefs are saved only when something was
	/// granted.
	/// </summary>
	public void CheckAchievements()
	{
		bool ach = false;
		int stars = 0;
		for (int i = 1; i < 11; i++)
		{
			if (ZPlayerPrefs.HasKey("Level "+i.ToString()))
			{
				stars = stars + ZPlayerPrefs.GetInt("Level "+i.ToString());
			}
		}

		if (achievement1 == 0 && stars >= 10)
		{
			achievement1 = 1;
			ZPlayerPrefs.SetInt("a1", 1);
			ach = true;
			Social.ReportProgress("ACHIEVEMENT_1_ID", 100.0f, (bool success) => {
				if (!success)
				{
					ZPlayerPrefs.SetInt("a1", 0);
				}
			});
		}
		if (achievement2 == 0 && stars >= 20)
		{
			achievement2 = 1;
			ZPlayerPrefs.SetInt("a2", 1);
			ach = true;
			Social.ReportProgress("ACHIEVEMENT_2_ID", 100.0f, (bool success) => {
				if (!success)
				{
					ZPlayerPrefs.SetInt("a2", 0);
				}
			});
		}
		if (achievement3 == 0 && stars >= 30)
		{
			achievement3 = 1;
			ZPlayerPrefs.SetInt("a3", 1);
			ach = true;
			Social.ReportProgress("ACHIEVEMENT_3_ID", 100.0f, (bool success) => {
				if (!success)
				{
					ZPlayerPrefs.SetInt("a3", 0);
				}
			});
		}
		if (achievement4 == 0)
		{
			if (ZPlayerPrefs.HasKey("Level 10"))
			{
				int lastLevelStars = ZPlayerPrefs.GetInt("Level 10");
				if (lastLevelStars > 0)
				{
					achievement4 = 1;
					ZPlayerPrefs.SetInt("a4", 1);
					ach = true;
					Social.ReportProgress("ACHIEVEMENT_4_ID", 100.0f, (bool success) => {
						if (!success)
						{
							ZPlayerPrefs.SetInt("a4", 0);
						}
					});
				}
			}
		}
		if (achievement5 == 0 && hittedHens >= 10)
		{
			achievement5 = 1;
			ZPlayerPrefs.SetInt("a5", 1);
			ach = true;
			Social.ReportProgress("ACHIEVEMENT_5_ID", 100.0f, (bool success) => {
				if (!success)
				{
					ZPlayerPrefs.SetInt("a5", 0);
				}
			});
		}
		ZPlayerPrefs.SetInt("Hens", hittedHens);
		if (ach)
		{
			ZPlayerPrefs.Save();
		}

		// The star total is what goes to the leaderboard, and only after a successful sign-in.
		if (playService)
		{
			Social.ReportScore(stars, leaderboardID, (bool success) => {
			});
		}
	}

	/// <summary>
	/// Cycles NORMAL → HIGH → LOW → NORMAL, storing the multipliers 1.3, 0.7 and 1. The current
	/// setting is read from the label text, so any other text leaves it unchanged.
	/// </summary>
	public void ChangeJoySensitivity()
	{
		if (sensitivityText.text == "SENSITIVITY: NORMAL")
		{
			sensitivityText.text = "SENSITIVITY: HIGH";
			ZPlayerPrefs.SetFloat("Sensitivity", 1.3f);
		}
		else if (sensitivityText.text == "SENSITIVITY: HIGH")
		{
			sensitivityText.text = "SENSITIVITY: LOW";
			ZPlayerPrefs.SetFloat("Sensitivity", 0.7f);
		}
		else if (sensitivityText.text == "SENSITIVITY: LOW")
		{
			sensitivityText.text = "SENSITIVITY: NORMAL";
			ZPlayerPrefs.SetFloat("Sensitivity", 1f);
		}

		ZPlayerPrefs.Save();
	}
}
