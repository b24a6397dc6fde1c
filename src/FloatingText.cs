using UnityEngine;

/// <summary>
/// Spawns a text prefab; the prefab itself makes the text rise and vanish.
/// </summary>
public class FloatingText : MonoBehaviour
{
    /// <summary>
    /// Texts for a side are only shown to that side's local human player. A null stratPlayer is
    /// shown to everyone.
    /// </summary>
    public static void CreateFloatingText(Transform prefab, string text, Color color, Vector3 position, StratPlayer stratPlayer)
    {
        if (stratPlayer != null && !stratPlayer.isLocalHumanPlayer)
        {
            return;
        }
        Transform floatingText = Instantiate(prefab, position, Quaternion.identity);
        TextMesh textMesh = floatingText.GetComponentInChildren<TextMesh>();
        textMesh.text = text;
        textMesh.color = color;
    }
}
