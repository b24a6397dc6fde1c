/*
 * Debug drawing helper that shows temporary lines and flat rectangles in the scene, using
 * LineRenderer objects that destroy themselves after a set time.
 */
using UnityEngine;

public class Draw : MonoBehaviour {
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        
    }

    /// <summary>
    /// Each call creates a new object and material; both are destroyed after duration seconds.
    /// </summary>
    public void Line(Vector3 start, Vector3 end, Color color, float duration = 0.2f) {
        GameObject myLine = new GameObject();
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        GameObject.Destroy(myLine, duration);
        // The material is destroyed on its own because destroying the GameObject does not destroy
        // a material created for it.
        GameObject.Destroy(lr.material, duration);
    }

    public void Rectangle(Vector3 position, Vector2 dimensions, Color color, float duration = 0.2f) {
        Vector3 a, b, c, d;
        // Corners lie in the horizontal plane at position.y, with dimensions.x spanning x and
        // dimensions.y spanning z; position (0,0,0) with dimensions (4,2) gives corners from
        // (-2,0,-1) to (2,0,1).
        a = new Vector3(position.x - dimensions.x/2, position.y, position.z - dimensions.y/2);
        b = new Vector3(position.x + dimensions.x/2, position.y, position.z - dimensions.y/2);
        c = new Vector3(position.x + dimensions.x/2, position.y, position.z + dimensions.y/2);
        d = new Vector3(position.x - dimensions.x/2, position.y, position.z + dimensions.y / 2);
        // Draws four separate lines in the order a-b, b-c, c-d, d-a, each with its own object and
        // material.
        Line(a, b, color, duration);
        Line(b, c, color, duration);
        Line(c, d, color, duration);
        Line(d, a, color, duration);
    }
}
