/*
 * Component class that declares no fields or methods.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using Photon.Pun;

public class SetPlayerPrefsForStandaloneVR : MonoBehaviour
{
    
}
