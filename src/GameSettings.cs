/*
 * Holds per-match settings and merges two separate pause flags, one for the PC player and one for
 * the VR player, into Time.timeScale each frame. The pause, resume and toggle methods only set a
 * flag, and the time scale changes on the next Update.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    public float gameSpeed = 1f;
    public bool doubleSpeed;
    public int maxUnitsPerTeam;
    public int maxBuildingsPerTeam;
    public bool cheatCodeFasterSpawning;

    // true either when paused on PC or VR
    private bool PCPlayerPaused;
    private bool VRPlayerPaused;

    // Start is called before the first frame update
    void Start()
    {
        // doubleSpeed is applied once in Start, so changing it later does not change gameSpeed.
        if (doubleSpeed)
        {
            gameSpeed *= 2f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If either player pauses, time freezes; both must resume before the time scale returns to
        // 1.
        if (PCPlayerPaused || VRPlayerPaused)
        {
            Time.timeScale = 0f;
        } else
        {
            Time.timeScale = 1f;
        }
    }

    public void PauseGamePC ()
    {
        Debug.Log("PauseGamePC");
        PCPlayerPaused = true;
    }

    public void ResumeGamePC()
    {
        Debug.Log("ResumeGamePC");
        PCPlayerPaused = false;
    }

    public void ToggleGamePausedPC()
    {
        Debug.Log("ToggleGamePausedPC");
        PCPlayerPaused = !PCPlayerPaused;
    }

    public void PauseGameVR()
    {
        VRPlayerPaused = true;
    }

    public void ResumeGameVR()
    {
        VRPlayerPaused = false;
    }

    public void ToggleGamePausedVR()
    {
        VRPlayerPaused = !VRPlayerPaused;
    }
}
