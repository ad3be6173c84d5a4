/*
 * Exercises single scene components inside the hosted engine, several of them without booting the
 * game: swipe detection, the object pool, pooled debris, colour and scale animators, one-shot
 * effects, collision audio and a set of per-frame scripts. Pooled objects come from prefabs built
 * by EngineHost.CreatePrefab and instantiated through Live, and each pool is given one
 * EngineHost.Step before objects are asked for. Time moves only through Step or Run, so each check
 * reads state after a known number of frames. Each test ends by checking that
 * EngineHost.exceptions stayed empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = SwipeDetectionScript.ESwipe;

public class ComponentTests
{
    /// <summary>
    /// Builds a prefab named after T, lets set configure the component just added to that prefab,
    /// and returns an instantiated copy of it. Callers fetch the component back from the returned
    /// object with GetComponent.
    /// </summary>
    static GameObject Live<T>(System.Action<T> set) where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(typeof(T).Name, g => set(g.AddComponent<T>()));
        return Object.Instantiate(prefab);
    }

    /// <summary>
    /// Holds the vector that goes with the first of the two directions Drag returns. Drag
    /// overwrites it on every call, so it must be read before the next drag.
    /// </summary>
    static Vector2 heldVector;

    // press at the screen's centre, drag by (dx, dy) pixels, release: what was reported while held, then on release
    static (S, S) Drag(SwipeDetectionScript swipe, float dx, float dy)
    {
        // (540, 960) is the centre of a 1080 by 1920 screen. The swipe test's threshold and speed
        // figures divide drag distances by the 1080 width.
        Input.mousePosition = new Vector3(540, 960, 0);
        Input.SetMouseButton(0, true);
        // There are three frames: press, move and release. The direction is read once after the
        // release frame and again one frame later, so a swipe reported only on release appears in
        // the second value.
        EngineHost.Step();
        Input.mousePosition = new Vector3(540 + dx, 960 + dy, 0);
        EngineHost.Step();
        Input.SetMouseButton(0, false);
        EngineHost.Step();
        S held = swipe.lastSwipeDirection;
        heldVector = swipe.lastSwipeVector;
        // This extra frame is what the second value is read after.
        EngineHost.Step();
        return (held, swipe.lastSwipeDirection);
    }

    [Fact]
    public void SwipesAreReportedByDirectionPastTheThresholdWhileHeldOrOnRelease()
    {
        using (Player player = new Player())
        {
            // The drags are made during a live run, once the scene has reached its Normal state.
            player.Do("click StartButton", "wait 2", "click TutorialButton", "wait 3");
            Assert.Equal(GameSceneBaseScript.EState.Normal, GameSceneScript.instance.GetState());
            SwipeDetectionScript swipe = new GameObject("Swipe").AddComponent<SwipeDetectionScript>();
            // With no direction enabled, a diagonal drag of (200, -200) is reported as a plain
            // vector, and the next line checks that the vector has unit length to three places.
            Assert.Equal((S.Vector, S.None), Drag(swipe, 200, -200));
            Assert.Equal(1f, heldVector.magnitude, 3);
            swipe.detectLeft = swipe.detectRight = swipe.detectUp = swipe.detectDown = true;
            // With all four directions on, the larger axis decides. (300, 50) reads as Right and
            // (50, 400) as Up, and each second value is None.
            Assert.Equal((S.Right, S.None), Drag(swipe, 300, 50));
            Assert.Equal((S.Left, S.None), Drag(swipe, -300, 50));
            Assert.Equal((S.Up, S.None), Drag(swipe, 50, 400));
            Assert.Equal((S.Down, S.None), Drag(swipe, 50, -400));
            Assert.Equal((S.None, S.None), Drag(swipe, 100, 0)); // 0.093 of the screen: under 0.1
            swipe.detectRight = false;
            // With detectRight off, a rightward drag of 300 px is not reported at all, even though
            // it is well past the threshold.
            Assert.Equal((S.None, S.None), Drag(swipe, 300, 0));
            swipe.detectOnRelease = true;
            // With detectOnRelease set, a leftward drag shows up only in the later value and never
            // while held.
            Assert.Equal((S.None, S.Left), Drag(swipe, -300, 0));
            // 300 px is 0.278 of the 1080 width, covered over three frames of 1/60 s, which is
            // about 5.6 screen widths per second. The check accepts anything above 90% of that.
            Assert.True(swipe.lastSwipeSpeed > 0.278f / (3 / 60f) * 0.9f);
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void ThePoolGivesFreeObjectsAndForcesItsLastOneWhenFull()
    {
        using (Player player = new Player(boot: false))
        {
            GameObject item = EngineHost.CreatePrefab("Item", g => { });
            // A pool of two empty items. The Step below runs one frame before any object is
            // requested.
            ObjectPoolScript pool = Live<ObjectPoolScript>(p => { p.objectPrefab = item; p.size = 2; }).GetComponent<ObjectPoolScript>();
            EngineHost.Step();
            GameObject a = pool.GetFreeObject(), b = pool.GetFreeObject();
            Assert.True(a.activeSelf && b.activeSelf && a != b);
            // With both objects handed out, a plain request returns null instead of giving a busy
            // object.
            Assert.Null(pool.GetFreeObject());
            // Passing true forces a reuse, and the test expects the last object handed out (b) to
            // come back. The in-use count stays at 2.
            Assert.Same(b, pool.GetFreeObject(true));
            Assert.Equal(2, pool.NumberInUse());
            // Releasing deactivates a and parents it back under the pool. It is then the first
            // free object again.
            pool.ReleaseObject(a);
            Assert.False(a.activeSelf);
            Assert.Same(pool.transform, a.transform.parent);
            Assert.Same(a, pool.GetFreeObject());
            // ReleaseAllObjects brings the in-use count back to 0.
            pool.ReleaseAllObjects();
            Assert.Equal(0, pool.NumberInUse());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void DebrisShrinksOverItsLifeAndGoesBackToItsPool()
    {
        using (Player player = new Player(boot: false))
        {
            // The debris has one child, a life of exactly 1 s (variance 0) and easeOut 1, so its
            // shrink can be checked at fixed times.
            GameObject item = EngineHost.CreatePrefab("Debris", g =>
            {
                new GameObject("Chunk").transform.SetParent(g.transform);
                DebrisScript d = g.AddComponent<DebrisScript>();
                d.lifeTime = 1;
                d.lifeTimeVariance = 0;
                d.easeOut = 1;
            });
            ObjectPoolScript pool = Live<ObjectPoolScript>(p => { p.objectPrefab = item; p.size = 1; }).GetComponent<ObjectPoolScript>();
            EngineHost.Step();
            DebrisScript debris = pool.GetFreeObject().GetComponent<DebrisScript>();
            // The debris is given its pool before Reset starts its life, so at the end of that
            // life it goes back to this pool.
            debris.SetPool(pool);
            debris.Reset();
            EngineHost.Run(0.75f);
            // At 0.75 s into the 1 s life, the child's scale is about 0.5 to one decimal place,
            // and the object is still active.
            Assert.Equal(0.5f, debris.child.transform.localScale.x, 1);
            Assert.True(debris.gameObject.activeSelf);
            // 0.3 s more takes the total to 1.05 s, past the life, so the debris is inactive and
            // the pool has nothing in use.
            EngineHost.Run(0.3f);
            Assert.False(debris.gameObject.activeSelf);
            Assert.Equal(0, pool.NumberInUse());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void ColourAndScaleAnimationsRunThroughTheirStagesAndGoBackToIdle()
    {
        using (Player player = new Player(boot: false))
        {
            Text text = new GameObject("Label").AddComponent<Text>();
            ColourAnimatorScript colour = text.gameObject.AddComponent<ColourAnimatorScript>();
            // Each animator has two stages of 0.5 s: red then blue for the colour, and three times
            // scale then zero for the scale.
            colour.durations = new float[] { 0.5f, 0.5f };
            colour.colours = new Color[] { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1) };
            ScaleAnimatorScript scale = new GameObject("Pop").AddComponent<ScaleAnimatorScript>();
            scale.durations = new float[] { 0.5f, 0.5f };
            scale.scales = new Vector3[] { Vector3.one * 3, Vector3.zero };
            colour.Play();
            scale.Play();
            // At 0.25 s, the middle of the first stage, green is 0.5 and red is 1. The scale is 2,
            // halfway from its starting 1 to 3.
            EngineHost.Run(0.25f);
            Assert.Equal(0.5f, text.color.g, 1);
            Assert.Equal(1f, text.color.r, 2);
            Assert.Equal(2f, scale.transform.localScale.x, 1);
            // At 0.75 s, the middle of the second stage, blue is 0.5 and green is 0. The scale is
            // 1.5, halfway from 3 to 0.
            EngineHost.Run(0.5f);
            Assert.Equal(0.5f, text.color.b, 1);
            Assert.Equal(0f, text.color.g, 2);
            Assert.Equal(1.5f, scale.transform.localScale.y, 1);
            // At 1.05 s both animators are past their last stage and back to idle, with a white
            // colour and a unit scale.
            EngineHost.Run(0.3f);
            Assert.Equal(Color.white, text.color);
            Assert.Equal(Vector3.one, scale.transform.localScale);
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void TheOtherSceneComponentsRunThroughFrames()
    {
        using (Player player = new Player())
        {
            UIRoot root = UIRootContentScalerScript.instance.GetComponent<UIRoot>();
            // The expected width is the height times 1080/1920 times 1.7778, floored. Since 0.5625
            // × 1.7778 ≈ 1, that comes to about the height itself.
            Assert.Equal(Mathf.FloorToInt(root.manualHeight * 1080f / 1920f * 1.77777777777778f), root.manualWidth);
            // a one-shot effect played at its node goes back to its pool when its particles end
            GameObject fx = EngineHost.CreatePrefab("Fx", g =>
            {
                g.AddComponent<OneShotEffectScript>();
                // A non-looping system of 0.5 s, so the 0.6 s run below outlasts its particles.
                ParticleSystem.MainModule main = g.AddComponent<ParticleSystem>().main;
                main.loop = false;
                main.duration = 0.5f;
            });
            ObjectPoolScript pool = Live<ObjectPoolScript>(p => { p.objectPrefab = fx; p.size = 1; }).GetComponent<ObjectPoolScript>();
            EffectNodeScript node = new GameObject("Node").AddComponent<EffectNodeScript>();
            node.effectPool = pool;
            EngineHost.Step();
            // Play takes the pool's one object and parents it under the node. After 0.6 s the
            // effect has ended and nothing is in use.
            node.Play();
            Assert.Same(node.transform, pool.GetAllObjects()[0].transform.parent);
            EngineHost.Run(0.6f);
            Assert.Equal(0, pool.NumberInUse());
            // A particle system whose controller lists the system itself as its only
            // speed-controlled one. It reports not playing until Play(true) is called.
            EffectControllerScript effect = Live<ParticleSystem>(p => p.gameObject.AddComponent<EffectControllerScript>().speedControlledSystems = new[] { p }).GetComponent<EffectControllerScript>();
            Assert.False(effect.IsPlaying());
            effect.Play(true);
            effect.SetStartSpeed(3);
            Assert.True(effect.IsPlaying());
            // a falling body's collision forwarded to an object that sounds it
            AudioSource impact = new GameObject("Impact").AddComponent<AudioSource>();
            PhysicsAudioScript sound = impact.gameObject.AddComponent<PhysicsAudioScript>();
            sound.audioSource = impact;
            sound.impactAudio = AudioClip.Create("thud", 1);
            sound.impactAudioArray = new AudioClip[0];
            sound.speedForMaxVolume = 100;
            GameObject body = new GameObject("Body");
            // The body starts 3 units above a floor at the same x and falls under its rigidbody
            // during the 0.75 s run. Its forwarded collision must leave the impact source playing
            // at a non-zero volume, even with speedForMaxVolume at 100.
            body.transform.position = new Vector3(50, 3, 0);
            body.AddComponent<Rigidbody>();
            body.AddComponent<BoxCollider>();
            body.AddComponent<ForwardCollisionEventsScript>().receiver = impact.gameObject;
            new GameObject("Floor").AddComponent<BoxCollider>().transform.position = new Vector3(50, 0, 0);
            GameObject misc = new GameObject("Misc");
            misc.AddComponent<AudioSource>();
            misc.AddComponent<AudioSourceController>();
            // PlaySound is called once on a plain object; nothing checks it beyond the empty
            // exception list.
            misc.AddComponent<AnimatorAudioController>().PlaySound(sound.impactAudio);
            Texture[] frames = { new Texture2D(1, 1), new Texture2D(1, 1) };
            MeshRenderer renderer = misc.AddComponent<MeshRenderer>();
            // Two textures at speed 2. After the run, the renderer is expected to show the second
            // one.
            misc.AddComponent<TextueAnimatorScript>().textures = frames;
            misc.GetComponent<TextueAnimatorScript>().speed = 2;
            // The rotation turns misc's forward from +z toward +x. One Step plus the 0.75 s Run is
            // 46 frames, which at 90°/s is about 69°, and sin 69° ≈ 0.93 falls inside the checked
            // 0.9 to 0.96.
            misc.AddComponent<RotateScript>().rotateSpeed = new Vector3(0, 90, 0);
            // Flashing on and off for 0.5 s each, the flasher is expected to be in its off state
            // after the run.
            misc.AddComponent<FlasherScript>().onTime = 0.5f;
            misc.GetComponent<FlasherScript>().offTime = 0.5f;
            misc.GetComponent<FlasherScript>().playing = true;
            misc.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[1], normals = new[] { Vector3.up } };
            misc.AddComponent<RenderNormalsScript>();
            CollectibleTokenScript token = new GameObject("Token").AddComponent<CollectibleTokenScript>();
            token.gameObject.AddComponent<MeshRenderer>();
            // The face object is turned toward the body at x = 50, so its forward ends up along
            // +x.
            FaceObjectScript face = new GameObject("Face").AddComponent<FaceObjectScript>();
            face.faceObject = body;
            GameObject row = new GameObject("Row");
            // Three children at x -1, 0 and 1. The first is hidden after one frame, and the layout
            // is then expected to place the other two at -1 and 1.
            for (int i = 0; i < 3; i++) new GameObject("Item" + i).transform.SetParent(row.transform);
            row.transform.GetChild(0).localPosition = -Vector3.right;
            row.transform.GetChild(2).localPosition = Vector3.right;
            row.AddComponent<AutoLayoutScript>().spaceMultiplier = 1;
            EngineHost.Step();
            row.transform.GetChild(0).gameObject.SetActive(false);
            EngineHost.Run(0.75f);
            Assert.True(impact.isPlaying && impact.volume > 0);
            Assert.Same(frames[1], renderer.material.mainTexture);
            Assert.InRange(misc.transform.forward.x, 0.9f, 0.96f); // 46 frames at 90°/s
            Assert.False(misc.GetComponent<FlasherScript>().state);
            Assert.Equal(1f, face.transform.forward.x, 1);
            // After the frames the token's renderer casts two-sided shadows. Collected deactivates
            // the token.
            Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.TwoSided, token.GetComponent<Renderer>().shadowCastingMode);
            token.Collected();
            Assert.False(token.gameObject.activeSelf);
            Assert.Equal(-1f, row.transform.GetChild(1).localPosition.x, 3);
            Assert.Equal(1f, row.transform.GetChild(2).localPosition.x, 3);
            // the animator's behaviours, as Unity's animator calls them
            Animator animator = misc.AddComponent<Animator>();
            // A speed multiplier of 2 with variance 0.5 gives an entry speed between 1.5 and 2.5,
            // and exiting the state puts the speed back to 1.
            RandomAnimSpeedBehaviour speed = ScriptableObject.CreateInstance<RandomAnimSpeedBehaviour>();
            speed.speedMultiplier = 2;
            speed.speedVariance = 0.5f;
            speed.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            Assert.InRange(animator.speed, 1.5f, 2.5f);
            speed.OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            Assert.Equal(1f, animator.speed);
            RandomAnimStateBehaviour pick = ScriptableObject.CreateInstance<RandomAnimStateBehaviour>();
            // With three animations, the integer written to randomIndex lies between 0 and 2.
            pick.numAnims = 3;
            pick.OnStateMachineEnter(animator, 0);
            Assert.InRange(animator.GetInteger("randomIndex"), 0, 2);
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
