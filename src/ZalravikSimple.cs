/*
 * Drives a SLAM engine from an on-screen menu with two screens. Before init, three toolbars set
 * the engine's work mode, init type and camera mode on every GUI pass, and InitSlam starts the
 * engine. Afterwards, buttons toggle the background, start or stop tracking, save data, quit, or
 * release the engine, which brings back the first screen. The engine's recognition callback sets
 * the status text drawn mid-screen.
 */
using UnityEngine;

public class ZalravikSimple : MonoBehaviour
{

    private Zalravik.Slam.ZalraVikSlamEngine zalravikSlam;
    /// <summary>
    /// Switches OnGUI between the setup menu and the control menu; it is set only when InitSlam is
    /// pressed and cleared by Release.
    /// </summary>
    private bool m_initSeleted =false;

    private int m_workmode;
    private int m_inittype;
    private int m_camersetting;

    private bool m_isTracking;
    private string m_logText = string.Empty;

    void Awake()
    {
        // Needs an object named "ZalraVikSlamCamera" with a ZalraVikSlamEngine. Without it, Find
        // returns null and this line throws. With autoStart off, nothing runs until InitSlam is
        // pressed.
        zalravikSlam = GameObject.Find("ZalraVikSlamCamera").GetComponent<Zalravik.Slam.ZalraVikSlamEngine>();
        zalravikSlam.autoStart = false;
        zalravikSlam.showBackGround = true;
        zalravikSlam.RecognizedEvent += RecognizedEvent;
    }
    private void OnGUI()
    {
        GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 200, 100), m_logText);

        if(!m_initSeleted)
        {
            GUI.Label(new Rect(10, 10, 200, 50), "Choose init mode.");

            m_workmode = GUI.Toolbar(new Rect(10, 60, 300, 50), m_workmode, new string[]{ "PRECISION", "BALANCE", "PERFORMANCE" });
            // Toolbar indexes start at 0 but the work mode is cast from the index plus 1, so
            // PRECISION maps to value 1; the other two toolbars are cast with no offset.
            zalravikSlam.workMode = (Zalravik.Slam.ZALRAVIK_SLAM_WORK_MODE)(m_workmode + 1);
            m_inittype = GUI.Toolbar(new Rect(10, 110, 400, 50), m_inittype,
                new string[] { "SINGLE", "RECOG_2D", "USEMAP", "MUTI_2D" });
            zalravikSlam.initMode = (Zalravik.Slam.ZALRAVIK_SLAM_INIT_TYPE)m_inittype;
            m_camersetting = GUI.Toolbar(new Rect(10, 160, 300, 50), m_camersetting, new string[] { "Single", "Double", "Calibration" });
            zalravikSlam.cameraMode = (Zalravik.Slam.ZALRAVIK_SLAM_CAMERA_MODE)m_camersetting;

            if(GUI.Button(new Rect(10, 220, 100, 50), "InitSlam"))
            {
                // The engine is initialized before tracking starts, and m_isTracking is set to
                // match, so the first press of the Tracking button stops it.
                zalravikSlam.InitSlam();
                zalravikSlam.StartTracking();
                m_isTracking = true;
                m_initSeleted = true;
            }
        }
        else
        {
            //Change background mode.
            if (GUI.Button(new Rect(10, 10, 100, 50), "BackGround"))
            {
                zalravikSlam.EnableBackgroundOrNot(!zalravikSlam.showBackGround);
            }

            //Start or stop slam
            if (GUI.Button(new Rect(110, 10, 100, 50), "Tracking"))
            {
                m_isTracking = !m_isTracking;
                if (m_isTracking)
                {
                    zalravikSlam.StartTracking();
                }
                else
                {
                    zalravikSlam.StopTracking();
                }
            }

            // save slam data.
            if (GUI.Button(new Rect(10, 110, 100, 50), "SaveData"))
            {
                //store map data.
                zalravikSlam.SaveData();
            }

            //close app.
            if (GUI.Button(new Rect(10, 200, 100, 50), "Close"))
            {
                Application.Quit();

            }

            //release slam resource.
            if (GUI.Button(new Rect(10, 320, 100, 50), "Release"))
            {
                // After release the setup menu shows again, so the choices can be made anew and
                // InitSlam pressed again.
                zalravikSlam.ReleaseSlam();
                m_initSeleted = false;
            }
        }
    }

    //recognition event callback ,log on screen.
    private void RecognizedEvent(bool isRecogized,string pFileName)
    {
        // Logs the file name on every callback; only the flag decides whether the text reads
        // Tracked or Lost.
        Debug.Log(pFileName);
        if (isRecogized)
        {
            m_logText = "Tracked";
        }
        else
        {
            m_logText = "Lost";
        }
    }
}
