/*
 * Raises a building over secondsToConstruct seconds of game time. Update advances progress, scaled
 * by gameSpeed, and slides the model up from 2 units below its start position. SetHealth
 * re-invokes itself every half second and copies that progress into the Health component. On
 * completion the construction site is hidden, Health leaves its construction state and
 * onFinishContruction fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class BuildingConstruction : MonoBehaviour
{
    private float constructed; // seconds
    public float secondsToConstruct;
    private Health health;
    private GameSettings gameSettings;
    [SerializeField]
    private GameObject constructionSite;
    [SerializeField]
    private GameObject buildingModel;
    public UnityEvent onFinishContruction;
    private Vector3 modelStartScale;
    private Vector3 modelStartLocalPosition;
    private float visualHealth;

    void Start()
    {
        modelStartScale = buildingModel.transform.localScale;
        modelStartLocalPosition = buildingModel.transform.localPosition;
        gameSettings = GameObject.FindGameObjectWithTag("GameSettings").GetComponent<GameSettings>();
        constructed = 0f;
        health = GetComponent<Health>();
        // Starting from 1 health makes visualHealth, and so the first frame's progress, slightly
        // above zero.
        health.health = 1f;
        visualHealth = health.health;

        Invoke("SetHealth", 0.5f);
    }

    /// <summary>
    /// Pushes the tracked value into Health every 0.5 s until construction is done, then disables
    /// this component so Update stops as well.
    /// </summary>
    void SetHealth() {
        health.health = visualHealth;
        if(constructed < secondsToConstruct) {
            Invoke("SetHealth", 0.5f);
        } else {
            enabled = false;
        }
    }
    void Update()
    {
        if(constructed < secondsToConstruct) {
            // Progress is rebuilt from visualHealth each frame: with maxHealth 100, visualHealth
            // 50 and 10 seconds to build, this gives 5 seconds done, before scaled frame time is
            // added and capped.
            constructed = (visualHealth/health.maxHealth)*secondsToConstruct;
            constructed = Mathf.Min(constructed + Time.deltaTime * gameSettings.gameSpeed, secondsToConstruct);
            visualHealth = (constructed/secondsToConstruct)*health.maxHealth;

            
            // The model sits 2 units low at zero progress and reaches its start position at full
            // progress; when half built it is 1 unit low.
            buildingModel.transform.localPosition = modelStartLocalPosition + new Vector3(0,-2*(1-constructed/secondsToConstruct),0);

            if(constructed >= secondsToConstruct) {
                health.underConstruction = false;
                constructionSite.SetActive(false);
                onFinishContruction.Invoke();
            }
        }
    }
}
