/*
 * Tracks hit points: AddHealth takes positive amounts as healing and negative ones as damage, caps
 * the sum at maxHealth, and on death also refreshes the owning StratPlayer's population labels
 * before the object goes.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public float health = 100f;
    public float maxHealth = 100f;
    public bool underConstruction;
    public bool destroyed;

    /// <summary>
    /// At 0 or less the object leaves its side's lists and is destroyed, once.
    /// </summary>
    public void AddHealth(float amount)
    {
        if (destroyed)
        {
            return;
        }
        // Only the top is clamped: 90 plus 20 gives 100, while damage may leave health negative.
        health = Mathf.Min(health + amount, maxHealth);
        if (health <= 0)
        {
            destroyed = true;
            StratPlayer stratPlayer = GetComponent<Team>().teamID;
            if (stratPlayer != null)
            {
                stratPlayer.units.Remove(transform);
                stratPlayer.buildings.Remove(transform);
                stratPlayer.UpdatePopulationLabels();
            }
            Destroy(gameObject);
        }
    }
}
