using UnityEngine;

/// <summary>
/// Writes an int pref; the instance overload uses the prefName set on the component.
/// </summary>
public class PlayerPrefsUtils : MonoBehaviour
{
    public string prefName;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetPref(int newValue)
    {
        PlayerPrefs.SetInt(prefName, newValue);
    }

    public static void SetPref(string prefName, int newValue)
    {
        PlayerPrefs.SetInt(prefName, newValue);
    }
}
