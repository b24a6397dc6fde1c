/*
 * Moves a projectile in a straight line toward a set target, damages the first object of another
 * team it touches, and spawns a team-tagged copy of its explosion effect carrying its damage.
 * SetTarget must run to give it a direction, because Update moves along direction at nine units
 * per second. The collider stays off for the first 0.1 seconds, and the object is destroyed after
 * five seconds if nothing is hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class Projectile : MonoBehaviour
{
    float speed = 9f;
    public Team team;
    public Vector3 target;
    Vector3 startPos;
    public GameObject collisionParticleEffect;
    float travelDistance;
    ParticleExplosion particleExplosion;
    public float damage;
    new Collider collider;
    public Vector3 direction;
    public AudioClip[] hitSoundEffect;
    AudioSource audioSource;
    bool alreadyHit;
    const bool destroyOnHitGround = false;

    string hitObject;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        startPos = transform.position;
        if (collisionParticleEffect != null)
        {
            particleExplosion = collisionParticleEffect.GetComponent<ParticleExplosion>();
        }
        collider = GetComponent<Collider>();
        // The collider starts disabled, and the coroutine switches it on after 0.1 seconds, so no
        // trigger can fire before then.
        collider.enabled = false;
        StartEnableColliderTimer();
        Destroy(gameObject, 5f);
    }

    public void SetTarget (Vector3 target)
    {
        this.target = target;
        // direction is fixed from the position at the time of the call, so later changes to target
        // do not steer the projectile; if target equals the current position, the direction is
        // zero and it stays still.
        direction = target - transform.position;
        direction = direction.normalized;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += direction * Time.deltaTime * speed;
    }

    void StartEnableColliderTimer()
    {
        IEnumerator coroutine = EnableColliderTimer(0.1f);
        StartCoroutine(coroutine);
    }

    IEnumerator EnableColliderTimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        collider.enabled = true;
    }

    public void SetTeam (StratPlayer newTeamID)
    {
        team = GetComponent<Team>();
        team.teamID = newTeamID;

        if (collisionParticleEffect != null)
        {
            // This sets the team on the referenced effect; Explode gives each copy the team too,
            // since Instantiate does not copy it.
            collisionParticleEffect.GetComponent<Team>().teamID = newTeamID;
        }
    }

    void Explode ()
    {
        if (collisionParticleEffect != null)
        {
            GameObject newParticleEffect = GameObject.Instantiate(collisionParticleEffect, transform.position, Quaternion.identity);
            newParticleEffect.GetComponent<Team>().teamID = team.teamID;
            ParticleExplosion particleExplosion = newParticleEffect.GetComponent<ParticleExplosion>();
            particleExplosion.damage = damage;
            particleExplosion.Explode();
        }
    }

    void OnTriggerEnter (Collider collider)
    {
        // alreadyHit makes the damage apply only once; after a hit the object lingers for 1.5
        // seconds at zero scale and ignores any further triggers.
        if (alreadyHit)
        {
            return;
        }

        hitObject = collider.gameObject.name;

        Team colliderTeam = collider.gameObject.GetComponent<Team>();

        if (colliderTeam != null)
        {
            if (team == null)
            {
                team = GetComponent<Team>();
            }

            // Objects with no Team, or hits where either side has no assigned player, are ignored,
            // with no damage or explosion.
            if (team.teamID != null && colliderTeam.teamID != null)
            {
                if (team == null || !Team.SameTeam(colliderTeam, team))
                {
                    collider.transform.GetComponent<Health>().AddHealth(-damage);

                    PlayHitSound();

                    Explode();

                    alreadyHit = true;
                    Destroy(gameObject, 1.5f); // give sound enough time to play
                    transform.localScale = Vector3.zero;
                }
            }
        }
    }

    void PlayHitSound ()
    {
        if (hitSoundEffect != null && audioSource != null && hitSoundEffect.Length > 0)
        {
            // With three clips, Random.value times 2 falls between 0 and 2 and rounds to 0, 1 or
            // 2. The middle clip covers half the range, so it plays about twice as often as each
            // end clip.
            int hitSoundIndex = Mathf.RoundToInt(Random.value * (hitSoundEffect.Length - 1));
            audioSource.PlayOneShot(hitSoundEffect[hitSoundIndex]);
        }
    }
}
