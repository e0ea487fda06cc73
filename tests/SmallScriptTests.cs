/*
 * Tests small game scripts by building tiny scenes with New and EngineLoop.Build, stepping the
 * engine loop, and checking transforms, component states, network settings and captured console
 * output. QuietGameTest sends standard error to a buffer for the whole test. On disposal it puts
 * the console back, calls Dispose, and fails the test if the buffer mentions an exception. Log
 * does the same redirection around a single action and returns what it caught. NewPlayer prepares
 * a player with an avatar prefab. In each test, the order of Build, Step and input changes decides
 * which frames the assertions see.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NeverDontPlay.TinyTargeter;
using UnityEngine;
using UnityEngine.CrashLog;
using Xunit;
using static Scenes;

// Base of the tests of small scripts, outside code and drawing: a fresh run in which no script may log an exception
// (the engine catches and logs them), with small scene-building helpers.
public abstract class QuietGameTest : GameTest, IDisposable
{
    /// <summary>
    /// Collects everything written to standard error during the test, except what a Log call
    /// captures meanwhile; tests that check their own log for exceptions rely on that.
    /// </summary>
    readonly StringWriter errors = new StringWriter();
    /// <summary>
    /// Taken at construction, before the redirection, so disposal can restore the real console.
    /// </summary>
    readonly TextWriter stderr = Console.Error;

    protected QuietGameTest() => Console.SetError(errors);

    /// <summary>
    /// The console is restored and Dispose runs before the assertion, so a failing check still
    /// leaves both the console and the game state torn down.
    /// </summary>
    void IDisposable.Dispose()
    {
        Console.SetError(stderr);
        Dispose();
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    // What the scripts write to the console (the engine's log) while action runs.
    internal static string Log(Action action)
    {
        // Saves whichever writer is current, usually this test's buffer, and restores it in
        // finally, so a throwing action still leaves the outer redirection in place.
        var old = Console.Error;
        var writer = new StringWriter();
        Console.SetError(writer);
        try { action(); }
        finally { Console.SetError(old); }
        return writer.ToString();
    }

    /// <summary>
    /// Compares by the length of the difference vector, not per component: (0, 0, 0) against
    /// (0.0008, 0.0008, 0) passes at the default 1e-3, since the length is about 0.0011.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
    }

    // A player whose avatar (ControlSlot and a collider, plus avatarComponents) it spawns at position on its Start
    // and takes control of, as in a level.
    internal static Player NewPlayer(Vector3 position, params Type[] avatarComponents)
    {
        // The three components are added in this order, ahead of any extra types given.
        var avatar = EngineLoop.NewPrefab("Avatar");
        foreach (var type in new[] { typeof(NetworkView), typeof(ControlSlot), typeof(BoxCollider2D) }.Concat(avatarComponents))
            avatar.AddComponent(type);
        // Only the player is placed in the scene; the avatar stays a prefab until the player's
        // Start spawns it.
        var player = New("Player", null, typeof(NetworkView), typeof(Player)).GetComponent<Player>();
        player.transform.position = position;
        player.avatarPrefab = avatar;
        return player;
    }
}

// Small scripts that need only the engine: copiers and followers, switches, loggers, start-up settings and
// the Test* helpers, each through the messages the engine sends.
public class SmallScriptTests : QuietGameTest
{
    [Fact]
    public void CopiersAndFollowersTrackTheirSourcesEachFrame()
    {
        Transform source = null, copy = null, local = null, follower = null, rotor = null;
        GameObject watched = null, mirrored = null;
        EngineLoop.Build(() =>
        {
            // With no rotation and scale 2 at (1, 2, 3), the source at local (1, 0, 0) sits at
            // world (1, 2, 3) + 2 * (1, 0, 0) = (3, 2, 3), with scale (2, 2, 2), the numbers the
            // copy is checked against.
            var parent = New("Parent").transform;
            parent.position = new Vector3(1, 2, 3);
            parent.localScale = new Vector3(2, 2, 2);
            source = New("Source", parent).transform;
            source.localPosition = new Vector3(1, 0, 0);
            source.localRotation = Quaternion.Euler(0, 0, 30);
            copy = New("Copy", null, typeof(CopyTransform)).transform;
            copy.GetComponent<CopyTransform>().source = source;
            local = New("Local Copy", null, typeof(CopyLocalTransform)).transform;
            local.GetComponent<CopyLocalTransform>().source = source;
            follower = New("Follower", null, typeof(FollowX)).transform;
            follower.position = new Vector3(0, 5, 6);
            follower.GetComponent<FollowX>().target = source;
            watched = New("Watched");
            mirrored = New("Mirrored");
            var activation = New("Activation").AddComponent<FollowActivation>();
            activation.source = watched;
            activation.destination = mirrored;
            rotor = New("Rotor", null, typeof(TestRotate)).transform;
            rotor.localRotation = Quaternion.Euler(0, 0, 10);
            rotor.GetComponent<TestRotate>().angleIncrementPerSecond = new Vector3(0, 0, 90);
        });
        EngineLoop.Step();

        // CopyTransform puts the source's world pose into its own local one; CopyLocalTransform copies the local pose.
        Near(new Vector3(3, 2, 3), copy.localPosition);
        Assert.Equal(source.rotation, copy.localRotation);
        Near(new Vector3(2, 2, 2), copy.localScale);
        Near(new Vector3(1, 0, 0), local.localPosition);
        Assert.Equal(Quaternion.Euler(0, 0, 30), local.localRotation);
        Near(new Vector3(3, 5, 6), follower.position);

        // World x becomes 1 + 2 * (-4) = -7. FollowX and CopyTransform both pick this up on the
        // next step, while the follower keeps its own y and z of 5 and 6.
        source.localPosition = new Vector3(-4, 0, 0);
        watched.SetActive(false);
        EngineLoop.Step();
        Near(new Vector3(-7, 5, 6), follower.position);
        Near(new Vector3(-7, 2, 3), copy.localPosition);
        Assert.False(mirrored.activeSelf);
        watched.SetActive(true);
        // With the single steps before it, this makes the 60 frames that the rotor check counts
        // on. The mirrored object comes back on within them once the watched one is active again.
        EngineLoop.Step(58);
        Assert.True(mirrored.activeSelf);
        // 60 frames of 1/60 s at 90 degrees a second from 10 degrees.
        Assert.Equal(100f, rotor.localEulerAngles.z, 1);
    }

    [Fact]
    public void CopyBoxColliderFromChildTakesTheChildShapeAndSwitchesTheChildOff()
    {
        var root = New("Crate");
        var childBox = New("Shape", root.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
        childBox.center = new Vector3(1, 2, 3);
        childBox.size = new Vector3(4, 5, 6);
        root.AddComponent<CopyBoxColliderFromChild>();
        EngineLoop.Step();

        // The root had no BoxCollider when built; after one step it has one, with the child's
        // centre and size, and the child's own box is off.
        var box = root.GetComponent<BoxCollider>();
        Assert.Equal(childBox.center, box.center);
        Assert.Equal(childBox.size, box.size);
        Assert.False(childBox.enabled);
    }

    [Fact]
    public void SwitchesFollowStartAndTheNetworkState()
    {
        Camera startOff = null, offlineOnly = null;
        GameObject holder = null;
        EngineLoop.Build(() =>
        {
            startOff = New("Start Off", null, typeof(Camera)).GetComponent<Camera>();
            New("Disabler").AddComponent<DisableBehaviourOnStart>().behaviour = startOff;
            offlineOnly = New("Offline Only", null, typeof(Camera)).GetComponent<Camera>();
            offlineOnly.enabled = false;
            holder = New("Holder");
            holder.AddComponent<EnableBehaviourWhenOffline>().behaviour = offlineOnly;
            New("Connection Limit", null, typeof(ConnectionLimitSetter));
        });
        // These two act during Build, before any Step. DisableBehaviourOnStart only acts on the
        // first Step, when Start runs.
        Assert.True(offlineOnly.enabled);
        Assert.Equal(4, Network.maxConnections);
        EngineLoop.Step();
        Assert.False(startOff.enabled);
        // Only once: enabling it again later is not undone.
        startOff.enabled = true;
        EngineLoop.Step();
        Assert.True(startOff.enabled);

        // Starting a server and then toggling the holder off and on runs its enable logic again,
        // now with a session running, so the offline-only camera is switched off.
        Network.InitializeServer(4, 25000, false);
        holder.SetActive(false);
        holder.SetActive(true);
        Assert.False(offlineOnly.enabled);
    }

    [Fact]
    public void DontDestroyOnLoadKeepsItsObjectThroughLoadsAndEachLoadAddsAnother()
    {
        Application.RegisterLevel("Keeping", () => { New("Kept", null, typeof(DontDestroyOnLoad)); New("Scenery"); });
        Application.RegisterLevel("Other", () => New("Other Scenery"));
        Application.LoadLevel("Keeping");
        Application.LoadLevel("Other");

        Assert.NotNull(GameObject.Find("Kept"));
        Assert.Null(GameObject.Find("Scenery"));
        // Loading the same level again builds a second kept object beside the one carried over,
        // hence two DontDestroyOnLoad components.
        Application.LoadLevel("Keeping");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<DontDestroyOnLoad>().Length);
    }

    [Fact]
    public void SpeedometerLogsSummedMovementPerIntervalAndCarriesTheRemainder()
    {
        // With 0.25 s frames and a 0.6 s interval, the first log at 0.75 s leaves 0.15. Then 0.15
        // + 0.5 = 0.65 logs at 1.25 s, leaving 0.05; 0.05 + 0.75 = 0.8 logs at 2 s, leaving 0.2;
        // and 0.2 + 0.5 = 0.7 logs at 2.5 s, the tenth frame.
        EngineLoop.FrameTime = 0.25f;
        var body = New("Body");
        body.AddComponent<Speedometer>().timeInterval = 0.6f;
        var log = Log(() =>
        {
            for (int i = 0; i < 10; i++)
            {
                EngineLoop.Step();
                // x goes 1, 0, 1, … after each step, so every frame after the first sees a move of
                // one unit, whichever its direction.
                body.transform.position = new Vector3(i % 2 == 0 ? 1 : 0, 0, 0);
            }
        });

        // Takes the last non-space token of each "Speed:" line and parses it with the invariant
        // culture, so a dot decimal reads the same on any machine.
        var speeds = Regex.Matches(log, @"Speed: .* (\S+)\r?\n").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // Logs after 0.75 s, 1.25 s, 2 s, 2.5 s: the time past each interval counts towards the next.
        Assert.Equal(4, speeds.Length);
        // Back and forth adds up: two unit moves in 0.75 s.
        Assert.Equal(2 / 0.75f, speeds[0], 3);
    }

    // The display's OnGUI, and JoystickList's, draw nothing here: they only have to run without errors.
    [Fact]
    public void FixedUpdateJitterDisplayLogsFramesWithOtherThanOneFixedUpdate()
    {
        // With 0.02 s frames no frame logs. Raising the frame time to 0.04 s makes the sixth frame
        // (1 + 4 + 1 steps) run two FixedUpdates. At 0.01 s one of the next two frames runs none;
        // which one depends on the time carried over, hence the 7 or 8.
        New("Jitter", null, typeof(FixedUpdateJitterDisplay), typeof(JoystickList));
        EngineLoop.FrameTime = 0.02f;
        EngineLoop.Step();
        Assert.DoesNotContain("FixedUpdates", Log(() => EngineLoop.Step(4)));
        EngineLoop.FrameTime = 0.04f;
        Assert.Contains("2 FixedUpdates before frame 6", Log(() => EngineLoop.Step()));
        EngineLoop.FrameTime = 0.01f;
        Assert.Matches(@"0 FixedUpdates before frame (7|8)", Log(() => EngineLoop.Step(2)));
    }

    // The logger is a body resting on a rock (a static box) with a trigger circle of its own; the mouse goes down over it
    // on the first frame and up on the second, the host's (one fixed step, 0.02 s), which gives the contacts.
    [Fact]
    public void LogScriptsReportWhatHappened()
    {
        GameObject limb = null, logger = null;
        // The player sits at (3, 0, 0), so its spawned avatar is the object the targeter reports.
        Player player = NewPlayer(new Vector3(3, 0, 0));
        EngineLoop.Build(() =>
        {
            MainCamera(new Vector3(0, 0, -10));
            var parent = New("Torso").transform;
            // The torso stays at the origin, so the arm's local offset (3, 4, 0) is also its world
            // position and lies 3-4-5 = 5 units from its parent.
            limb = New("Arm", parent, typeof(LogDistanceToParent), typeof(LogWorldPosition), typeof(LogWorldEulerAngles));
            limb.transform.localPosition = new Vector3(3, 4, 0);
            limb.transform.localRotation = Quaternion.Euler(0, 0, 90);
            logger = New("Logger", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CircleCollider2D), typeof(LogCollisionEnter2D), typeof(LogTriggerEnter),
                typeof(LogFrameTimes), typeof(TestButton), typeof(Targeter), typeof(LogTargeterTargets));
            logger.GetComponent<Rigidbody2D>().gravityScale = 0;
            logger.GetComponent<CircleCollider2D>().isTrigger = true;
            // The rock is placed to touch the logger's colliders, so both the collision and the
            // trigger messages name it.
            Block("Rock", new Vector2(0, -0.9f), Vector2.one);
        });
        var log = Log(() =>
        {
            LobbyTests.Mouse(logger.transform.position, true);
            EngineLoop.Step();
            Input.SetKey("mouse 0", false);
            Host.Step();
        });

        Assert.Contains("2 Arm 5", log);
        Assert.Contains("2 Arm (3, 4, 0)", log);
        Assert.Contains("2 Arm (0.0, 0.0, 90.0)", log);
        Assert.Contains("2 0.02", log);
        Assert.Contains("2 Targets: Avatar", log);
        Assert.Contains("2 collided with Rock", log);
        // Exactly one match: the trigger-enter message must not repeat over the two frames.
        Assert.Single(Regex.Matches(log, "2 triggered by Rock"));
        Assert.Contains("2 Logger OnMouseUpAsButton", log);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void MouseCursorShowsOnlyOnFramesThatAskAndMovesCountBeyondOnePixel()
    {
        New("Cursor", null, typeof(MouseCursorManager));
        MouseCursorManager.NeedMouseThisFrame();
        EngineLoop.Step();
        Assert.True(Cursor.visible);
        EngineLoop.Step();
        Assert.False(Cursor.visible);

        // A move of two pixels, from (1, 1) to (1, 3), counts on the frame it happens and is
        // cleared by the next frame without movement.
        Input.mousePosition = new Vector3(1, 1, 0);
        EngineLoop.Step();
        Assert.False(MouseCursorManager.MouseMovedLastFrame);
        Input.mousePosition = new Vector3(1, 3, 0);
        EngineLoop.Step();
        Assert.True(MouseCursorManager.MouseMovedLastFrame);
        EngineLoop.Step();
        Assert.False(MouseCursorManager.MouseMovedLastFrame);
    }

    /// <summary>
    /// The placeholder project id is the case expected to show the development label; a
    /// real-looking id hides it.
    /// </summary>
    [Theory]
    [InlineData("your_cloud_project_id", true)]
    [InlineData("0f8e1c2a-release", false)]
    public void StartUpSettingsFollowTheBuild(string cloudProjectId, bool developmentLabel)
    {
        Application.cloudProjectId = cloudProjectId;
        Application.version = "1.2";
        GameObject label = null;
        Camera camera = null;
        // Precise totals are read before and after, so the heap script's 4 MB must show up as at
        // least 4 << 20 = 4,194,304 bytes allocated.
        long allocatedBefore = GC.GetTotalAllocatedBytes(true);
        EngineLoop.Build(() =>
        {
            label = New("Label", New("Development Build", null, typeof(DevelopmentBuildLabel)).transform);
            // The label starts in the opposite state from the expected one, so the check proves
            // the script set it.
            label.SetActive(!developmentLabel);
            New("Crash Reporting", null, typeof(CrashReportingInitializer));
            camera = New("Camera", null, typeof(Camera), typeof(PlatformRenderingPathSetter)).GetComponent<Camera>();
            New("Heap").AddComponent<EmbiggenHeap>().megabytesToAllocate = 4;
        });
        EngineLoop.Step();

        Assert.Equal(developmentLabel, label.activeSelf);
        Assert.True(CrashReporting.Initialized);
        Assert.Equal(cloudProjectId, CrashReporting.CloudProjectId);
        Assert.Equal("1.2", CrashReporting.AppVersion);
        Assert.Equal("", CrashReporting.UserMetadata);
        Assert.Equal(RenderingPath.VertexLit, camera.renderingPath);
        Assert.True(GC.GetTotalAllocatedBytes(true) - allocatedBefore >= 4 << 20);
    }

    [Fact]
    public void TestComponentsTriggerWhatTheyTest()
    {
        Camera uiCamera = null;
        Animator animator = null;
        Transform goal = null;
        EngineLoop.Build(() =>
        {
            // The camera sits under an object named after the permanent system scene, which is
            // where TestDisableUICamera is checked to find and switch off the UI camera.
            uiCamera = New("UI Camera", New(PermanentSystemLoader.PermanentSystemSceneName).transform, typeof(Camera)).GetComponent<Camera>();
            New("UI Camera Disabler", null, typeof(TestDisableUICamera));
            goal = New("Goal").transform;
            goal.position = new Vector3(1, 2, 3);
            animator = New("Figure", null, typeof(Animator), typeof(TestIKLookAt)).GetComponent<Animator>();
            animator.GetComponent<TestIKLookAt>().lookAt = goal;
        });
        EngineLoop.Step();
        Assert.False(uiCamera.enabled);
        // The disabler is gone after one step, having removed its own object.
        Assert.Null(GameObject.Find("UI Camera Disabler"));
        Assert.Equal(goal.position, animator.lookAtPosition);
        Assert.Equal(1f, animator.lookAtWeight);

        // TestRPC reaches every peer, this one too, once a network session runs.
        var rpc = New("RPC", null, typeof(NetworkView), typeof(TestRPC));
        // Without a network session the RPC logs an error; after InitializeServer the same message
        // produces an "RPC from" line.
        Assert.Contains("Error", Log(() => rpc.SendMessage("OnLoadedLevelEverywhere")));
        Network.InitializeServer(4, 25000, false);
        Assert.Contains("RPC from", Log(() => rpc.SendMessage("OnLoadedLevelEverywhere")));
    }
}
