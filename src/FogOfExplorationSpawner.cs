using UnityEngine;

public class FogOfExplorationSpawner : MonoBehaviour
{
    [SerializeField]
    Transform fogOfExplorationPrefab;
    [SerializeField]
    Map map;
    void Start()
    {
        float scale = 4;
        int scaleShrink = 4;
        // Example: halfWidth 100 gives 100/4 + 4 = 29 per side. Integer length/2 = 14 centres the
        // grid, so positions span -56 to 56.
        int length = (int)(map.halfWidth / scale + scaleShrink);
        for (int x = 0; x < length; x++)
        {
            for (int z = 0; z < length; z++)
            {
                Instantiate(fogOfExplorationPrefab, new Vector3((x - length / 2) * scale, 0, (z - length / 2) * scale), Quaternion.identity);
            }
        }
    }
}
