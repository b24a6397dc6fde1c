/*
 * On start, deactivates its own GameObject when a PlayerPrefs int is zero; it never activates it.
 */
using UnityEngine;

public class PlayerPrefsEnable : MonoBehaviour
{
    public string playerPrefName;
    public string[] playerPrefsNames;

    // Start is called before the first frame update
    void Start()
    {
        int pLength = playerPrefsNames.Length;
        // With an empty list, only playerPrefName is checked. Otherwise playerPrefName is ignored,
        // and any listed pref equal to 0 deactivates the object.
        if (pLength == 0)
        {
            if (PlayerPrefs.GetInt(playerPrefName) == 0)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < pLength; i++)
            {
                if (PlayerPrefs.GetInt(playerPrefsNames[i]) == 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
