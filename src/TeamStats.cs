/*
 * Calls UpdateStats once at Start and then every 0.1 seconds for the object's life through an
 * endless coroutine; UpdateStats only checks that all three stat labels are assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class TeamStats : MonoBehaviour
{
    public Text pcPlayerStats;
    public Text vrPlayerStats;
    public Text aiPlayerStats;

    public ResourceControllerScriptableObject resourceController;

    IEnumerator coroutine;

    void Start()
    {
        UpdateStats();
        coroutine = UpdateStatsAlarm(0.1f);
        StartCoroutine(coroutine);
    }

    public void UpdateStats()
    {
        if (pcPlayerStats != null && vrPlayerStats != null && aiPlayerStats != null)
        {
        }
    }

    private IEnumerator UpdateStatsAlarm(float waitTime)
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTime);

            UpdateStats();
        }
    }
}
