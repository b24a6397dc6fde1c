/*
 * Deals a single area hit: Explode reads its own side from the Team component, scans every Health
 * in the scene and passes minus damage to AddHealth for those on a different, non-null side
 * strictly closer than radius.
 */
using UnityEngine;

public class ParticleExplosion : MonoBehaviour
{
    public float damage;
    public float radius = 1.5f;
    bool exploded;

    /// <summary>
    /// Harms every Health within radius on another side, once, then goes after a second.
    /// </summary>
    public void Explode()
    {
        if (exploded)
        {
            return;
        }
        exploded = true;
        StratPlayer side = GetComponent<Team>().teamID;
        // A null side skips the scan entirely, so an explosion without a side harms nothing.
        if (side != null)
        {
            Health[] healths = FindObjectsOfType<Health>();
            for (int i = 0; i < healths.Length; i++)
            {
                Team otherTeam = healths[i].GetComponent<Team>();
                if (otherTeam != null && otherTeam.teamID != null && otherTeam.teamID != side
                    && Vector3.Distance(healths[i].transform.position, transform.position) < radius)
                {
                    healths[i].AddHealth(-damage);
                }
            }
        }
        Destroy(gameObject, 1f);
    }
}
