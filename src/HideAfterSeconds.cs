using UnityEngine;
using System.Collections;

public class HideAfterSeconds : MonoBehaviour
{
    // Hide this obejct after these many seconds have passed
    public float seconds;

    // Whenever this object is enabled
    void OnEnable()
    {
        // Start the timer below
        StartTimer(seconds);
    }

    // Method to start the timer
    void StartTimer(float seconds)
    {
        // Waits until given seconds before hiding this object
        IEnumerator coroutine = Timer(seconds);
        // Unity stops coroutines when the object is disabled. Each re-enable therefore starts a
        // full new countdown.
        StartCoroutine(coroutine);
    }

    // Timer Coroutine
    private IEnumerator Timer(float waitTime)
    {
        // Wait until specified seconds
        yield return new WaitForSeconds(waitTime);

        // Hide this object now
        gameObject.SetActive(false);
    }
}
