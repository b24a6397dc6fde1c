using UnityEngine;

/// <summary>
/// Sets the scene name on the shared resource controller asset, which the map buttons call.
/// </summary>
public class MapTypeOptions : MonoBehaviour {
    [SerializeField]
    private ResourceControllerScriptableObject resourceController;

    public void ChooseBakedMap() {
        resourceController.chosenMapSceneName = "Game";
    }

    public void ChooseProceduralMap() {
        resourceController.chosenMapSceneName = "Game Procedural Map";
    }

}
