using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each frame copies the RectTransform sizeDelta of button into this object's x and y scale; z
/// stays 1.
/// </summary>
public class ScaleTransformWithRectParent : MonoBehaviour
{
    [SerializeField] bool initialized;
    [SerializeField] Transform button;
    public bool initializeNow;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (button != null)
        {
            // A 200 by 50 button gives a local scale of (200, 50, 1).
            Vector2 buttonSize = button.GetComponent<RectTransform>().sizeDelta;
            transform.localScale = new Vector3(buttonSize.x, buttonSize.y, 1);
        }
    }
}
