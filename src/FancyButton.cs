/*
 * Frames UI buttons with prefab pieces. On Start it loads default corner and edge prefabs from
 * Resources if none are assigned, then decorates each scene Button. At each of the four world
 * corners it spawns a corner piece and an edge piece reaching back to the previous corner. It also
 * spawns a shadow copy of each piece offset 0.05 along negative world z. All pieces are parented
 * to the button and oriented from the rotations table.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FancyButton : MonoBehaviour
{
    [SerializeField]
    GameObject cornerPrefab;
    [SerializeField]
    GameObject edgePrefab;
    /// <summary>
    /// Z rotation for each corner index, in GetWorldCorners order: bottom-left, top-left,
    /// top-right, bottom-right.
    /// </summary>
    int[] rotations = new[] { 90, 0, -90, -180 };
    // Start is called before the first frame update
    void Start()
    {

        if (cornerPrefab == null)
            cornerPrefab = (GameObject)Resources.Load("ButtonCornerPrefab");
        if (edgePrefab == null)
            edgePrefab = (GameObject)Resources.Load("ButtonEdgePrefab");
        // Also collects inactive buttons, but not those of prefab assets, which no scene holds.
        // Every FancyButton in the scene decorates all buttons again, so decorations stack.
        Button[] buttonComponents = Array.ConvertAll(FindObjectsOfTypeAll(typeof(Button)), item => (Button)item);
        for (int i = 0, n = buttonComponents.Length; i < n; i++)
        {
            if (buttonComponents[i].gameObject.scene.IsValid())
                MakeFancy(buttonComponents[i]);
        }
    }
    public void MakeFancy(Button button)
    {
        Debug.Log("making button fancy  " + button.gameObject.name, this.gameObject);
        var rectTransform = button.GetComponent<RectTransform>();
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        for (int i = 0, n = corners.Length; i < n; i++)
        {
            var corner = Instantiate(cornerPrefab, corners[i], Quaternion.Euler(0, 0, rotations[i]), button.transform);
            // Set after parenting, so orientation and the 100 scale are relative to the button
            // rather than the world.
            corner.transform.localRotation = Quaternion.Euler(0, 0, rotations[i]);
            corner.transform.localScale = new Vector3(100, 100, 100);
            var shadow = Instantiate(cornerPrefab, corners[i] + new Vector3(0, 0, -.05f), Quaternion.Euler(0, 0, rotations[i]), button.transform);
            shadow.transform.localRotation = Quaternion.Euler(0, 0, rotations[i]);
            shadow.transform.localScale = new Vector3(100, 100, 100);

            // Wraps index 0 to 3, so the first edge runs between the bottom-right and bottom-left
            // corners.
            int prevCornerIndex = (i - 1);
            if (prevCornerIndex == -1) prevCornerIndex = 3;
            // Sums both axis distances between the two corners; for an unrotated rectangle one of
            // them is zero. Example: corners 50 apart in x give hscale = 1 + 50*4 = 201, so the
            // edge's local y scale becomes 20100.
            var hscale = (1 + Mathf.Abs(corners[prevCornerIndex].x - corners[i].x) * 4 + Mathf.Abs(corners[prevCornerIndex].y - corners[i].y) * 4);
            Debug.Log("hscale =  " + hscale, this.gameObject);
            // The edge sits at the midpoint of the two corners it joins.
            var edge = Instantiate(edgePrefab, (corners[prevCornerIndex] + corners[i]) / 2 + new Vector3(0, 0, 0), Quaternion.Euler(0, 0, rotations[i]), button.transform);
            edge.transform.localRotation = Quaternion.Euler(0, 0, rotations[i]);
            edge.transform.localScale = new Vector3(100, 100*hscale, 100);
            var edgeShadow = Instantiate(edgePrefab, (corners[prevCornerIndex] + corners[i]) / 2 + new Vector3(0, 0, -.05f), Quaternion.Euler(0, 0, rotations[i]), button.transform);
            edgeShadow.transform.localRotation = Quaternion.Euler(0, 0, rotations[i]);
            edgeShadow.transform.localScale = new Vector3(100, 100 * hscale, 100);

            
        }
    }
}
