using UnityEngine;

public class LayerSetter : MonoBehaviour
{
    [SerializeField]
    private LayerMask layerMask;

    public void SetLayer()
    {
        // The layer is the mask's set bit, e.g. mask 2048 gives layer 11.
        gameObject.layer = (int)Mathf.Log(layerMask.value, 2);
    }
}
