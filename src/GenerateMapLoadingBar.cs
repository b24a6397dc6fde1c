/*
 * On start, caches the scene's MapGenerator and hides the PC player UI object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenerateMapLoadingBar : MonoBehaviour
{
    private MapGenerator mapGenerator;

    [SerializeField] private Slider slider;
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private GameObject pcPlayerUI;
    [SerializeField] private GameObject gameOverChecker;

    void Start()
    {
        // Takes the first active MapGenerator found, or null if the scene has none.
        mapGenerator = FindObjectOfType<MapGenerator>();
        pcPlayerUI.SetActive(false);
    }
}
