/*
 * Draws a BucketGrid as gizmo lines on the object's x/z plane, in the editor as well as in play
 * mode. The grid's bucket counts and bucket sizes are read from the BucketGrid on the same object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BucketGridDebugger : MonoBehaviour
{
    public BucketGrid bucketGrid;
    // Start is called before the first frame update
    void Start()
    {
        // Replaces any reference assigned in the inspector with the BucketGrid on this object.
        bucketGrid = GetComponent<BucketGrid>();
    }

    private void OnDrawGizmos() {
        int hbuckets = bucketGrid.hbuckets;
        int vbuckets = bucketGrid.vbuckets;
        float bucketWidth = bucketGrid.bucketWidth;
        float bucketHeight = bucketGrid.bucketHeight;

        // Lines are drawn at offsets 0 to hbuckets-1 times bucketWidth, so 4 buckets of width 2
        // put lines at x = 0, 2, 4 and 6.
        for(int i = 0; i < hbuckets; i++) {
            Gizmos.DrawLine(transform.position + new Vector3(i*bucketWidth,0,0),transform.position + new Vector3(i*bucketWidth,0,bucketGrid.vbuckets*bucketGrid.bucketHeight));
        }

        for(int i = 0; i < vbuckets; i++) {
            Gizmos.DrawLine(transform.position + new Vector3(0,0,i*bucketHeight),transform.position + new Vector3(bucketGrid.hbuckets*bucketGrid.bucketWidth,0,i*bucketHeight));
        }

        // Draws one diagonal from the grid origin to the corner at (hbuckets*bucketWidth, 0,
        // vbuckets*bucketHeight).
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(bucketGrid.hbuckets*bucketGrid.bucketWidth, 0, bucketGrid.vbuckets*bucketGrid.bucketHeight));
    }
}
