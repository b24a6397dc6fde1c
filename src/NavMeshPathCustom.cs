/*
 * Holds a list of path corners and a status modeled on NavMeshPath, filled from a NavMesh path or
 * one point at a time. A new or cleared path reports PathInvalid; AddPoint leaves the status
 * unchanged, and only AddPointsFromNavMeshPath copies a status in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

public class NavMeshPathCustom {
    public List<Vector3> corners;
    public NavMeshPathStatus pathStatus;

    public NavMeshPathCustom(){
        corners = new List<Vector3>();
        pathStatus = NavMeshPathStatus.PathInvalid;
    }

    public void AddPoint(Vector3 point){
        corners.Add(point);
    }

    public void Clear(){
        corners.Clear();
        pathStatus = NavMeshPathStatus.PathInvalid;
    }

    public void AddPointsFromNavMeshPath(NavMeshPath path, float pathOffsetX = 0, float pathOffsetZ = 0){
        for(int i = 0, count = path.corners.Length; i < count; i++){
            // Offsets shift each corner in x and z only, so offset (2, -1) moves (0,0,5) to
            // (2,0,4).
            corners.Add(path.corners[i] + new Vector3(pathOffsetX, 0, pathOffsetZ));
        }
        pathStatus = path.status;
    }

    public void Draw(float time){
        // Draws count-1 segments between consecutive corners, so fewer than two corners draw
        // nothing.
        for(int i = 0, count = corners.Count; i < count -1; i++){
            Debug.DrawLine(corners[i], corners[i+1], Color.red, time);
        }
    }

}
