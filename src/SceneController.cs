/*
 * Menu hooks that load the main menu or a named scene, reload the current scene, or quit the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    public GameObject victoryScreen;
    public GameObject defeatScreen;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadSceneAsync("MainMenu");
        // The screens are hidden right after the asynchronous load starts, while the old scene is
        // still active.
        victoryScreen.SetActive(false);
        defeatScreen.SetActive(false);
    }

    public void LoadScene(string scene)
    {
        SceneManager.LoadSceneAsync(scene);
    }

    public void RestartScene()
    {
        // Reloads by the active scene's name.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
