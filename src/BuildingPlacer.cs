/*
 * Lets the player choose a building, shows a hover preview that follows the pointer, and builds a
 * single building or a line of wall segments when the click is released. Start fills two pools of
 * inactive preview models: one per building type, plus ten copies of the wall preview.
 * SetPlacingBuilding picks which preview is active. PlaceBuilding runs the press/hold/release
 * logic on each call. Every placement goes through GetReasonCantBuild (affordability, nearby own
 * unit, free space, coast) before CreateBuilding spawns the prefab through the global unit spawner
 * and takes the cost from the team's coins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildingPlacer : MonoBehaviour {
    public Transform buildingCostIndicator;
    public Pointer pointer;
    [HideInInspector]
    public bool clickerPressed, clickerHeld, clickerReleased;

    private BuildingPlacerStorage buildingStorage; 

    //Internal Variables
    private Vector3 startBuildPoint;
    /// <summary>
    /// Index into both buildingStorage.buildings and hoverModelPool; -1 means nothing is selected,
    /// and PlaceBuilding then does nothing.
    /// </summary>
    public int buildingSelected = -1;
    public ResourceControllerScriptableObject resourceController;
    private FloatingText floatingText;
    private BucketGrid unitBucketGrid;

    /// <summary>
    /// One preview instance per building type, at the same index as buildingStorage.buildings, so
    /// buildingSelected selects both.
    /// </summary>
    private Transform[] hoverModelPool;

    public StratPlayer team;

    /// <summary>
    /// Keeps its value between calls: PlaceBuilding sets it to the wall segment count when a line
    /// is drawn, and a value of 0 on release means a single building is placed instead.
    /// </summary>
    private int increments = 1;
    private float wallWidth = 1f;
    /// <summary>
    /// Fixed pool of ten wall previews; PlaceBuilding loops over exactly ten entries, so this
    /// length must stay 10.
    /// </summary>
    private Transform[] wallHoverTransform;
    [SerializeField]
    public UnitSelector unitSelector;

    /// <summary>
    /// Pointer hits on any of the Ground, Water or Transport layers count as buildable ground in
    /// PointingAtGround.
    /// </summary>
    private LayerMask groundLayer;

    private AudioSource audioSource;
    public AudioClip placeBuildingSoundEffect;

    private KeyCode key = KeyCode.LeftControl;
    private GlobalUnitSpawner unitSpawner;

    /// <summary>
    /// Reads the shared spawner and bucket grid from resourceController, so that reference must be
    /// assigned before Start runs. It also builds the team filter used by InRangeOfUnit.
    /// </summary>
    public virtual void Start() {
        unitSpawner = resourceController.globalUnitSpawner;
        unitBucketGrid = resourceController.unitBucketGrid;
        audioSource = GetComponent<AudioSource>();
        if(audioSource == null){
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        string[] desiredLayers = new string[]{"Ground","Water","Transport"};
        groundLayer = LayerMask.GetMask(desiredLayers);
        buildingStorage = FindObjectOfType<BuildingPlacerStorage>();
        floatingText = FindObjectOfType<FloatingText>();
        nearestUnitOnMyTeam = new BucketGrid.SearchFilter();
        nearestUnitOnMyTeam.mustBeOnTeam = team;

        //Set to -1 because the player hasn't selected a building yet
        buildingSelected = -1;
        // Each preview is created far below the map at y = -100 and left inactive until its
        // building is selected.
        hoverModelPool = new Transform[buildingStorage.buildings.Length];

        for (int i = 0; i < buildingStorage.buildings.Length; i++) {
            hoverModelPool[i] = Instantiate(buildingStorage.buildings[i].modelPrefab, new Vector3(0, -100, 0), new Quaternion());
            hoverModelPool[i].gameObject.SetActive(false);
        }

        wallHoverTransform = new Transform[10];
        // The wall previews are clones of the wall's preview model rather than of the wall prefab,
        // so they look the same but are never real buildings.
        int wallIndex = buildingStorage.GetBuildingIndex("Wall");
        for (int i = 0; i < 10; i++) {
            wallHoverTransform[i] = Instantiate(hoverModelPool[wallIndex]);
            wallHoverTransform[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on the preview for the chosen index only and turns off all the others. Unit selection
    /// is enabled only while no building is selected, so clicks don't select units while placing.
    /// </summary>
    public void SetPlacingBuilding(int placingBuildingIndex) {
        buildingSelected = placingBuildingIndex;

        for (int i = 0; i < hoverModelPool.Length; i++) {
            hoverModelPool[i].gameObject.SetActive((placingBuildingIndex == i));
        }
        unitSelector.enabled = (buildingSelected == -1);
        if (buildingSelected == -1) {
            HideHoverObjects();
        }
    }
    //Called by other scripts
    public void HideHoverObjects() {
        int count = buildingStorage.buildings.Length;
        for (int i = 0; i < buildingStorage.buildings.Length; i++) {
            hoverModelPool[i].gameObject.SetActive(false);
        }

        // Reuses count for the wall pool, whose length differs from the building list.
        count = wallHoverTransform.Length;
        for (int i = 0; i < count; i++) {
            wallHoverTransform[i].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// The pools stay null until Start has run, so the checks let this handler run before then
    /// without throwing.
    /// </summary>
    void OnDisable() {
        if (hoverModelPool != null) {
            for (int i = 0; i < hoverModelPool.Length; i++) {
                if (hoverModelPool[i] != null) {
                    hoverModelPool[i].gameObject.SetActive(false);
                }
            }
        }
        if (wallHoverTransform != null) {
            for (int i = 0; i < wallHoverTransform.Length; i++) {
                wallHoverTransform[i].gameObject.SetActive(false);
            }
        }
    }

    public bool PointingAtGround(Pointer pointer){
        // Reads pointer.hitInfo.transform, so callers must first check that the hit has a
        // transform, as PlaceBuilding does.
        return LayerMaskUtils.LayerMaskContainsLayer(groundLayer,pointer.hitInfo.transform.gameObject.layer);
    }

    /// <summary>
    /// Positions and rotates the preview at the pointer, then on release either places a line of
    /// walls or calls OnReleasedClicker for a single building. Preview and input handling only
    /// happen while the pointer is over a ground-mask layer and not over UI.
    /// </summary>
    public void PlaceBuilding(bool clickerPressed, bool clickerHeld, bool clickerReleased, float yrotation,Vector3 cameraPosition) {
        if (buildingSelected == -1) {
            return;
        } 
        if (pointer.hitInfoInitialized) {
                Vector3 hitPoint = pointer.hitDot.position;
                if (pointer.hitInfo.transform != null) {
                    if (PointingAtGround(pointer)) {

                        //Show the hover object if it isn't.
                        if (!(hoverModelPool[buildingSelected].gameObject.activeSelf)) {
                            hoverModelPool[buildingSelected].gameObject.SetActive(true);
                        }

                        // Snaps the hit point to a 0.1 grid; for example x = 3.14 becomes
                        // Round(31.4) * 0.1 = 3.1.
                        float positionPlacementPrecision = 0.1f; //Round to the nearest positionPlacementPrecision to make putting things pretty
                        hitPoint = new Vector3(  
                             Mathf.Round(hitPoint.x/ positionPlacementPrecision) * positionPlacementPrecision, 
                             Mathf.Round(hitPoint.y/ positionPlacementPrecision) * positionPlacementPrecision, 
                             Mathf.Round(hitPoint.z/ positionPlacementPrecision) * positionPlacementPrecision);
                        hoverModelPool[buildingSelected].position = hitPoint;

                        // Coastal buildings ignore the player's rotation and take their heading
                        // from MapUtils.DirectionToWaterAtPoint instead.
                        if(buildingStorage.buildings[buildingSelected].mustBeOnCoast) {
                            float newRotation = MapUtils.DirectionToWaterAtPoint(hitPoint);
                            hoverModelPool[buildingSelected].rotation = Quaternion.Euler(0, newRotation, 0);
                        } else {
                            hoverModelPool[buildingSelected].rotation = Quaternion.Euler(0,yrotation,0);
                        }

                        //Check for press/hold/released
                        if (!EventSystem.current.IsPointerOverGameObject()) {
                            if (clickerPressed) {
                                // The press position anchors the wall line, and held or released
                                // frames measure from it.
                                startBuildPoint = hitPoint;
                            }
                            if (clickerHeld || clickerReleased) {
                                // Reset to 0 so that a release without a wall line falls through
                                // to single placement below.
                                increments = 0;

                                //Player is lining out something like walls, generate a line
                                float distanceBetweenPoints = Vector3.Distance(startBuildPoint,hitPoint);
                                float rotationOfBlock = hoverModelPool[buildingSelected].rotation.eulerAngles.y;
                                if(buildingStorage.buildings[buildingSelected].lineDraw){
                                    // Unity's y rotation turns clockwise seen from above, so the
                                    // atan2 angle is negated. For example, start (0,0,0) and hit
                                    // (0,0,3) give atan2(3,0) = 90, so the rotation is -90;
                                    // stepping by cos(90°) and sin(90°) then moves along +z.
                                    rotationOfBlock =  -Mathf.Atan2(hitPoint.z - startBuildPoint.z, hitPoint.x -
                                       startBuildPoint.x) * 180 / Mathf.PI;
                                }

                                float xpos = startBuildPoint.x;
                                float ypos = startBuildPoint.y;
                                float ypos2 = hitPoint.y;
                                float zpos = startBuildPoint.z;

                               // A line is only drawn for building index 1 and for drags longer
                               // than 0.5 units; any other case leaves increments at 0.
                               if(distanceBetweenPoints > 0.5f && buildingSelected == 1) {

                                     distanceBetweenPoints = Mathf.Min(distanceBetweenPoints,4);
                                    // The drag is capped at 4 units, so with wallWidth 1 a line
                                    // has at most 5 segments. For example, a drag of 2.7 gives
                                    // (int)2.7 + 1 = 3 segments.
                                    increments = Mathf.Min((int)(distanceBetweenPoints / wallWidth), 10) + 1;
                                    
                                    string buildingName = buildingStorage.buildings[buildingSelected].prefab.name;
                                    // Shown cost for the whole line; CreateBuilding still deducts
                                    // the single-building cost once per segment.
                                    int itemCost = buildingStorage.GetBuildingCost(buildingName) * increments;
                                    // Every segment's position is checked; the first failure stops the line.
                                    string reasonCantBuild = "";
                                    // Passes increments as the quantity, so the affordability
                                    // check covers the whole line and not one segment.
                                    for (int j = 0; j < increments && reasonCantBuild == ""; j++) {
                                        reasonCantBuild = GetReasonCantBuild(
                                           new Vector3(xpos + Mathf.Cos(-Mathf.Deg2Rad * rotationOfBlock) * wallWidth * j, Mathf.Lerp(ypos,ypos2,(float)j/10), zpos + Mathf.Sin(-Mathf.Deg2Rad * rotationOfBlock) * wallWidth * j),
                                           buildingName,
                                           increments,
                                            buildingStorage.buildings[buildingSelected].radius
                                           );
                                    }
                                        // Text sits midway between the drag ends at a fixed height
                                        // of y = 1, not at the terrain height.
                                        Vector3 floatingTextOffset = new Vector3((startBuildPoint.x + hitPoint.x) / 2,
                                           1,
                                           (startBuildPoint.z + hitPoint.z) / 2);
                                    // The failure text is shown only on release, so holding the
                                    // drag over a bad spot doesn't create text on every call.
                                    if(clickerReleased && reasonCantBuild != ""){
                                        resourceController.CreateFloatingText(reasonCantBuild,
                                           Color.red,
                                          floatingTextOffset,
                                           team);
                                    }
                                    // Shows the first increments previews along the line and hides
                                    // the rest. On release each shown segment is built only if
                                    // every checked position passed.
                                    for (int j = 0; j < 10; j++) {
                                        if (j < increments) {
                                            wallHoverTransform[j].gameObject.SetActive(true);
                                            // Height is lerped by j/10 rather than by the segment
                                            // count, so with 5 segments the last one sits only 40%
                                            // of the way from the start height to the end height.
                                            // The same formula is used in the check loop above, so
                                            // checked and built positions match.
                                            wallHoverTransform[j].position = new Vector3( xpos,Mathf.Lerp(ypos,ypos2,(float)j/10),zpos);
                                            wallHoverTransform[j].eulerAngles = new Vector3(0, rotationOfBlock, 0);

                                            xpos += Mathf.Cos(-Mathf.Deg2Rad * rotationOfBlock) * wallWidth;
                                            zpos += Mathf.Sin(-Mathf.Deg2Rad * rotationOfBlock) * wallWidth;

                                            if (clickerReleased) {
                                                if (reasonCantBuild == "") {
                                                    // The cost text appears once, over the middle
                                                    // segment; for 5 segments that is j = 5/2 = 2.
                                                    if (j == increments / 2) {
                                                        resourceController.CreateFloatingText("-" + itemCost + " Coins",Color.red,wallHoverTransform[j].position + new Vector3(0, 1, 0),team);
                                                    }
                                                    CreateBuilding(wallHoverTransform[j].position,rotationOfBlock);
                                                }
                                            }
                                        } else {
                                            wallHoverTransform[j].gameObject.SetActive(false);
                                        }
                                    }
                                }
                            }
                            // Wall previews are hidden on every release, whether or not anything
                            // was built.
                            if (clickerReleased) {
                                for (int j = 0; j < 10; j++) {
                                    wallHoverTransform[j].gameObject.SetActive(false);
                                }
                                // Single placement happens only when no wall line was
                                // drawn.
                                if (increments == 0) {
                                    OnReleasedClicker(hitPoint, cameraPosition);
                                }
                            }
                        }
                    } else if (hoverModelPool[buildingSelected].gameObject.activeSelf) {
                        hoverModelPool[buildingSelected].gameObject.SetActive(false);
                    }
                }
        }
    }

    /// <summary>
    /// Asks the bucket grid for the nearest unit on this team within 20 units, then requires a
    /// horizontal (x,z) distance under 7. Height differences are ignored.
    /// </summary>
    private bool InRangeOfUnit(Vector3 point) {

        ThreadableTransform t = unitBucketGrid.getNearestObject(point,20,nearestUnitOnMyTeam);
        if (t == null) {
            return false;
        }
        if (Vector2.Distance(new Vector2(point.x,point.z),new Vector2(t.position.x,t.position.z)) < 7f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every check runs and each failure overwrites reason, so the last failing check wins: a spot
    /// that is unaffordable and off the coast reports the coast message. An empty string means the
    /// building can go there.
    /// </summary>
    private string GetReasonCantBuild(Vector3 point, string buildingName,int quantity, float buildingRadius) {
        string reason = "";
        if(!resourceController.CanAfford(buildingStorage.GetBuildingCost(buildingName) * quantity,team)) {
            reason = "Can't afford";
        }
        if (!InRangeOfUnit(point)) {
            reason = "Too far from units";
        }
        if (!unitBucketGrid.PositionEmpty(point,BucketGrid.emptySearchFilter,buildingRadius)) {
            reason = "Blocked";
        }
        if (buildingStorage.GetBuildingMustBeOnCoast(buildingName) && !MapUtils.IsShoreline(point)) {
            reason = "This building must be on the coast";
        }
        return reason;
    }
    /// <summary>
    /// Team filter built in Start; InRangeOfUnit uses it to count only this team's units.
    /// </summary>
    private BucketGrid.SearchFilter nearestUnitOnMyTeam;

    /// <summary>
    /// Places one building at the release point, with the cost text on success or the reason text
    /// on failure, one unit above the point. quantity stays 1, so the midpoint branch is not taken.
    /// </summary>
    void OnReleasedClicker(Vector3 point,Vector3 cameraPosition) {
        int itemCost;
        string name;
        int quantity = 1;
        name = buildingStorage.buildings[buildingSelected].prefab.name;
        itemCost = buildingStorage.GetBuildingCost(name);

        string reason = GetReasonCantBuild(point,name,1,buildingStorage.GetBuildingRadius(name));
        Vector3 floatingTextOffset;
        if(quantity > 1){
            floatingTextOffset = new Vector3((startBuildPoint.x + point.x) / 2,
                                           point.y + 1,
                                           (startBuildPoint.z + point.z) / 2);
        }else{
             floatingTextOffset = new Vector3(point.x,
                                           point.y + 1,
                                           point.z);
        }
        if(reason == ""){
            CreateBuilding(point);
                resourceController.CreateFloatingText("-" + itemCost + " Coins",Color.red,floatingTextOffset,team);
         
        }else{
            resourceController.CreateFloatingText(reason,Color.red,floatingTextOffset,team);
        }
    }
      /// <summary>
      /// Spawns with the preview's rotation, then replaces the facing with the given y angle, which
      /// wall segments need to follow the drawn line.
      /// </summary>
      Transform CreateBuilding(Vector3 point, float yrot){
            Transform t = CreateBuilding(point);
            t.eulerAngles = new Vector3(0,yrot,0);
         return t;
    }

    /// <summary>
    /// Performs no checks itself: callers must run GetReasonCantBuild first. It plays the placement
    /// sound, spawns the selected prefab for the team and subtracts one building's cost from
    /// team.coins.
    /// </summary>
    Transform CreateBuilding(Vector3 point) {
        audioSource.PlayOneShot(placeBuildingSoundEffect);
        string name = buildingStorage.buildings[buildingSelected].prefab.name;
        int itemCost = buildingStorage.GetBuildingCost(name);

        Transform t = unitSpawner.SpawnUnit(buildingStorage.buildings[buildingSelected].prefab,point,team,hoverModelPool[buildingSelected].rotation).transform;
        team.coins -= itemCost;
        return t;
    }
}
