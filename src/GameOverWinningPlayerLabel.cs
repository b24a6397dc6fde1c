/*
 * Writes a victory message with the given winner's name into the Text component on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverWinningPlayerLabel : MonoBehaviour
{
    public void UpdateLabel(string winningPlayer)
    {
        GetComponent<Text>().text = winningPlayer + " is victorious!!!";
    }
}
