/*
 * Every ten seconds, checks whether an AI-owned water unit carrying passengers has moved less than
 * five units since the last check, and if so makes its transport drop them off. DetectDud must be
 * called every frame for the countdown to advance.
 */
using UnityEngine;

public class DudDetector
{
    Vector3 position10SecAgo;
    float timeToNextDudCheck;
    UnitController unit;

    public DudDetector (UnitController unit)
    {
        this.unit = unit;
        position10SecAgo = unit.transform.position;
    }

    public void DetectDud ()
    {
        if (unit.team == null || unit.team.teamID == null)
        {
            return;
        }

        if (timeToNextDudCheck < 0f)
        {
            timeToNextDudCheck = 10f;

            if (!unit.team.teamID.isAIPlayer)
            {
                return;
            }

            bool hasBarelyMoved = Vector3.Distance(unit.transform.position, position10SecAgo) < 5f; // hasn't moved much in a while?
            // The reference position is reset on every check, so movement is measured over each
            // ten-second window.
            position10SecAgo = unit.transform.position;

            if (hasBarelyMoved &&
                unit.isWaterUnit && unit.transport != null && unit.transport.passengers.Count > 0)
            {
                unit.transport.DropOffPassengers();
            }
        } else
        {
            timeToNextDudCheck -= Time.deltaTime;
        }
    }
}
