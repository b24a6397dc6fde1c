using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries units: they reserve a spot, board as passengers and come back out on the nearest land
/// when the transport reaches its target.
/// </summary>
public class Transport : MonoBehaviour
{
    public int capacity;
    public List<Transform> passengers = new List<Transform>();
    public List<Transform> reservedPassengers = new List<Transform>();
    public Team team;

    void Awake()
    {
        team = GetComponent<Team>();
    }

    void Start()
    {
        // NavMeshAgentCustom.Awake replaces its event, so subscribe here.
        GetComponent<NavMeshAgentCustom>().onReachedTarget.AddListener(OnReachedTarget);
    }

    void OnReachedTarget()
    {
        if (passengers.Count > 0)
        {
            DropOffPassengers();
        }
    }

    /// <summary>
    /// Reserved and boarded passengers together fill the capacity.
    /// </summary>
    public bool ReserveSpotForPassenger(Transform passenger)
    {
        if (reservedPassengers.Contains(passenger))
        {
            return true;
        }
        if (passengers.Count + reservedPassengers.Count >= capacity)
        {
            return false;
        }
        reservedPassengers.Add(passenger);
        return true;
    }

    public void RemoveReservation(Transform passenger)
    {
        reservedPassengers.Remove(passenger);
    }

    public void AddPassenger(Transform passenger)
    {
        reservedPassengers.Remove(passenger);
        passengers.Add(passenger);
    }

    /// <summary>
    /// AI passengers go on to their targetAfterExitingVehicle when they have one.
    /// </summary>
    public void DropOffPassengers()
    {
        Vector3 landPoint = MapUtils.NearestLandPoint(transform.position);
        for (int i = 0, count = passengers.Count; i < count; i++)
        {
            Transform passenger = passengers[i];
            passenger.position = landPoint + new Vector3(Random.value - .5f, 0, Random.value - .5f);
            passenger.gameObject.SetActive(true);
            Vector3 target = passenger.GetComponent<UnitTransportInteraction>().targetAfterExitingVehicle;
            if (team.teamID.isAIPlayer && target != Vector3.zero)
            {
                passenger.GetComponent<UnitController>().Target(target, 0, true, 0, 0);
            }
        }
        passengers.Clear();
    }
}
