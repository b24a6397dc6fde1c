using UnityEngine;

public class CoinController : MonoBehaviour
{
    float ystart;
    // Start is called before the first frame update
    void Start()
    {
        // Rises 1 unit and turns 1 degree per scaled second, so it is destroyed about 15 seconds
        // later and freezes while paused.
        ystart = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(0f, Time.deltaTime, 0f);
        transform.Rotate(0f, Time.deltaTime, 0f);
        if (transform.position.y > ystart + 15f) {
            Destroy(gameObject);
        }
    }
}
