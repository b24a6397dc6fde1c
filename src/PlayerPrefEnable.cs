/*
 * On start, activates or deactivates every listed object according to one PlayerPrefs int. Zero or
 * a missing key deactivates them, and any other value activates them.
 */
using UnityEngine;

public class PlayerPrefEnable : MonoBehaviour
{
    public string prefName;
    public GameObject[] objects;

    void Start()
    {
        bool playerPrefValue;
        if(PlayerPrefs.GetInt(prefName) == 0)
        {
            playerPrefValue = false;
        }
        else
        {
            playerPrefValue = true;
        }

        for(int i = 0, l = objects.Length; i < l; i++)
        {
            // Null entries in the array are skipped.
            if (objects[i] != null)
            {
                objects[i].SetActive(playerPrefValue);
            }
        }

    }
}
