// The game scenes and their prefabs, as Unity's scene and prefab files would hold them. Art is a
// blank placeholder: a MeshRenderer with no mesh.
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>The shared asset of the game's state, as the project's ResourceController asset.</summary>
    public static ResourceControllerScriptableObject ResourceController { get; private set; }

    public static Transform TilePrefab, FlatTilePrefab, FlagPrefab, TreePrefab, UnitPrefab, BoatPrefab, ProjectilePrefab, ExplosionPrefab,
        StratPlayerPrefab, SpawnPointPrefab, AvatarPrefab, FogPrefab, FloatingTextPrefab, ButtonPrefab, LabelPrefab;
    public static BuildingPlacerStorage.Building[] Buildings;

    static void RegisterGameScenes()
    {
        ResourceController = ScriptableObject.CreateInstance<ResourceControllerScriptableObject>();
        ResourceController.name = "ResourceController";
        // The asset's team materials, in the order of StratPlayerList's colours.
        ResourceController.teamMaterial = System.Array.ConvertAll(new[] { Color.blue, Color.red, Color.yellow, Color.green, Color.magenta, Color.cyan, Color.gray },
            c => new Material(Shader.Find("Standard")) { color = c });
        using (Host.Assets()) MakePrefabs();
        Host.RegisterScene(FlatMap, () => BuildGame(true, true));
        Host.RegisterScene(ProceduralMap, () => BuildGame(true));
        Host.RegisterScene(BakedMap, () => BuildGame(false));
    }

    static GameObject Prefab(string name, int layer = 0)
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.AddComponent<MeshRenderer>();
        Resources.Register(name, go);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>Team, Health, ThreadableTransform on the unit grid and a PhotonView: what every unit and building carries.</summary>
    static void Fighter(GameObject go, float health, bool isUnit)
    {
        Add<Team>(go).Set("resourceController", ResourceController)
            .Set(isUnit ? "countsTowardsMaxUnitCount" : "countsTowardsMaxBuildingCount", true);
        var h = Add<Health>(go);
        h.health = h.maxHealth = health;
        Grid(go, "UnitBucketGrid");
        Add<PhotonView>(go);
        Add<TeamColorSetter>(go);
    }

    static void Grid(GameObject go, string grid)
    {
        var t = Add<ThreadableTransform>(go);
        t.bucketGridName = grid;
        t.resourceController = ResourceController;
    }

    static GameObject Unit(string name, bool water)
    {
        var go = Prefab(name, LayerMask.NameToLayer(water ? "Transport" : "Unit"));
        Fighter(go, water ? 200 : 100, true);
        Add<BoxCollider>(go).size = new Vector3(0.4f, 1, 0.4f);
        Add<NavMeshAgent>(go).speed = 3;
        Add<NavMeshAgentCustom>(go);
        Add<UnitController>(go).isWaterUnit = water;
        Add<UnitTransportInteraction>(go).resourceController = ResourceController;
        Add<Explore>(go).Set("resourceController", ResourceController);
        return go;
    }

    static void MakePrefabs()
    {
        var explosion = Prefab("Explosion");
        Add<Team>(explosion).Set("resourceController", ResourceController);
        Add<ParticleExplosion>(explosion);
        ExplosionPrefab = explosion.transform;

        var projectile = Prefab("Projectile");
        Add<Team>(projectile).Set("resourceController", ResourceController);
        var trigger = Add<BoxCollider>(projectile);
        trigger.isTrigger = true;
        trigger.size = Vector3.one * 0.3f;
        Add<Rigidbody>(projectile).isKinematic = true; // Unity sends trigger messages only when a body takes part
        Add<AudioSource>(projectile);
        var p = Add<Projectile>(projectile);
        p.collisionParticleEffect = explosion;
        p.hitSoundEffect = new[] { new AudioClip { name = "Hit" } };
        ProjectilePrefab = projectile.transform;

        var unit = Unit("Unit", false);
        Add<CaptureBase>(unit);
        Add<EnableNavMeshWhenCloseToUnit>(unit);
        Add<Attack>(unit).projectilePrefab = ProjectilePrefab;
        UnitPrefab = unit.transform;

        var boat = Unit("Boat", true);
        Add<Transport>(boat).capacity = 8;
        BoatPrefab = boat.transform;

        var flag = Prefab("Flag");
        flag.tag = "Flag";
        Add<Team>(flag).Set("resourceController", ResourceController);
        Add<FlagController>(flag);
        Add<AIFortificationBuilder>(flag).Set("resourceController", ResourceController).timeToBuildBuilding = 10;
        Add<AIFlexibleFortificationBuilder>(flag).Set("resourceController", ResourceController).timeToBuildBuilding = 10;
        Grid(flag, "FlagBucketGrid");
        Add<PhotonView>(flag);
        Add<TeamColorSetter>(flag);
        FlagPrefab = flag.transform;

        TreePrefab = Prefab("PineTree").transform;

        var tile = new GameObject("Tile");
        tile.layer = LayerMask.NameToLayer("Ground");
        Add<MeshFilter>(tile);
        Add<MeshRenderer>(tile);
        Add<MeshCollider>(tile);
        Add<NavMeshSourceTag>(tile).enabled = false;
        Grid(tile, "TileBucketGrid");
        var ocean = Child(tile.transform, "Ocean");
        ocean.layer = LayerMask.NameToLayer("Water");
        ocean.transform.localPosition = new Vector3(0, 0, 2);
        var water = Add<BoxCollider>(ocean);
        water.size = new Vector3(10, 10, 0.2f);
        water.center = new Vector3(0, 0, -0.1f);
        Add<MapGenerator>(tile).Set("ocean", ocean.transform).Set("resourceController", ResourceController);
        TilePrefab = tile.transform;
        // The flat map's tile: no noise, level land that falls away only at the coasts.
        FlatTilePrefab = Object.Instantiate(TilePrefab).GetComponent<MapGenerator>().Set("perlinScalar", 0f).transform;
        FlatTilePrefab.name = "FlatTile";

        var fog = Prefab("Fog");
        Grid(fog, "FogBucketGrid");
        FogPrefab = fog.transform;

        var text = new GameObject("FloatingText");
        Add<TextMesh>(text);
        Add<Move>(text).Set("speed", Vector3.up);
        Add<DestroyTimer>(text).Set("time", 2f);
        FloatingTextPrefab = text.transform;
        ResourceController.floatingTextPrefab = FloatingTextPrefab;

        var spawnPoint = Prefab("SpawnPoint");
        Add<Team>(spawnPoint).Set("resourceController", ResourceController);
        Add<PhotonView>(spawnPoint);
        var spawnTeam = Add<SpawnTeam>(spawnPoint);
        spawnTeam.unitPrefab = UnitPrefab;
        spawnTeam.team = spawnPoint.GetComponent<Team>();
        SpawnPointPrefab = spawnPoint.transform;

        var avatar = Prefab("Avatar");
        Add<Team>(avatar).Set("resourceController", ResourceController);
        Add<PhotonView>(avatar);
        Add<TeamColorSetter>(avatar).enabled = false;
        var nameLabel = Add<PlayerNameLabel>(avatar);
        foreach (var label in new[] { "labelVR", "labelPC", "labelSpectator" })
            nameLabel.Set(label, Add<TextMesh>(Child(avatar.transform, label)));
        nameLabel.Set("photonView", avatar.GetComponent<PhotonView>());
        AvatarPrefab = avatar.transform;

        var button = new GameObject("BuildingButton", typeof(RectTransform));
        Add<Button>(button);
        Label(button.transform, "BuildingNameLabel");
        Label(button.transform, "BuildingCostLabel");
        Child(button.transform, "BuildingModelPivot");
        ButtonPrefab = button.transform;

        LabelPrefab = new GameObject("WheelLabel", typeof(TextMesh)).transform;

        Buildings = new[]
        {
            Building("Hut", 100, UnitPrefab, 1.5f),
            Building("Wall", 10, null, 0.5f),
            Building("Turret", 150, null, 1f),
            Building("Gate", 30, null, 0.5f),
            Building("Catapult Factory", 200, UnitPrefab, 1.5f),
            Building("Archer House", 150, UnitPrefab, 1.5f),
            Building("Stable", 150, UnitPrefab, 1.5f),
            Building("Dock", 120, BoatPrefab, 1.5f),
        };
        Buildings[1].lineDraw = true;
        Buildings[7].mustBeOnCoast = true;
        // Boats come out on the dock's water side: its local -x, which DirectionToWaterAtPoint turns to the water.
        var dockSpawn = Child(Buildings[7].prefab, "BoatSpawnPoint").transform;
        dockSpawn.localPosition = new Vector3(-3, 0, 0);
        Buildings[7].prefab.GetComponent<UnitSpawner>().spawnPoint = dockSpawn;
        var turretAttack = Add<Attack>(Buildings[2].prefab.gameObject);
        turretAttack.projectilePrefab = ProjectilePrefab;
        turretAttack.range = 8;
        var gate = Buildings[3].prefab;
        var door = Child(gate, "Door");
        Add<NavMeshObstacle>(door);
        var slide = Add<Slide>(gate.gameObject);
        slide.door = door.transform;
        slide.openOffset = new Vector3(0, -2, 0);
        Add<GateController>(gate.gameObject).Set("modelDoorToDisable", Child(gate, "ClosedDoorModel")).slide = slide;

        var player = Prefab("StratPlayer");
        Add<PhotonView>(player);
        Add<StratPlayer>(player).Set("shader", Shader.Find("Standard"));
        Add<AIBrain>(player).Set("dockPrefab", Buildings[7].prefab).Set("resourceController", ResourceController);
        Add<SpawnPlayersStartingUnits>(player);
        StratPlayerPrefab = player.transform;
    }

    static BuildingPlacerStorage.Building Building(string name, int cost, Transform produces, float radius)
    {
        var go = Prefab(name, LayerMask.NameToLayer("Building"));
        Fighter(go, 300, false);
        go.GetComponent<Health>().underConstruction = true;
        Add<BoxCollider>(go);
        var site = Child(go.transform, "ConstructionSite");
        var model = Child(go.transform, "Model");
        Add<MeshRenderer>(model);
        var construction = Add<BuildingConstruction>(go).Set("constructionSite", site).Set("buildingModel", model);
        construction.secondsToConstruct = 10;
        Child(go.transform, "Fire").SetActive(false);
        Add<FireController>(go);
        if (produces != null)
        {
            Add<UnitSpawner>(go).Set("spawnInterval", 10f).Set("maxUnitsToSpawn", 5).Set("resourceController", ResourceController).unitPrefab = produces;
        }
        var preview = new GameObject(name + " Preview");
        Add<MeshRenderer>(preview);
        return new BuildingPlacerStorage.Building
        {
            prefab = go.transform, modelPrefab = preview.transform, cost = cost, enabled = true, iconScale = 0.4f, radius = radius
        };
    }

    static T Make<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    /// <summary>One game scene: the tile map generated at start, or the baked map's plain ground.</summary>
    static void BuildGame(bool tileMap, bool flat = false)
    {
        var rc = ResourceController;
        // Created first, so their Start runs first: the resource controller finds the scene's
        // services, the storage builds its tables and the sides are handed to the placers before
        // anything reads them.
        var spawner = Make<ResourceControllerScriptableObjectSpawner>("ResourceControllerSpawner");
        var settings = Make<GameSettings>("GameSettings");
        var storage = Make<BuildingPlacerStorage>("BuildingPlacerStorage");
        var players = Make<StratPlayerList>("StratPlayerList");
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");
        settings.tag = "GameSettings";
        settings.maxUnitsPerTeam = 50;
        settings.maxBuildingsPerTeam = 50;
        Make<AudioManager>("AudioManager");
        var grids = new BucketGrid[4];
        string[] gridNames = { "UnitBucketGrid", "FlagBucketGrid", "TileBucketGrid", "FogBucketGrid" };
        for (int i = 0; i < 4; i++)
        {
            grids[i] = Make<BucketGrid>(gridNames[i]);
            grids[i].transform.position = new Vector3(-160, 0, -160);
            grids[i].hbuckets = grids[i].vbuckets = 32;
            grids[i].bucketWidth = grids[i].bucketHeight = 10;
        }
        storage.buildings = Buildings;
        Make<GlobalUnitSpawner>("GlobalUnitSpawner");
        Make<GlobalUnitController>("GlobalUnitController");
        var teamStats = Make<TeamStats>("TeamStats");
        teamStats.resourceController = rc;

        // The PC player's rig and screen.
        var pcRig = Make<StratPlayerCameraRigSetter>("PCCameraRig");
        pcRig.teamType = StratPlayer.TeamType.PC;
        Add<CameraControllerPC>(pcRig.gameObject);
        var pcCameraObject = Child(pcRig.transform, "PCCamera");
        pcCameraObject.tag = "MainCameraPC";
        pcCameraObject.transform.localPosition = new Vector3(0, 20, -12);
        pcCameraObject.transform.LookAt(pcRig.transform.position);
        var pcCamera = Add<Camera>(pcCameraObject);
        var pcPointer = PointerObject(pcRig.transform, "PCPointer");
        var pcPlacer = Make<PCBuildingPlacer>("PCBuildingPlacer");
        pcPlacer.pcCamera = pcCamera;
        pcPlacer.pointer = pcPointer;
        pcPlacer.resourceController = rc;
        var pcSelector = Make<PCUnitSelector>("PCUnitSelector");
        pcSelector.pointer = pcPointer;
        pcPlacer.unitSelector = pcSelector;
        var pcUI = Canvas("PCPlayerUI");
        var coins = Label(pcUI.transform, "PCCoins");
        var population = Label(pcUI.transform, "PCPopulation");
        var buttons = Child(pcUI.transform, "BuildingButtons", typeof(RectTransform)).AddComponent<PCBuildingSelector>();
        buttons.resourceControllerScriptableObject = rc;
        buttons.buttonPrefab = ButtonPrefab;
        buttons.pcBuildingPlacer = pcPlacer;
        var gameOverPC = GameOverScreen(pcUI.transform, "GameOverScreenPC");

        // The VR player's rig.
        var vrRig = Make<StratPlayerCameraRigSetter>("VRCameraRig");
        vrRig.teamType = StratPlayer.TeamType.VR;
        vrRig.transform.position = new Vector3(0, 1, 0); // standing on the baked ground
        Add<VRPlatformSwitcher>(vrRig.gameObject).platform = VRPlatformSwitcher.Platform.OVR;
        Add<CameraVerticalPositionSetter>(vrRig.gameObject); // keeps the rig on the tile maps' ground
        var vrCamera = Child(vrRig.transform, "CenterEyeAnchor");
        vrCamera.tag = "MainCameraVR";
        vrCamera.transform.localPosition = new Vector3(0, 1.6f, 0);
        var rightHand = Child(vrRig.transform, "RightHandAnchor");
        rightHand.transform.localPosition = new Vector3(0.3f, 1.2f, 0.3f);
        rightHand.transform.localRotation = Quaternion.Euler(30, 0, 0);
        var controller = Add<VRController>(rightHand);
        controller.usesJoystick = true;
        var hand = Make<Hand>("Hand");
        // The laser points where the controller points; the hand itself keeps the world's axes.
        var vrPointer = PointerObject(rightHand.transform, "VRPointer");
        var vrPlacer = Make<VRBuildingPlacer>("VRBuildingPlacer");
        vrPlacer.vrController = controller;
        vrPlacer.hand = hand.transform;
        vrPlacer.pointer = vrPointer;
        vrPlacer.resourceController = rc;
        var vrSelector = Make<VRUnitSelector>("VRUnitSelector");
        vrSelector.vrController = controller;
        vrSelector.pointer = vrPointer;
        vrPlacer.unitSelector = vrSelector;
        var wheel = Child(hand.transform, "BuildingWheel");
        Child(wheel.transform, "Select");
        var wheelSelector = Add<VRBuildingSelector>(wheel);
        wheelSelector.resourceControllerScriptableObject = rc;
        wheelSelector.labelPrefab = LabelPrefab;
        var swiper = Add<BuildingPlacerVRSwiper>(hand.gameObject).Set("buildingPlacer", vrPlacer).Set("vrController", controller);
        swiper.buildingSelector = wheelSelector;
        swiper.resourceController = rc;
        swiper.audioSource = Add<AudioSource>(hand.gameObject);
        var vrCoins = Add<TextMesh>(Child(hand.transform, "VRCoins"));
        var vrUI = Canvas("VRPlayerUI");
        var gameOverVR = GameOverScreen(vrUI.transform, "GameOverScreenVR");
        var avatarSpawner = Add<PlayerAvatarSpawner>(vrRig.gameObject).Set("avatarPrefab", AvatarPrefab);

        var gameOver = Make<GameOverChecker>("GameOverChecker");
        gameOver.resourceController = rc;
        Add<PhotonView>(gameOver.gameObject);
        var gameOverUI = Add<GameOverUI>(gameOver.gameObject);
        gameOverUI.pcui = gameOverPC;
        gameOverUI.vrui = gameOverVR;
        foreach (var screen in new[] { gameOverPC, gameOverVR })
            Button(screen.transform, "MainMenu" + (screen == gameOverPC ? "PC" : "VR"), gameOverUI.ReturnToMainMenu, "Main Menu");

        spawner.resourceController = rc;
        spawner.pcPopulationLabel = population;
        spawner.vrPopulationLabel = Label(vrUI.transform, "VRPopulation");
        spawner.PCCoinsText = coins;
        spawner.OVRCoinsTextMesh = vrCoins;
        spawner.gameOverScreenPC = gameOverPC;
        spawner.gameOverScreenVR = gameOverVR;
        spawner.teamStats = teamStats;
        spawner.unitBucketGrid = grids[0];
        spawner.flagBucketGrid = grids[1];
        spawner.tileBucketGrid = grids[2];
        spawner.fogBucketGrid = grids[3];
        spawner.buildingPlacerStorage = storage;
        spawner.gameOverChecker = gameOver;

        Add<PhotonView>(players.gameObject);
        players.stratPlayerPrefab = StratPlayerPrefab;
        players.Set("resourceController", rc).Set("photonView", players.GetComponent<PhotonView>())
            .Set("vrBuildingPlacer", vrPlacer).Set("pcBuildingPlacer", pcPlacer)
            .Set("vrUnitSelector", vrSelector).Set("pcUnitSelector", pcSelector).Set("avatarSpawner", avatarSpawner);

        var spawnPoints = Make<SpawnPointGenerator>("SpawnPointGenerator");
        spawnPoints.spawnPointPrefab = SpawnPointPrefab;
        spawnPoints.stratPlayerList = players;

        if (tileMap)
        {
            var tiles = Make<MapGeneratorTileSpawner>("MapGeneratorTileSpawner");
            Add<PhotonView>(tiles.gameObject);
            tiles.resourceController = rc;
            tiles.Set("tile", flat ? FlatTilePrefab : TilePrefab).Set("stratPlayerList", players);
            spawnPoints.tileSpawner = tiles;
        }
        else
        {
            var ground = new GameObject("Ground");
            ground.layer = LayerMask.NameToLayer("Ground");
            var box = Add<BoxCollider>(ground);
            box.size = new Vector3(200, 2, 200);
            ground.transform.position = new Vector3(0, 0, 0);
            var ocean = new GameObject("Ocean");
            ocean.layer = LayerMask.NameToLayer("Water");
            Add<BoxCollider>(ocean).size = new Vector3(240, 0.2f, 240);
            ocean.transform.position = new Vector3(0, -0.1f, 0);
            // The baked map's own flags; the resource controller finds them as the scene wakes.
            foreach (var at in new[] { Vector3.zero, new Vector3(50, 0, 50), new Vector3(-50, 0, 50), new Vector3(50, 0, -50), new Vector3(-50, 0, -50) })
                Object.Instantiate(FlagPrefab, at + Vector3.up, Quaternion.identity);
            Make<MapGeneratorBaked>("MapGeneratorBaked").Set("spawnPointGenerator", spawnPoints);
        }

        // The map's size and its fog are read once the terrain stands, after the tiles generate.
        var map = new GameObject("Map");
        Add<Map>(map);
        Add<FogOfExplorationSpawner>(map).Set("fogOfExplorationPrefab", FogPrefab).Set("map", map.GetComponent<Map>());
        map.SetActive(false);
        var showMap = Make<ExecuteOnStart>("ShowMapWhenGenerated");
        UnityEventTools.AddBoolPersistentListener(showMap.actions, map.SetActive, true);
    }

    static Pointer PointerObject(Transform parent, string name)
    {
        var pointer = Child(parent, name).AddComponent<Pointer>();
        pointer.hitDot = Child(parent, name + "Dot").transform;
        pointer.layerMask = LayerMask.GetMask("Ground", "Water", "Transport");
        return pointer;
    }

    static GameObject GameOverScreen(Transform parent, string name)
    {
        var screen = Child(parent, name, typeof(RectTransform));
        Label(screen.transform, name + "Label").gameObject.AddComponent<GameOverWinningPlayerLabel>();
        screen.SetActive(false);
        return screen;
    }
}
