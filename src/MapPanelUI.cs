using UnityEngine;

/// <summary>
/// Stores the chosen map scene name in PlayerPrefs under "chosenScene"; Start resets the choice to
/// the flat map every time the panel starts.
/// </summary>
public class MapPanelUI : MonoBehaviour {

   [SerializeField]
   private string flatSceneName;
   [SerializeField]
   private string proceduralSceneName;
   [SerializeField]
   private string bakedSceneName;

    private void Start() {
        PlayerPrefs.SetString("chosenScene",flatSceneName);
    }

    public void FlatMapButtonPressed() {
        PlayerPrefs.SetString("chosenScene",flatSceneName);
    }

      public void ProcceduralMapButtonPressed() {
        PlayerPrefs.SetString("chosenScene",proceduralSceneName);
    }

      public void BakedMapButtonPressed() {
         PlayerPrefs.SetString("chosenScene",bakedSceneName);
    }
}
