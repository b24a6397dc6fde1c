using UnityEngine;

public class LookAt : MonoBehaviour
{
    //Below are the variables to control where the ui element looks
    [SerializeField]
    public Transform target;
    [SerializeField] 
    private Transform mainCamera;
    [SerializeField]
    private string cameraTag;
    private bool onlyHover = false;

    public void SetOnlyHover(bool onlyHover)
    {
        this.onlyHover = onlyHover;
    }

    void Start()
    {
        // The camera lookup runs one second after Start. Until then the target stays as
        // serialized.
        Invoke("UpdateCameras", 1);
    }
    public void UpdateCameras() // Updates the Cameras to the Main Camera
    {
        Team team = GetComponentInParent<Team>();
        GameObject camera = null;
        // A non-empty cameraTag wins. Otherwise the team type picks the PC or VR camera tag.
        if (cameraTag != "")
        {
            camera = GameObject.FindGameObjectWithTag(cameraTag);
        } else if (team != null)
        {
            if(team.teamID != null)
            {
                if(team.teamID.teamType == StratPlayer.TeamType.PC)
                {
                    camera = GameObject.FindGameObjectWithTag("MainCameraPC");
                }
                else if(team.teamID.teamType == StratPlayer.TeamType.VR)
                {
                    camera = GameObject.FindGameObjectWithTag("MainCameraVR");
                }
            }
            else
            {
                Debug.LogWarning("team.teamID has not been set!" + gameObject.name, gameObject);
            }
        }
        if (camera != null)
        {
            mainCamera = camera.transform;
        }
        // A target set in the inspector is kept. Otherwise the found camera is used, or the
        // serialized one if none was found.
        if(target == null)
        {
            target = mainCamera;
        }

     }
    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            // Points this object's forward axis at the target every frame.
            transform.LookAt(target);
        }
        //Constantly adjusts the rotation of the main ui element so it points at the main camera object, which will place the ui element infront of the camear in all directions
        
    }
}
