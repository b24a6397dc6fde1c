/*
 * Steers a unit into a friendly transport and loads it as a passenger. TargetEnterVehicle starts a
 * request; online it sends the vehicle's photon view ID to every client by RPC, and each client
 * runs the offline check: same team, not itself, small enough and a reserved seat. Every frame
 * EnterTransport paths the unit toward the vehicle, slides it in once it is within 6 units, and
 * under 2 units adds it as a passenger and deactivates it. Reservations are released when the
 * chosen vehicle changes or the component is disabled.
 */
using UnityEngine;
using Photon.Pun;

public class UnitTransportInteraction : MonoBehaviour
{
    private Transport _transportToEnter;
    /// <summary>
    /// Any assignment, even of the same transport, first removes this unit's reservation on the
    /// current one.
    /// </summary>
    private Transport transportToEnter
    {
        get
        {
            return _transportToEnter;
        }
        set
        {
            if (_transportToEnter != null)
            {
                _transportToEnter.RemoveReservation(transform);
            }
            _transportToEnter = value;
        }
    }
    public Vector3 targetAfterExitingVehicle;
    private UnitController _unitController;
    private UnitController unitController
    {
        get
        {
            if (_unitController == null)
            {
                _unitController = GetComponent<UnitController>();
            }
            return _unitController;
        }
        set
        {
            _unitController = value;
        }
    }
    public Vector3 futureTarget;
    /// <summary>
    /// Zero for ordinary units; Start sets it to this object's own capacity when the object is
    /// itself a transport.
    /// </summary>
    private int mySize;
    public ResourceControllerScriptableObject resourceController;

    // Start is called before the first frame update
    void Start()
    {
        Transport transport = GetComponent<Transport>();
        if (transport != null)
        {
            mySize = transport.capacity;
        }
        targetAfterExitingVehicle = Vector3.zero;
    }
    // Update is called once per frame
    void Update()
    {
        EnterTransport();
    }


    private void OnDisable()
    {
        if (transportToEnter != null)
        {
            transportToEnter.RemoveReservation(transform);
            transportToEnter = null;
        }
    }

    public void TargetEnterVehicle(Transport vehicle)
    {
        if (NetworkSync.PlayingOnline)
        {
            int vehiclePhotonID = -1;

            // A null vehicle is sent as -1, which each receiver treats as a request to cancel.
            if (vehicle != null)
            {
                PhotonView targetPhotonView = vehicle.GetComponent<PhotonView>();

                if (targetPhotonView != null)
                {
                    vehiclePhotonID = targetPhotonView.ViewID;
                }
            }


            unitController.photonView.RPC("TargetEnterVehicleRPC", RpcTarget.All, vehiclePhotonID);
        }
        else
        {
            TargetEnterVehicleOffline(vehicle);
        }

    }

    public void TargetEnterVehicleOffline(Transport vehicle)
    {
        if (vehicle != null && vehicle.transform != transform && vehicle.team.teamID == unitController.team.teamID)
        {
            // A unit may board only a vehicle with at least four times its size in capacity;
            // capacity 12 admits size 3 or less, and ordinary units have size 0.
            if (mySize <= vehicle.capacity / 4f)
            {
                // If the reservation fails nothing changes, and any earlier target vehicle stays
                // set.
                if (vehicle.ReserveSpotForPassenger(transform))
                {
                    unitController.Target(vehicle.transform.position, 0, false, 0, 0);
                    SetTargetVehicleToEnter(vehicle);
                }
            }
            else
            {
                SetTargetVehicleToEnter(null);
                if (resourceController != null)
                {
                    resourceController.CreateFloatingText("Too large", Color.red, transform.position + new Vector3(0, 2, 0), unitController.team.teamID);
                }
            }
        }
        else
        {
            SetTargetVehicleToEnter(null);
        }
    }

    void SetTargetVehicleToEnter(Transport vehicle)
    {

        if (transportToEnter != null && transportToEnter != vehicle)
        {
            transportToEnter.RemoveReservation(transform);
        }
        transportToEnter = vehicle;
    }

    public void TargetEnterVehicle(Transport vehicle, Vector3 target)
    {
        TargetEnterVehicle(vehicle);
        // The exit target is set only on this client; it is not sent with the RPC.
        targetAfterExitingVehicle = target;
    }

    // RPC call
    [PunRPC]
    public void TargetEnterVehicleRPC(int vehiclePhotonID)
    {
        if (vehiclePhotonID == -1)
        {
            TargetEnterVehicleOffline(null);
            return;
        }

        PhotonView foundPhotonView = PhotonView.Find(vehiclePhotonID);
        // A view that exists but has no Transport is logged as an error, the same as a missing
        // view.
        Transport potentialTargetVehicle = foundPhotonView != null ? foundPhotonView.GetComponent<Transport>() : null;
        if (potentialTargetVehicle != null)
        {
            TargetEnterVehicleOffline(potentialTargetVehicle.GetComponent<Transport>());
        }
        else
        {
            UnityEngine.Debug.LogError("Couldn't find vehicle with photonID: " + vehiclePhotonID, gameObject);
        }
    }


    public void EnterTransport()
    {
        // Inactive transports are skipped each frame, but the reservation and the target vehicle
        // stay until changed.
        if (transportToEnter != null && transportToEnter.gameObject.activeSelf)
        {
            float distanceToTransport = Vector3.Distance(transportToEnter.transform.position, transform.position);
            if (distanceToTransport < 6f)
            {
                // Between 2 and 6 units away, the navmesh agent is turned off and the unit slides
                // toward the vehicle at 3 units per second.
                if (distanceToTransport < 2)
                {
                    if (transportToEnter.passengers != null)
                    {
                        // A full transport leaves the unit waiting close by, and it retries every
                        // frame.
                        if (transportToEnter.passengers.Count < transportToEnter.capacity)
                        {
                            unitController.agent.enabled = true;
                            transportToEnter.AddPassenger(transform);
                            // When no reservations remain after boarding and the team is
                            // AI-controlled, the transport is given a destination.
                            if (transportToEnter.reservedPassengers.Count == 0 && unitController.team.teamID.isAIPlayer == true)
                            {
                                AssignTransportTargetAfterGettingIn(transportToEnter);
                            }
                            SetTargetVehicleToEnter(null);
                            // Deactivating triggers OnDisable, which finds transportToEnter
                            // already null.
                            this.gameObject.SetActive(false);

                            return;
                        }
                    }
                    else
                    {
                        Debug.LogError("transportToEnter.passengers = null " + gameObject.name, this.gameObject);
                        return;
                    }
                }
                else
                {
                    unitController.agent.enabled = false;
                    transform.position = Vector3.MoveTowards(transform.position, transportToEnter.transform.position, Time.deltaTime * 3f);
                }
            }
            else if (!unitController.HasTarget)
            {
                // When farther than 6 units and idle, the unit is sent to the land point nearest
                // the vehicle.
                unitController.Target(MapUtils.NearestLandPoint(transportToEnter.transform.position), 0, true, 0, 0);
            }
        }
    }


    private void AssignTransportTargetAfterGettingIn(Transport transportToEnter)
    {
        UnitController transportController = transportToEnter.GetComponent<UnitController>();
        // Tries a random point up to 25 units off the exit target on each axis, then the mirrored
        // offset if there is no land path back to the target, and finally the target itself.
        Vector3 offset = new Vector3(Random.value * 50 - 25, 0, Random.value * 50 - 25);
        Vector3 potentialPoint = MapUtils.NearestLandPoint(targetAfterExitingVehicle + offset);
        if (MapUtils.IsLandPath(potentialPoint, targetAfterExitingVehicle) == false)
        {
            offset = -offset;
            potentialPoint = MapUtils.NearestLandPoint(targetAfterExitingVehicle + offset);
        }
        if (MapUtils.IsLandPath(potentialPoint, targetAfterExitingVehicle) == false)
        {
            potentialPoint = MapUtils.NearestLandPoint(targetAfterExitingVehicle);
        }

        Vector3 potentialWaterPoint = MapUtils.NearestWaterPoint(potentialPoint);
        // A zero result is treated as no water point found, and the transport gets no target.
        if (potentialWaterPoint != Vector3.zero)
        {
            transportController.Target(potentialWaterPoint, 0, true, 0, 0);
            UnityEngine.Debug.DrawLine(transportToEnter.transform.position, potentialWaterPoint, Color.magenta, 100f);
        }
        else
        {
            Debug.Log("No water point found near land!");
        }
    }
}
