// Builds Unity's scene "GameScene" (build index 2) in code: GameSceneScript, the player's runner and two AI
// runners, the camera that follows the player, the track generator with its section prefab, and the best marker.
// The values make the rules work out: an AI runner clears every obstacle, a player who taps (jump) or holds
// (slide) in time clears them too, and one who does nothing falls at the first one.
using UnityEngine;

public static class GameScene
{
    // Physics: with this gravity a jump of JumpVelocity lasts 2 * 8 / 25 = 0.64 s and rises 1.28 m.
    public const float Gravity = -25.0f;
    public const float JumpVelocity = 8.0f;
    public const float MinSpeed = 7.0f, MaxSpeed = 12.0f;

    // Runner: a box 0.8 wide, 1.8 tall, 0.5 deep standing on its feet (the transform's origin). Lanes 1.5 m apart.
    public static readonly Vector3 RunnerSize = new Vector3(0.8f, 1.8f, 0.5f);
    public const float LaneSpacing = 1.5f;

    // Track: sections of 12 m whose obstacle stands at the section's centre, across all lanes.
    public const float SectionLength = 12.0f, TrackWidth = 6.0f;
    public const float HurdleHeight = 0.7f, HurdleDepth = 0.1f;
    public const float WaterLength = 1.8f, WaterLip = 0.05f;     // the water's surface stands a touch above the ground
    public const float LimboBarBottom = 1.2f, LimboBarHeight = 0.3f; // under a standing runner's head, over a sliding one's
    // An AI runner jumps (or starts sliding) this far before an obstacle. A jump keeps the feet above the hurdle's
    // top from 0.10 s to 0.54 s, above the water's surface from 0.01 s to 0.63 s: taking off 1.6 to 3.3 m before the
    // centre clears both at any speed from MinSpeed to MaxSpeed, so 2.5 m (less a fixed step) is safe.
    public const float AIDistanceToJump = 2.5f;

    public static void Build()
    {
        GameObject sceneObject = new GameObject("GameScene");
        AudioSource sceneAudio = sceneObject.AddComponent<AudioSource>();
        GameSceneScript scene = sceneObject.AddComponent<GameSceneScript>();

        scene.jumpSound = Scenes.BlankClip("Jump", 0.3f);
        scene.landSound = Scenes.BlankClip("Land", 0.2f);
        scene.shrinkDownSound = Scenes.BlankClip("ShrinkDown", 0.3f);
        scene.shrinkUpSound = Scenes.BlankClip("ShrinkUp", 0.3f);
        scene.splashSound = Scenes.BlankClip("Splash", 0.8f);
        scene.crowdOuchSound = Scenes.BlankClip("CrowdOuch", 1.5f);
        scene.boingSound = Scenes.BlankClip("Boing", 0.5f);
        scene.footstepSound = Scenes.BlankClip("Footstep", 0.15f);
        scene.noooSound = Scenes.BlankClip("Nooo", 2.0f);
        sceneAudio.clip = scene.noooSound;

        scene.outfitTextures = Scenes.BlankSprites("OutfitTexture", 9);
        scene.hair = new GameObject[9];
        for (int i = 0; i < scene.hair.Length; i++)
        {
            scene.hair[i] = EngineHost.CreatePrefab("Hair" + (i + 1), go => go.AddComponent<MeshRenderer>());
        }
        scene.tutorialSprite = Scenes.BlankSprite("Tutorial");
        scene.maxDifficultDist = 500;

        scene.playerRunner = Runner("PlayerRunner", 0.0f, scene, true);
        Runner("AIRunnerLeft", -LaneSpacing, scene, false);
        Runner("AIRunnerRight", LaneSpacing, scene, false);

        // the camera: side on, orthographic, following the player
        GameObject cameraObject = new GameObject("MainCamera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(10.0f, 2.5f, 2.0f);
        cameraObject.transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 4.0f;
        CameraScript cameraScript = cameraObject.AddComponent<CameraScript>();
        cameraScript.objectToTrack = scene.playerRunner.gameObject;
        cameraScript.cameraLerp = 1.0f;
        scene.gameCamera = cameraScript;
        scene.cameraSizeMinSpeed = 4.0f;
        scene.cameraSizeMaxSpeed = 5.5f;
        scene.cameraSizeFall = 1.9f;
        scene.cameraOffsetFall = new Vector3(5.0f, 1.0f, 0.0f);

        GameObject trackObject = new GameObject("TrackGenerator");
        TrackGeneratorScript track = trackObject.AddComponent<TrackGeneratorScript>();
        track.sectionPrefab = EngineHost.CreatePrefab("TrackSection", Section).GetComponent<TrackSectionScript>();
        track.sectionLength = SectionLength;
        track.numberOfSections = 12;
        track.sectionsBehind = 2;
        track.clearSectionsAtStart = 3;
        track.minObstacleChance = 0.4f;
        track.maxObstacleChance = 0.9f;
        track.tokenChance = 0.3f;
        scene.trackGenerator = track;

        scene.bestMarker = new GameObject("BestMarker");
        scene.bestMarker.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        scene.bestMarker.AddComponent<MeshRenderer>();
        Scenes.Node("BestMarkerFlag", scene.bestMarker.transform, new Vector3(-TrackWidth * 0.5f, 2.0f, 0.0f)).AddComponent<MeshRenderer>();
    }

    static RunnerScript Runner(string name, float x, GameSceneScript scene, bool player)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, 0.0f, 0.0f);

        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = 1.0f;
        body.drag = 0.0f;
        body.useGravity = true;
        body.isKinematic = false;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0.0f, RunnerSize.y * 0.5f, 0.0f);
        box.size = RunnerSize;

        AudioSource footsteps = go.AddComponent<AudioSource>();
        footsteps.clip = scene.footstepSound;
        footsteps.loop = false;

        RunnerScript runner = go.AddComponent<RunnerScript>();
        runner.minVelocity = MinSpeed;
        runner.maxVelocity = MaxSpeed;
        runner.timeToReachMaxVelocity = 60.0f;
        runner.decreaseOnHurdleImpact = 0.5f;
        runner.decreaseOnWaterJumpImpact = 0.5f;
        runner.animSpeedMultiplier = 2.0f;
        runner.minTimeAfterJumpToLand = 0.25f;
        runner.fallDrag = 2.0f;
        runner.jumpVelocity = JumpVelocity;
        runner.yOrientationWarmup = 90.0f;

        if (player)
        {
            go.AddComponent<RunnerPlayerControllerScript>().maxPressTimeForJump = 0.5f;
        }
        else
        {
            go.AddComponent<RunnerAIControllerScript>().distanceFromObjectToJump = AIDistanceToJump;
        }

        // the body: animated, with the outfit's skin; its animation events come through RunnerForwardAnimEventScript
        GameObject model = Scenes.Node("Body", go.transform);
        model.AddComponent<Animator>();
        model.AddComponent<RunnerForwardAnimEventScript>();
        model.AddComponent<SkinnedMeshRenderer>();

        runner.groundImpact = Scenes.Node("GroundImpact", go.transform);
        runner.groundImpact.AddComponent<ParticleSystem>();
        runner.waterImpact = Scenes.Node("WaterImpact", go.transform);
        runner.waterImpact.AddComponent<ParticleSystem>();
        runner.hairNode = Scenes.Node("HairNode", model.transform, new Vector3(0.0f, RunnerSize.y, 0.0f));
        if (player)
        {
            runner.cameraEffect = Scenes.Node("CameraEffect", go.transform, new Vector3(0.0f, 1.0f, 0.0f));
            runner.cameraEffect.AddComponent<ParticleSystem>();
        }
        return runner;
    }

    // One track section, centred on its origin: ground, and the obstacles and tokens that Setup switches on.
    static void Section(GameObject go)
    {
        TrackSectionScript section = go.AddComponent<TrackSectionScript>();

        GameObject ground = Scenes.Node("Ground", go.transform);
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        groundBox.center = new Vector3(0.0f, -0.5f, 0.0f);
        groundBox.size = new Vector3(TrackWidth, 1.0f, SectionLength);
        ground.AddComponent<TrackScript>();
        ground.AddComponent<MeshRenderer>();

        // obstacles: kinematic bodies, so they stand where they are put and the runners collide with them
        GameObject hurdle = Scenes.Node("Hurdle", go.transform);
        section.hurdle = hurdle.AddComponent<HurdleScript>();
        Kinematic(hurdle);
        hurdle.AddComponent<KnockOverScript>();
        BoxCollider hurdleBox = hurdle.AddComponent<BoxCollider>();
        hurdleBox.center = new Vector3(0.0f, HurdleHeight * 0.5f, 0.0f);
        hurdleBox.size = new Vector3(TrackWidth, HurdleHeight, HurdleDepth);
        hurdle.AddComponent<MeshRenderer>();

        GameObject water = Scenes.Node("WaterJump", go.transform);
        section.waterJump = water.AddComponent<WaterJumpScript>();
        BoxCollider waterBox = water.AddComponent<BoxCollider>();
        waterBox.center = new Vector3(0.0f, WaterLip - 0.5f, 0.0f);
        waterBox.size = new Vector3(TrackWidth, 1.0f, WaterLength);
        water.AddComponent<MeshRenderer>();

        GameObject limbo = Scenes.Node("Limbo", go.transform);
        section.limbo = limbo.AddComponent<LimboScript>();
        Kinematic(limbo);
        limbo.AddComponent<KnockOverScript>();
        BoxCollider bar = limbo.AddComponent<BoxCollider>();
        bar.center = new Vector3(0.0f, LimboBarBottom + LimboBarHeight * 0.5f, 0.0f);
        bar.size = new Vector3(TrackWidth, LimboBarHeight, 0.1f);
        limbo.AddComponent<MeshRenderer>();

        // tokens in the player's lane, on the run-up, at waist height
        section.tokens = new CollectibleTokenScript[3];
        for (int i = 0; i < section.tokens.Length; i++)
        {
            GameObject token = Scenes.Node("Token" + (i + 1), go.transform, new Vector3(0.0f, 0.9f, -4.5f + i));
            BoxCollider trigger = token.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.5f, 0.5f, 0.5f);
            token.AddComponent<MeshRenderer>();
            section.tokens[i] = token.AddComponent<CollectibleTokenScript>();
        }
    }

    static void Kinematic(GameObject go)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
    }
}

// Unity's hurdles and limbo bars are light rigidbodies that a falling runner knocks over and passes (so a continued
// run goes on); boxes here can't tip, so a hit one drops under the track. HurdleScript / LimboScript.Reset stand it up.
public class KnockOverScript : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<RunnerScript>() != null)
        {
            transform.localPosition += new Vector3(0.0f, -2.0f, 0.0f);
        }
    }
}
