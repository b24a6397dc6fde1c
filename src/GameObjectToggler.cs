/*
 * Flips the active state of each listed object, or only turns them on when enableOnly is set, and
 * ignores any Toggle call made within 0.01 seconds of the last accepted one.
 */
using UnityEngine;

public class GameObjectToggler : MonoBehaviour
{
    public GameObject[] gameObjectsToToggle;
    public bool enableOnly;
    private float timeSinceLastClick;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        timeSinceLastClick += Time.deltaTime;
    }

    public void Toggle()
    {
        // Update adds frame time to this counter, so even the first call is accepted only after
        // more than 0.01 s has passed.
        if (timeSinceLastClick > .01f)
        {
            timeSinceLastClick = 0;
            for (int i = 0; i < gameObjectsToToggle.Length; i++)
            {
                if (enableOnly)
                {
                    gameObjectsToToggle[i].SetActive(true);
                }
                else
                {
                    gameObjectsToToggle[i].SetActive(!gameObjectsToToggle[i].activeSelf);
                }
            }
        }
    }
}
