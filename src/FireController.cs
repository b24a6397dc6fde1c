/*
 * Shows or hides a direct child named Fire based on Health. Once per second the fire is active
 * when health is below half of maxHealth and the object is not under construction, and hidden
 * otherwise. The check is a coroutine that starts a new copy of itself after each wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireController : MonoBehaviour
{
    GameObject fire;
    Health health;
    AudioManager audioManager;
    AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        health = gameObject.GetComponent<Health>();
        for (int i = 0, n = transform.childCount; i < n; i++)
        {
            var child = transform.GetChild(i);
            // Only direct children are checked; if several are named Fire, the last one found is
            // used.
            if (child.name == "Fire")
            {
                fire = child.gameObject;
            }
        }
        if(fire == null)
        {
            Debug.Log("Could not find fire! gameObject.name = " + gameObject.name);
        }
        else
        {
            
            fire.SetActive(false);
        }
        StartTimer(1);
    }

    void StartTimer(float waitTime)
    {
        IEnumerator coroutine = Timer(waitTime);
        StartCoroutine(coroutine);
    }

    IEnumerator Timer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (fire != null)
        {
            // Example: with maxHealth 100, health 49 shows the fire and health 50 hides it; under
            // construction always hides it.
            if (health.health < health.maxHealth / 2 && !health.underConstruction)
            {
                fire.SetActive(true);
            }
            else
            {
                fire.SetActive(false);
            }
        }
        StartTimer(1);
    }

}
