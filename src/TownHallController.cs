/*
 * Tells the shared resource controller when this town hall object is destroyed.
 */
using UnityEngine;

public class TownHallController : MonoBehaviour
{
    public ResourceControllerScriptableObject resourceController;

    void Start()
    {

    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        resourceController.onTownHallDestroy();
    }
}
