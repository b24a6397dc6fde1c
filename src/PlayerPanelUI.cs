/*
 * Toggles three PlayerPrefs flags for the VR, PC and AI players from button presses and shows each
 * flag as ON or OFF. Each press flips its stored value and then refreshes all three labels from
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPanelUI : MonoBehaviour
{
    [SerializeField] Text vrPlayerOnOffButtonLabel;
    [SerializeField] Text pcPlayerOnOffButtonLabel;
    [SerializeField] Text aiPlayerOnOffButtonLabel;

    // Start is called before the first frame update
    void Start()
    {
        UpdateLabels();
    }

    public void OnVRPlayerButtonPress()
    {
        int vrPlayerEnabled = PlayerPrefs.GetInt("vrPlayerEnabled");
        // Computing 1 - value turns 0 into 1 and 1 into 0; a missing key reads as 0, so the first
        // press stores 1. A stored 2 would become -1.
        vrPlayerEnabled = 1 - vrPlayerEnabled;
        PlayerPrefs.SetInt("vrPlayerEnabled", vrPlayerEnabled);
        UpdateLabels();
    }

    public void OnPCPlayerButtonPress()
    {
        int pcPlayerEnabled = PlayerPrefs.GetInt("pcPlayerEnabled");
        pcPlayerEnabled = 1 - pcPlayerEnabled;
        PlayerPrefs.SetInt("pcPlayerEnabled", pcPlayerEnabled);
        UpdateLabels();
    }

    public void OnAIPlayerButtonPress()
    {
        int aiPlayerEnabled = PlayerPrefs.GetInt("aiPlayerEnabled");
        aiPlayerEnabled = 1 - aiPlayerEnabled;
        PlayerPrefs.SetInt("aiPlayerEnabled", aiPlayerEnabled);
        UpdateLabels();
    }

    public void UpdateLabels()
    {
        // The labels are read back from PlayerPrefs, not from the pressed button, so all three
        // always match the stored values.
        vrPlayerOnOffButtonLabel.text = "VR Player: " + IntToOnOff(PlayerPrefs.GetInt("vrPlayerEnabled"));
        pcPlayerOnOffButtonLabel.text = "PC Player: " + IntToOnOff(PlayerPrefs.GetInt("pcPlayerEnabled"));
        aiPlayerOnOffButtonLabel.text = "AI Player: " + IntToOnOff(PlayerPrefs.GetInt("aiPlayerEnabled"));
    }

    string IntToOnOff(int value)
    {
        // Only exactly 1 counts as ON; 0, a missing key or any other number shows OFF.
        if (value == 1)
        {
            return "ON";
        }
        else
        {
            return "OFF";
        }
    }
}
