using UnityEngine;

/// <summary>
/// Colours every renderer under this object, inactive ones too, with its side's colour. Does
/// nothing while the Team has no owner.
/// </summary>
public class TeamColorSetter : MonoBehaviour
{
    void Start()
    {
        SetTextureColors();
    }

    public void SetTextureColors()
    {
        StratPlayer stratPlayer = GetComponent<Team>().teamID;
        if (stratPlayer == null)
        {
            return;
        }
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material.color = stratPlayer.color;
        }
    }
}
