using UnityEngine;

/// <summary>
/// The scene's sound holder; only its type is used (found with FindObjectOfType).
/// </summary>
public class AudioManager : MonoBehaviour
{
}
