using UnityEngine;

/// <summary>
/// The hand controller's buttons, joystick, touchpad and trigger, read through UnityEngine.Input:
/// joystick axes "Horizontal"/"Vertical", buttons JoystickButton0-3 (1 is back), touchpad swipes
/// left/right JoystickButton4/5, touch held JoystickButton9, trigger JoystickButton15.
/// </summary>
public class VRController : MonoBehaviour
{
    [System.Serializable]
    public class Touchpad
    {
        public bool touchSwipedLeft, touchSwipedRight;
    }

    public bool usesJoystick;
    public bool[] buttonPressed = new bool[4];
    public Touchpad touchpadRightHand = new Touchpad();

    bool[] joystickAxisPressed = new bool[2];
    bool[] joystickAxisPast = new bool[2];

    void Update()
    {
        for (int i = 0; i < buttonPressed.Length; i++)
        {
            buttonPressed[i] = Input.GetKeyDown(KeyCode.JoystickButton0 + i);
        }

        touchpadRightHand.touchSwipedLeft = Input.GetKeyDown(KeyCode.JoystickButton4);
        touchpadRightHand.touchSwipedRight = Input.GetKeyDown(KeyCode.JoystickButton5);

        // Pressed only on the frame the axis goes past 0.5 either way.
        for (int axis = 0; axis < 2; axis++)
        {
            bool past = Mathf.Abs(GetJoystickAxis(axis)) > 0.5f;
            joystickAxisPressed[axis] = past && !joystickAxisPast[axis];
            joystickAxisPast[axis] = past;
        }
    }

    /// <summary>
    /// Axis 0 is horizontal, 1 vertical.
    /// </summary>
    public float GetJoystickAxis(int axis)
    {
        if (axis == 0)
        {
            return Input.GetAxis("Horizontal");
        }
        return Input.GetAxis("Vertical");
    }

    public bool GetJoystickAxisPressed(int axis)
    {
        return joystickAxisPressed[axis];
    }

    public bool GetTouchHeld(int hand)
    {
        return Input.GetKey(KeyCode.JoystickButton9);
    }

    public bool GetTriggerDown()
    {
        return Input.GetKeyDown(KeyCode.JoystickButton15);
    }

    public bool GetTrigger()
    {
        return Input.GetKey(KeyCode.JoystickButton15);
    }

    public bool GetTriggerUp()
    {
        return Input.GetKeyUp(KeyCode.JoystickButton15);
    }
}
