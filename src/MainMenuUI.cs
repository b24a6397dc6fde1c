/*
 * Switches among three menu canvases, showing only the one chosen. It stores 1 or 0 under
 * playingOnline in PlayerPrefs. Online loads the lobby scene, offline shows player selection, and
 * Start loads the chosen scene behind the loading canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuUI : MonoBehaviour
{
    [SerializeField] string multiplayerLobbySceneName = "LobbyScene";
    private GameObject currentPanel, lastPanel;

    [SerializeField]
    private GameObject onlineOfflineCanvas;
    [SerializeField]
    private GameObject loadingCanvas;
    [SerializeField]
    private GameObject playersCanvas;

    private GameObject[] panels;

    void Start()
    {
        // SetCurrentPanel loops over this array, so calling it before Start throws, and only these
        // three canvases are ever toggled.
        panels = new GameObject[] { onlineOfflineCanvas, loadingCanvas, playersCanvas };
        currentPanel = onlineOfflineCanvas;
    }
    public void OnlineButtonPressed()
    {
        SetCurrentPanel(loadingCanvas);
        PlayerPrefs.SetInt("playingOnline", 1);
        SceneManager.LoadSceneAsync(multiplayerLobbySceneName); // Online Menu
    }
    public void OfflineButtonPressed()
    {
        //press play button
        SetCurrentPanel(playersCanvas);
        PlayerPrefs.SetInt("playingOnline", 0);
    }

    public void BackButtonPressed()
    {
        // lastPanel is null until the first switch, and null hides every canvas. Only one step is
        // remembered, so pressing Back twice returns to the panel the first Back left.
        SetCurrentPanel(lastPanel);
    }
    public void SetCurrentPanel(GameObject panel)
    {
        lastPanel = currentPanel;
        currentPanel = panel;
        for (int i = 0, l = panels.Length; i < l; i++)
        {
            panels[i].SetActive(panels[i] == panel);
        }
    }
    public void StartGameButonPressed()
    {
        SetCurrentPanel(loadingCanvas);
        SceneSwitcher.LoadChosenSceneStatic();
    }

}
