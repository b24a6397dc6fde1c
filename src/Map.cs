/*
 * On Awake, measures how far ground extends along positive x by casting rays straight down every 5
 * units from x = 0.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    private void Awake()
    {
        GetMapDimensions();
    }
    private void GetMapDimensions()
    {
        FlowDebug.Add("GetMapDimensions", 1);
        halfWidth = 0;
        // Stops at the first x with no ground hit, so halfWidth is that x: ground from 0 to 12
        // gives hits at 0, 5 and 10 and a result of 15. The scan is capped at 1000.
        while (halfWidth < 1000)
        {
            Vector3 origin = new Vector3(halfWidth, 10, 0);
            Vector3 end = new Vector3(halfWidth, 0, 0);
            if (Physics.Raycast(origin, Vector3.down, 50, LayerMask.GetMask("Ground")))
            {
                Debug.DrawLine(origin, end, Color.green, 100);
            }
            else
            {
                Debug.DrawLine(origin, end, Color.red, 100);
                return;
            }
            halfWidth += 5;
        }
    }
    public int halfWidth { get; private set; } = 1;
}
