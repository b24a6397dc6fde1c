/*
 * Asks the assigned SpawnPointGenerator to generate spawn points 0.1 seconds after Start. Invoke
 * calls it by name, so renaming OnFinishGeneratingMap breaks the call.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class MapGeneratorBaked : MonoBehaviour
{
    [SerializeField]
    private SpawnPointGenerator spawnPointGenerator;

    private void Start()
    {
        Invoke("OnFinishGeneratingMap", 0.1f);
    }

    public void OnFinishGeneratingMap()
    {
        spawnPointGenerator.GenerateSpawnPoints();
    }
}
