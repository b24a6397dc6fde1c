using UnityEngine;

public static class VR
{
    public enum Platform { OculusGo, None }

    /// <summary>
    /// Reads the PlayerPrefs string "vrPlatform"; a missing or unknown name gives None.
    /// </summary>
    public static Platform GetPlatform()
    {
        Platform platform;
        if (System.Enum.TryParse(PlayerPrefs.GetString("vrPlatform"), out platform))
        {
            return platform;
        }
        return Platform.None;
    }
}
