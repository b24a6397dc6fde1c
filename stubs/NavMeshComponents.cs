// Stand-ins for the two scripts of Unity's NavMeshComponents samples that the game names. Only their
// type and `enabled` are used, so both are empty.
using UnityEngine;

public class NavMeshSourceTag : MonoBehaviour { }

public class LocalNavMeshBuilder : MonoBehaviour { }
