/*
 * Drives a radial building menu from a VR controller. Swipes or joystick presses step the selected
 * option, and the menu ring rotates toward that option and pops to full size. After input stops,
 * the menu shrinks away. Option 0 means no building and the other options map to storage
 * buildings, so each frame the placer receives the selection minus one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPlacerVRSwiper : MonoBehaviour {
    bool padTouched;
    float selectionTimer;

    public BuildingSelector buildingSelector;

    public TextMesh debugLabel;

    [SerializeField]
    private BuildingPlacer buildingPlacer;

    [SerializeField]
    private VRController vrController;

    public MonoBehaviour[] disableWhileSelecting;

    float buildingRotation;
    float scale;

    /// <summary>
    /// 0 is the no-building option; options 1 to n stand for storage buildings 0 to n-1.
    /// </summary>
    int optionSelected = 0;


    public ResourceControllerScriptableObject resourceController;

    public AudioClip switchBuildingSoundEffect;
    public AudioSource audioSource;

    /// <summary>
    /// When true, the controller's second button resets the selection to option 0; Start clears it
    /// on Oculus Go.
    /// </summary>
    private bool backButtonExits = true;

    private bool swipingPrev = false;

    // Use this for initialization
    void Start () {
        if(vrController == null) {
            vrController = GetComponentInParent<VRController>();
        }

        if(VR.GetPlatform() == VR.Platform.OculusGo) {
            backButtonExits = false;
        }
    }

    void OnEnable() {
    }

	// Update is called once per frame
	void Update () {
        float joystickAxis0 = vrController.GetJoystickAxis(0);
        float joystickAxis1 = vrController.GetJoystickAxis(1);

        bool swipingNow = false;

        // One slot more than the building count for the no-building option, so 4 buildings give 5
        // options.
        int optionsCount = resourceController.buildingPlacerStorage.buildings.Length +1;

        if (backButtonExits && vrController.buttonPressed[1]) {
            optionSelected = 0;
            scale = 1;
            swipingNow = true;
            buildingSelector.ActivateSelectedLabels(optionSelected);
        }

        // Joystick controllers step once per axis press, in the direction of axis 0's sign;
        // touchpad controllers step on swipe flags, with a left swipe advancing.
        if (vrController.usesJoystick) {
            if (vrController.GetJoystickAxisPressed(0)) {
                audioSource.PlayOneShot(switchBuildingSoundEffect);
                if (vrController.GetJoystickAxis(0) > 0) {
                    optionSelected++;
                } else {
                    optionSelected--;
                }

                buildingSelector.ActivateSelectedLabels(optionSelected);
                swipingNow = true;
                scale = 1;
            }
        } else {
            if (vrController.touchpadRightHand.touchSwipedLeft) {
                audioSource.PlayOneShot(switchBuildingSoundEffect);
                optionSelected++;
                swipingNow = true;
                scale = 1;
                buildingSelector.ActivateSelectedLabels(optionSelected);
            }

            if (vrController.touchpadRightHand.touchSwipedRight) {
                audioSource.PlayOneShot(switchBuildingSoundEffect);
                optionSelected--;
                swipingNow = true;
                scale = 1;
                buildingSelector.ActivateSelectedLabels(optionSelected);
            }
        }





        // Wraps the selection both ways: stepping past the last option returns to 0, and stepping
        // below 0 goes to the last option.
        if (optionSelected >= optionsCount) {
            optionSelected = 0;
            buildingSelector.ActivateSelectedLabels(optionSelected);
        }

        if (optionSelected < 0) {
            optionSelected = optionsCount-1;
            buildingSelector.ActivateSelectedLabels(optionSelected);
        }

        // Each option spans 360/optionsCount degrees, e.g. 5 options put option 2 at 144.
        // LerpAngle closes 51% of the gap per frame and takes the short way across 0/360.
        float desiredBuildingRotation = 360f/optionsCount*optionSelected;
        buildingRotation = Mathf.LerpAngle(buildingRotation, desiredBuildingRotation, 0.51f);

        // Components in disableWhileSelecting are disabled on the frame swiping starts and
        // re-enabled on the frame it stops.
        if(swipingNow != swipingPrev) {
            for(int i = 0, count = disableWhileSelecting.Length; i < count; i++) {
                disableWhileSelecting[i].enabled = !swipingNow;
            }
        }
        swipingPrev = swipingNow;

        // Input sets the timer to 30, and it then counts down at 20 per second unless touch 0 is
        // held. Below 10 the scale shrinks linearly, so the menu stays full for 1 s and then
        // shrinks to nothing over 0.5 s.
        if (swipingNow) {
            selectionTimer = 30;
        } else {
            if (selectionTimer > 0) {
                if(vrController.GetTouchHeld(0) == false) {
                    selectionTimer -= 20*Time.deltaTime;
                }
            } else {
                selectionTimer = 0;
            }

            if (selectionTimer < 10) {
                scale = Mathf.Lerp(0, 1, selectionTimer/10);
            }
        }

        // Holding touch keeps a visible menu at full size, but it does not reopen a menu whose
        // scale has already reached 0.
        if (vrController.GetTouchHeld(0) && scale > 0) {
            selectionTimer = 30;
            scale = 1;
        }
        

        buildingSelector.transform.localScale = new Vector3(scale, scale, scale);

        // Spins the selector about its z axis, relative to this object's orientation.
        buildingSelector.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + buildingRotation);

        // Keeps the stored angle within 0 to 360 for the next LerpAngle call.
        if(buildingRotation > 360) {
            buildingRotation -= 360;
        }
        if(buildingRotation < 0) {
            buildingRotation += 360;
        }
        // Passes the building index, which is -1 for option 0.
        buildingPlacer.SetPlacingBuilding(optionSelected -1);

        buildingSelector.UpdateBuildingScales(optionSelected);
    }

    /// <summary>
    /// Maps an angle to an option slot using integer division: with 7 options each slot spans 51
    /// degrees, so rotation 110 gives slot 2.
    /// </summary>
    int RotationToSelection(float rotation, int selectables) {
        float rangePerSelectable = 360/selectables;
        return (int)(rotation/rangePerSelectable);
    }
}
