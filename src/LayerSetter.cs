using UnityEngine;

public class LayerSetter : MonoBehaviour
{
    [SerializeField]
    private LayerMask layerMask;

    public void SetLayer()
    {
        gameObject.layer = layerMask;
    }
}
