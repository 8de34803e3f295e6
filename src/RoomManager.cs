/*
 * Runs a round's rules and HUD. Start picks the mode from the saved LastGameType preference.
 * Update advances that mode's timer and combo each frame. OnGUI draws the timer, score, ticker,
 * end screens and pause menu. Each ObjHitFloor call adds points to an open combo, which Update
 * banks into the score once half a second passes with no further call. Pause and game over both
 * set Time.timeScale to 0, which freezes the timers and the combo countdown because they advance
 * by Time.deltaTime; TimeAttack counts its gameTimer down and TimeTrial counts its gameTimer up.
 */
using UnityEngine;

[System.Serializable]
public class RoomManager : MonoBehaviour
{
	public string version;
	public gameTypeNames gameType;
	public TimeAttackInfo TimeAttack = new TimeAttackInfo();
	public FreeModeInfo FreeMode = new FreeModeInfo();
	public CatOpsInfo CatOps = new CatOpsInfo();
	public TimeTrialInfo TimeTrial = new TimeTrialInfo();
	private int score = 0;
	private float scoreMultiplier = 0;
	private float comboTimer = 0.0f;
	private int tempScore = 0;
	private string tempObjList = "";
	private GameObject[] objects;
	private int objectsHit = 0;
	private UnityScript.Lang.Array objectsList = new UnityScript.Lang.Array();
	public float native_width = 1920;
	public float native_height = 1080;
	public GUIStyle timerStyle;
	public GUIStyle objHitStyle;
	public GUIStyle tickerStyle;
	public GUIStyle buttonStyle;
	[HideInInspector]
	public bool gameOver = false;
	[HideInInspector]
	public bool paused = false;
	private string[] hitVerbList = new string[] {"Swatted down", "Knocked over", "Beat down", "Smashed", "Smacked down"};
	private string timerDisplay;
	private string tickerDisplay;
	private float textTimer = -1f;
	private bool newTimeRecord = false;

	public virtual void Start()
	{
		// GetInt returns 0 when the key is absent; a value matching CatOps, or matching no mode,
		// leaves gameType as set in the Inspector.
		int tempGameType = PlayerPrefs.GetInt("LastGameType");
		if (tempGameType == (int)gameTypeNames.TimeAttack)
		{
			gameType = gameTypeNames.TimeAttack;
		}
		else if (tempGameType == (int)gameTypeNames.FreeMode)
		{
			gameType = gameTypeNames.FreeMode;
		}
		else if (tempGameType == (int)gameTypeNames.CatOps)
		{
		}
		else
		{
			if (tempGameType == (int)gameTypeNames.TimeTrial)
			{
				gameType = gameTypeNames.TimeTrial;
			}
		}
		objects = GameObject.FindGameObjectsWithTag("PhysObj");
		objectsHit = 0;

		// Only the two timed modes get a starting timer string; the other modes show no timer.
		switch (gameType)
		{
			case gameTypeNames.TimeAttack:
				tickerDisplay = "";
				timerDisplay = "Time: " + getTimeString(TimeAttack.gameTimer);
				break;
			case gameTypeNames.TimeTrial:
				tickerDisplay = "";
				timerDisplay = "Time: " + getTimeString(TimeTrial.gameTimer);
				break;
		}
		// Time.timeScale carries over when a level is reloaded, so a round restarted from a pause
		// or game-over screen would otherwise begin frozen.
		Time.timeScale = 1;
	}

	public virtual void Update()
	{
		// Update keeps running while paused, so the Start button can still unpause even though
		// Time.deltaTime is 0.
		if (Input.GetButtonDown("Start") && paused == false)
		{
			Time.timeScale = 0;
			Screen.showCursor = true;
			Screen.lockCursor = false;
			paused = true;
		}
		else if (Input.GetButtonDown("Start") && paused == true)
		{
			Time.timeScale = 1;
			Screen.lockCursor = true;
			paused = false;
		}
		// Once the cursor has been freed, a swat button re-locks it, but only during active play.
		if ((Input.GetButtonDown("Swat1") || Input.GetButtonDown("Swat2")) || Input.GetButtonDown("Swat3"))
		{
			if (Screen.lockCursor == false && gameOver == false && paused == false)
			{
				Screen.lockCursor = true;
			}
		}

		// Game-type specific behavior
		switch (gameType)
		{
			case gameTypeNames.TimeAttack:
				if (!(gameOver))
				{
					// Combo countdown: each hit resets comboTimer to 0.5, and when it runs out the
					// combo is banked as multiplier times summed points, then cleared. For
					// example, hits worth 100 and 50 give tempScore 150 and multiplier 2, so 300
					// is added.
					if (comboTimer > 0)
					{
						comboTimer -= Time.deltaTime;
					}
					else
					{
						comboTimer = 0f;
						score = (int)(score + scoreMultiplier * tempScore);
						tempScore = 0;
						scoreMultiplier = 0f;
						tempObjList = "";
						tickerDisplay = "";
					}
					// The else branch clamps the timer to 0, so game over is detected on the frame
					// after the timer reaches 0.
					if (!(TimeAttack.gameTimer > 0f))
					{
						// A combo still open when time runs out is banked into the final score.
						score = (int)(score + scoreMultiplier * tempScore);
						Time.timeScale = 0f;
						timerDisplay = "Time: 0:00";
						Screen.lockCursor = false;
						Screen.showCursor = true;
						gameOver = true;
					}
					else
					{
						TimeAttack.gameTimer = Mathf.Max(TimeAttack.gameTimer - Time.deltaTime, 0f);
						timerDisplay = "Time: " + getTimeString(TimeAttack.gameTimer);
					}
				}
				break;
			case gameTypeNames.FreeMode:
			break;
			case gameTypeNames.CatOps:
			break;
			case gameTypeNames.TimeTrial:
				if (!(gameOver))
				{
					if (comboTimer > 0f)
					{
						comboTimer -= Time.deltaTime;
					}
					else
					{
						comboTimer = 0f;
						score = (int)(score + scoreMultiplier * tempScore);
						tempScore = 0;
						scoreMultiplier = 0f;
						tempObjList = "";
						tickerDisplay = "";
					}
					// Only banked score counts here, so the last combo must close before the
					// target is reached and the clock stops.
					if (score >= TimeTrial.targetScore)
					{
						Time.timeScale = 0f;
						Screen.lockCursor = false;
						Screen.showCursor = true;
						// Only a time strictly lower than the stored best is saved; the 999999
						// default makes the first finish a record.
						if (!(TimeTrial.gameTimer >= PlayerPrefs.GetFloat("BestTimeTrial", 999999f)))
						{
							newTimeRecord = true;
							PlayerPrefs.SetFloat("BestTimeTrial", TimeTrial.gameTimer);
						}
						gameOver = true;
					}
					else
					{
						TimeTrial.gameTimer = TimeTrial.gameTimer + Time.deltaTime;
						timerDisplay = "Time: " + getTimeString(TimeTrial.gameTimer);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Each call restarts the 0.5 second combo window, adds the points to tempScore and adds 1 to
	/// scoreMultiplier, so the combo's value grows with both the number of hits and their points.
	/// </summary>
	public virtual void ObjHitFloor(string name, int points)
	{
		comboTimer = 0.5f;
		objectsHit++;
		objectsList.push(name);
		if (!(comboTimer <= 0))
		{
			tempScore = tempScore + points;
			scoreMultiplier = scoreMultiplier + 1;
		}
		UpdateGUI(name);
	}

	public virtual void OnGUI()
	{
		// The GUI is laid out in native_width by native_height units and scaled on each axis; at
		// 960x540 against 1920x1080, rx and ry are both 0.5.
		float rx = Screen.width / native_width;
		float ry = Screen.height / native_height;
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(rx, ry, 1));
		GUI.Label(new Rect(16, 16, 200, 40), "Version: " + version, tickerStyle);

		if (!(paused))
		{
			switch (gameType)
			{
				case gameTypeNames.TimeAttack:
					if (!(gameOver))
					{
						GUI.Label(new Rect(300, 30, 360, 60), timerDisplay, timerStyle);
						GUI.Label(new Rect(330, 100, 300, 30), score.ToString("n0"), objHitStyle);
						GUI.Label(new Rect(60, 495, 840, 90), tickerDisplay, tickerStyle);
					}
					else
					{
						// Win or loss is decided only when the end screen is drawn, by comparing
						// the final score with TimeAttack.targetScore.
						if (score >= TimeAttack.targetScore)
						{
							GUI.Label(new Rect(300, 120, 360, 75), "You Win!", timerStyle);
							GUI.Label(new Rect(270, 195, 420, 60), "Score: " + score.ToString("n0"), timerStyle);
						}
						else
						{
							GUI.Label(new Rect(300, 120, 360, 75), "You Lose...", timerStyle);
							GUI.Label(new Rect(270, 195, 420, 60), "Score: " + score.ToString("n0"), timerStyle);
						}
						if (GUI.Button(new Rect(380, 330, 200, 50), "Play Again?"))
						{
							// Reloading the current level restarts the round, and Start then
							// resets the time scale.
							Application.LoadLevel(Application.loadedLevel);
						}
						if (GUI.Button(new Rect(380, 405, 200, 50), "Title Screen"))
						{
							Application.LoadLevel(0);
						}
					}
					break;
				case gameTypeNames.FreeMode:
				break;
				case gameTypeNames.CatOps:
				break;
				case gameTypeNames.TimeTrial:
					if (!(gameOver))
					{
						GUI.Label(new Rect(300, 30, 360, 60), timerDisplay, timerStyle);
						GUI.Label(new Rect(330, 100, 300, 30), score.ToString("n0"), objHitStyle);
						GUI.Label(new Rect(60, 495, 840, 90), tickerDisplay, tickerStyle);
					}
					else
					{
						if (newTimeRecord)
						{
							GUI.Label(new Rect(300, 120, 360, 75), "New Record!", timerStyle);
						}
						else
						{
							GUI.Label(new Rect(300, 120, 360, 75), "Game Over", timerStyle);
						}
						GUI.Label(new Rect(270, 195, 420, 60), "Time: " + getTimeString(TimeTrial.gameTimer), timerStyle);
						GUI.Label(new Rect(270, 250, 420, 60), "Best: " + getTimeString(PlayerPrefs.GetFloat("BestTimeTrial")), timerStyle);
						if (GUI.Button(new Rect(380, 330, 200, 50), "Play Again?"))
						{
							Application.LoadLevel(Application.loadedLevel);
						}
						if (GUI.Button(new Rect(380, 405, 200, 50), "Title Screen"))
						{
							Application.LoadLevel(0);
						}
					}
					break;
			}
		}
		else
		{
			GUI.Label(new Rect(300, 45, 360, 60), "Pawse Menu", timerStyle);
			if (GUI.Button(new Rect(380, 150, 200, 50), "Resume"))
			{
				// Performs the same unpause steps as pressing the Start button in Update.
				Time.timeScale = 1;
				Screen.lockCursor = true;
				paused = false;
			}
			if (GUI.Button(new Rect(380, 225, 200, 50), "Restart"))
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			if (GUI.Button(new Rect(380, 375, 200, 50), "Exit"))
			{
				Application.LoadLevel(0);
			}
		}
	}

	public virtual void UpdateGUI(string name)
	{
		// Joins object names with " + " for the current combo; tempObjList is cleared when the
		// combo is banked, so the ticker shows, for example, "150 x 2" above "A + B".
		tempObjList = tempObjList != "" ? (tempObjList + " + ") + name : name;
		tickerDisplay = tempScore.ToString("n0") + " x " + scoreMultiplier + "\n" + tempObjList;
	}

	public virtual string getTimeString(float t)
	{
		// Hours are dropped: 125.5 gives minutes 2 and seconds 5.5, formatted as "02:05.50", while
		// 3700 gives "01:40.00".
		int minutes = (int)((t % 3600) / 60);
		float seconds = t % 60;
		return (minutes.ToString("00") + ":") + seconds.ToString("00.00");
	}
}
