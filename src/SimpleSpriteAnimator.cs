/*
 * Cycles a SpriteRenderer through the sprite array at fps frames per second. A coroutine waits,
 * advances the frame and then starts a new timer for the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleSpriteAnimator : MonoBehaviour {

    public Sprite[] sprite;
    SpriteRenderer spriteRenderer;
    public float fps;

    int frame;
    int frames;

    // Start is called before the first frame update
    void Start () {
        spriteRenderer = GetComponent < SpriteRenderer > ( );
        // The wait is 1 / fps, so fps 10 gives 0.1 seconds per frame.
        StartTimer (1 / fps);
        frame = 0;
    }

    void StartTimer (float waitTime) {
        IEnumerator coroutine = Timer (waitTime);
        StartCoroutine (coroutine);
    }

    IEnumerator Timer (float waitTime) {
        yield return new WaitForSeconds (waitTime);
        // The array length is read on every tick, so changes to the array are picked up. With 3
        // sprites, the frames shown after each wait are 1, 2, 0, 1 and so on.
        frames = sprite.Length;
        frame ++;
        if (frame >= frames) {
            frame = 0;
        }
        if (frames != 0) {
            spriteRenderer.sprite = sprite[frame];
        } else {
            // An empty array clears the sprite.
            spriteRenderer.sprite = null;
        }
        StartTimer (1 / fps);
    }
}
