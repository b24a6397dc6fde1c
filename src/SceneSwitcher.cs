/*
 * Loads scenes by name and stores a chosen scene name in PlayerPrefs under "chosenScene". An
 * instance method and a static method both load that stored scene.
 */
using Oculus.Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSwitcher : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
    }

    public void LoadChosenScene()
    {
        string chosenScene = PlayerPrefs.GetString("chosenScene");
        // GetString returns an empty string for a missing key, so nothing loads until
        // SetChosenScene has stored a name.
        if (chosenScene != "")
        {
            SceneManager.LoadSceneAsync(chosenScene);
        }
    }

    public static void LoadChosenSceneStatic()
    {
        string chosenScene = PlayerPrefs.GetString("chosenScene");
        if (chosenScene != "")
        {
            SceneManager.LoadSceneAsync(chosenScene);
        }
    }

    public void SetChosenScene(string sceneName)
    {
        PlayerPrefs.SetString("chosenScene", sceneName);
    }
}
