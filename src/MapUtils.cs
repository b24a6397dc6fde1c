using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Static map queries built on a downward sphere cast that tells Water from Ground, plus ring and
/// ray sampling around a point.
/// </summary>
public class MapUtils : MonoBehaviour {
    private void Start() {

    }

    //Check whether there is water at the point
    public static bool WaterAtPoint(Vector3 point) {
        RaycastHit hit;
        LayerMask waterAndGroundMask = LayerMask.GetMask(new string[] { "Water", "Ground" });
        if (Physics.SphereCast(point + new Vector3(0, 50, 0), 1, Vector3.down, out hit, 60f, waterAndGroundMask)) {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Water")) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Samples 72 points on a radius-3 circle and sums the offsets of those in water. The result is
    /// the -atan2 heading of that sum turned by 180 degrees; with no water nearby the sum is zero
    /// and it returns 180.
    /// </summary>
    public static float DirectionToWaterAtPoint(Vector3 point) {
            float xvel = 0;
            float zvel = 0;
            for (int i = 0; i < 360; i += 5) {
                Vector3 newPoint = point + new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * 3, 0, Mathf.Sin(i * Mathf.Deg2Rad) * 3);
                if (WaterAtPoint(newPoint)) {
                    xvel += newPoint.x - point.x;
                    zvel += newPoint.z - point.z;
                }
            }
            return -(Mathf.Atan2(zvel, xvel) * Mathf.Rad2Deg) + 180;
        }
    /// <summary>
    /// Counts water and land over 72 samples at radius 3. The difference must be under 20, which
    /// means 27 to 45 water samples; all-land and all-water points fail.
    /// </summary>
    public static bool IsShoreline(Vector3 point) {

        int landPointsFound = 0;
        int waterPointsFound = 0;

        for (int i = 0; i < 360; i += 5) {
            Vector3 newPoint = point + new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * 3, 0, Mathf.Sin(i * Mathf.Deg2Rad) * 3);
            if (WaterAtPoint(newPoint)) {
                waterPointsFound++;
            } else {
                landPointsFound++;
            }
        }

        return(Mathf.Abs(landPointsFound - waterPointsFound) < 20);
    }
    /// <summary>
    /// Searches rings from 0.1 out to 500 in steps of 0.5, in 12 directions 30 degrees apart. It
    /// returns the first water sample pushed 1.2 times further out with y set to 0, or Vector3.zero
    /// if none is found.
    /// </summary>
    public static Vector3 NearestWaterPoint(Vector3 point) {
       
            for (float distance = 0.1f; distance < 500; distance += 0.5f) {
                for (int i = 0; i < 360; i += 30) {
                    Vector3 direction = new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * distance, 0,
                       Mathf.Sin(i * Mathf.Deg2Rad) * distance);
                    if (WaterAtPoint(point + direction)) {
                        Vector3 newPoint = point + (direction * 1.2f);
                        newPoint.y = 0f;
                        return newPoint;
                    }
                }
            }

        Debug.LogWarning("No nearest water point found");
        return Vector3.zero;
    }
    /// <summary>
    /// For each of 12 angles it finds the first water reachable by a land path, starting at the
    /// previous best distance. The found distances can therefore only grow, and the last one found
    /// wins. It returns the input point if none is found.
    /// </summary>
    public static Vector3 FurthestWaterPoint(Vector3 point) {
        //Search angles for water
        
            float returnDistance = 1;
            Vector3 returnPoint = point;
            for (int i = 0; i < 360; i += 30) {
                for (float distance = returnDistance; distance < 200; distance++) {
                    Vector3 direction = new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * distance, 0,
                        Mathf.Sin(i * Mathf.Deg2Rad) * distance);

                    if (WaterAtPoint(point + direction)) {
                        if(IsLandPath(point,point + direction)){
                        returnDistance = distance;
                        Vector3 newPoint = point + (direction * 1.2f);
                        newPoint.y = 0f;
                        returnPoint = newPoint;
                        break;
                        }
                    }
                }
            }
            return returnPoint;
    }
    /// <summary>
    /// Along each angle it walks out until the first water and keeps the farthest land-path sample.
    /// Later angles start at that distance, so the result only moves outward, and it returns the
    /// input point if nothing is found.
    /// </summary>
    public static Vector3 FurthestLandPoint(Vector3 point) {
            float returnDistance = 5;
        
            Vector3 returnPoint = point;
            for (int i = 0; i < 360; i += 30) {
                bool found = false;
                for (float distance = returnDistance; distance < 100; distance++) {
                    Vector3 direction = new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * distance, 0,
                        Mathf.Sin(i * Mathf.Deg2Rad) * distance);

                    if (WaterAtPoint(point + direction)) {
                        break;
                    }

                    if (IsLandPath(point, point + direction)) {
                        found = true;
                        returnDistance = distance;
                        Vector3 newPoint = point + (direction * 1.2f);
                        newPoint.y = 0f;
                        returnPoint = newPoint;
                    }
                }
                // A direction with no land path goes on to the next angle.
                if (!found) {
                    continue;
                }
            }
            return returnPoint;
    }


    /// <summary>
    /// Returns the first sample not in water, without the 1.2 push and with its y kept, or
    /// Vector3.zero if none lies within 300.
    /// </summary>
    public static Vector3 NearestLandPoint(Vector3 point) {
        for (float distance = 1f; distance < 300; distance += 0.5f) {
            for (int i = 0; i < 360; i += 30) {
                Vector3 direction = new Vector3(Mathf.Cos(i * Mathf.Deg2Rad) * distance, 0,
                   Mathf.Sin(i * Mathf.Deg2Rad) * distance);
                if (!WaterAtPoint(point + direction)) {
                    return point + direction;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Samples ceil(distance) points from t = 0 with step 1/distance and returns false if any of
    /// them is in water. For a distance of 3.5 the samples are at t = 0, 0.29, 0.57 and 0.86.
    /// </summary>
    public static bool IsLandPath(Vector3 point1, Vector3 point2) {
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(point1,point2,NavMesh.GetAreaFromName("Walkable"),path);
        float distance = Vector3.Distance(point1,point2);
        int totalTests = Mathf.CeilToInt(distance);
        for(int i = 0; i < totalTests; i ++){
            if(WaterAtPoint(Vector3.Lerp(point1,point2,(float)i/distance))){
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Casts down from y = 10 for 20 units, so only surfaces between y = 10 and y = -10 are found;
    /// otherwise the input is returned unchanged.
    /// </summary>
    public static Vector3 LandAtPosition(Vector3 position) {
        RaycastHit hit;
        LayerMask waterAndGroundMask = LayerMask.GetMask(new string[] { "Water", "Ground" });
        if (Physics.Raycast(new Vector3(position.x, 10, position.z), Vector3.down, out hit, 20f, waterAndGroundMask)) {
            return hit.point;
        } else {
            return (position);
        }
    }
}
