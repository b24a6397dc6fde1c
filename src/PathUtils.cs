/*
 * Draws a NavMesh path as red debug lines between consecutive corners, each lasting 100 seconds; a
 * null path or one with fewer than two corners draws nothing.
 */
using UnityEngine;
using UnityEngine.AI;

public class PathUtils
{
    void Start()
    {
        
    }

    public static void DrawPath(NavMeshPath path)
    {
        if (path != null && path.corners.Length > 1)
        {
            for (int i = 0; i < path.corners.Length - 1; i++)
            {
                Debug.DrawLine(path.corners[i], path.corners[i + 1], Color.red, 100f);
            }
        }
    }
}
