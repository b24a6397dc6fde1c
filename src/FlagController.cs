using UnityEngine;

/// <summary>
/// Another side's units wind captured down until the flag changes owner; the owner's units wind
/// it up to capturedMax.
/// </summary>
public class FlagController : MonoBehaviour
{
    public float captured;
    public float capturedMax = 100f;
    public float captureSpeed = 10f;
    public Team team;

    void Awake()
    {
        team = GetComponent<Team>();
    }

    public void Capture(Team capturer, string capturerName)
    {
        if (team.teamID != capturer.teamID)
        {
            captured -= captureSpeed;
            if (captured <= 0)
            {
                captured = 0;
                team.teamID = capturer.teamID;
                Debug.Log("Flag " + gameObject.name + " taken by " + capturerName);
                AIFortificationBuilder fortificationBuilder = GetComponent<AIFortificationBuilder>();
                if (fortificationBuilder != null)
                {
                    fortificationBuilder.createStep = 0;
                }
            }
        }
        else
        {
            captured = Mathf.Min(captured + captureSpeed, capturedMax);
        }
    }
}
