/*
 * Draws an immediate-mode menu laid out in a fixed 1920x1080 space and scaled to the real screen.
 * currGUIState picks the page. The main page starts a game by locking the cursor, storing the
 * chosen gameTypeNames value under "LastGameType" in PlayerPrefs and loading scene 1. The options
 * page edits local copies of invert-Y, sensitivity and field of view, and writes them to
 * PlayerPrefs only when Save is pressed. Start loads those preferences with defaults, and Escape
 * quits in desktop players.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
    public Texture2D logo;
    public GUIStyle titleStyle;
    public GUIStyle buttonStyle;
    public GUIStyle descStyle;
    public GUIStyle titleInfoStyle;
    /// <summary>
    /// Reference resolution that every Rect in OnGUI is authored against.
    /// </summary>
    public float native_width;
    public float native_height;
    public GUIStates currGUIState;
    /// <summary>
    /// Working copies of the options; they reach PlayerPrefs only through Save or through the
    /// write-back in Start.
    /// </summary>
    private bool invertBool;
    private int sensitivity;
    private int FOV;

    public MainMenu()
    {
        native_width = 1920;
        native_height = 1080;
    }

    public virtual void Start()
    {
        currGUIState = GUIStates.MAIN;
        // Each key is read with a default and immediately written back, so on a first run the keys
        // exist with InvertY 0, Sensitivity 1 and FOV 60, the same FOV default RigidbodyFPS reads.
        invertBool = PlayerPrefs.GetInt("InvertY", 0) != 0;
        sensitivity = PlayerPrefs.GetInt("Sensitivity", 1);
        FOV = PlayerPrefs.GetInt("FOV", 60);
        PlayerPrefs.SetInt("InvertY", invertBool ? 1 : 0);
        PlayerPrefs.SetInt("Sensitivity",sensitivity);
        PlayerPrefs.SetInt("FOV",FOV);
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            // Quitting is limited to standalone desktop players; on any other platform Escape does
            // nothing here.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Application.Quit();
            }
        }
    }

    public virtual void OnGUI()
    {
        // Per-axis scale factors; on a 1280x720 screen both are about 0.667, so a button authored
        // at x=150 lands at x=100. Screens that are not 16:9 stretch the two axes unequally.
        var resize_width = Screen.width / native_width;
        var resize_height = Screen.height / native_height;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(resize_width, resize_height, 1));
        GUI.Box(new Rect(163, 8, 632, 316), logo, titleStyle);
        GUI.Label(new Rect(280, 300, 400, 50), "Alpha Build: Version 4.1a", descStyle);
        switch (currGUIState)
        {
            case GUIStates.MAIN:
                // Each game button stores the enum's integer value, so whatever reads
                // "LastGameType" must cast it back with the same enum.
                if (GUI.Button(new Rect(150, 360, 200, 50), new GUIContent("Time Attack", "2 minute time limit. Get 100,000 points.")))
                {
                    Screen.lockCursor = true;
                    PlayerPrefs.SetInt("LastGameType", (int)gameTypeNames.TimeAttack);
                    Application.LoadLevel(1);
                }

                if (GUI.Button(new Rect(380, 360, 200, 50), new GUIContent("Time Trial", "Get 150,000 points as fast as you can.")))
                {
                    Screen.lockCursor = true;
                    PlayerPrefs.SetInt("LastGameType", (int)gameTypeNames.TimeTrial);
                    Application.LoadLevel(1);
                }

                if (GUI.Button(new Rect(610, 360, 200, 50), new GUIContent("Free Mode", "No time limit. Be a cat forever.")))
                {
                    Screen.lockCursor = true;
                    PlayerPrefs.SetInt("LastGameType", (int)gameTypeNames.FreeMode);
                    Application.LoadLevel(1);
                }

                if (GUI.Button(new Rect(260, 450, 200, 50), "Options"))
                {
                    currGUIState = GUIStates.OPTIONS;
                }

                if (GUI.Button(new Rect(500, 450, 200, 50), "Quit"))
                {
                    Application.Quit();
                }

                // Drawn after the buttons that carry tooltip text, so it shows the tooltip of
                // whichever of them the mouse is over.
                GUI.Label(new Rect(320, 414, 320, 30), GUI.tooltip, buttonStyle);
                break;
            case GUIStates.OPTIONS:
                // Immediate-mode controls return the new value every frame, so assigning back to
                // the field is what keeps edits.
                invertBool = GUI.Toggle(new Rect(425, 365, 200, 30), invertBool, "Invert Y-Axis");
                GUI.Label(new Rect(290, 385, 380, 30), "Mouse Sensitivity: " + sensitivity);
                // The slider returns a float that the int cast truncates, so a thumb at 7.9 shows
                // 7; the range is 1 to 10, and 60 to 110 for FOV below.
                sensitivity = (int)GUI.HorizontalSlider(new Rect(290, 405, 380, 30), sensitivity, 1, 10);
                GUI.Label(new Rect(290, 430, 380, 30), "Field of View: " + FOV);
                FOV = (int)GUI.HorizontalSlider(new Rect(290, 450, 380, 30), FOV, 60, 110);
                // Back leaves edited values in the fields without saving them.
                if (GUI.Button(new Rect(295, 475, 100, 50), "Back"))
                {
                    currGUIState = GUIStates.MAIN;
                }

                // Reset restores the same defaults Start uses but persists nothing until Save.
                if (GUI.Button(new Rect(430, 475, 100, 50), "Reset"))
                {
                    invertBool = false;
                    sensitivity = 1;
                    FOV = 60;
                }

                if (GUI.Button(new Rect(565, 475, 100, 50), "Save"))
                {
                    PlayerPrefs.SetInt("InvertY", invertBool ? 1 : 0);
                    PlayerPrefs.SetInt("Sensitivity", sensitivity);
                    PlayerPrefs.SetInt("FOV", FOV);
                    currGUIState = GUIStates.MAIN;
                }

                break;
        }

        // The footer is drawn outside the switch, so it appears on both pages.
        GUI.Label(new Rect(8, 540, 900, 32), "Game is in development by and Copyright © 2014 Chris Jalrito (@Welvizo). \nMore info at www.catlateraldamage.example and @CatlateralDMG.", titleInfoStyle);
    }
}
