using System;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A level is loaded, its players spawned with their HUD, the difficulty applied, and the level ends.
public class LevelTests : GameTest
{
    internal const string Level = Scenes.LevelName;

    // The scenes in LobbyLoader's order; the permanent system also holds the goals and the saved data, the lobby
    // lists `campaign` (if given) as its campaign levels, and the level (under the lobby's level name) is
    // Scenes.Level plus what `extra` adds.
    internal static void Register(Action extra = null, string[] campaign = null)
    {
        Application.RegisterLevel("Boot", () => Scenes.New("Lobby Loader", null, typeof(LobbyLoader)));
        Application.RegisterLevel(LevelLoader.LobbySceneName, () =>
        {
            Scenes.Lobby();
            if (campaign != null)
                GameObject.Find("Level Select").GetComponent<LobbyLevelSelect>().campaignLevels = campaign;
        });
        Application.RegisterLevel(PermanentSystemLoader.PermanentSystemSceneName, () =>
        {
            Scenes.PermanentSystem();
            GameObject.Find("/Permanent System").AddComponent<Goals>().gameObject.AddComponent<DataManager>();
        });
        Application.RegisterLevel(Level, () => { Scenes.Level(); extra?.Invoke(); });
    }

    // The lobby, with the keyboard as player 1 and `pads` gamepads joining as the next players.
    internal static void Lobby(int pads = 0, Action extra = null, string[] campaign = null)
    {
        Register(extra, campaign);
        Application.LoadLevel(LevelLoader.LobbySceneName);
        EngineLoop.Step(5);
        for (int i = 0; i < pads; i++)
        {
            InputManager.AttachDevice(new InputDevice("Pad"));
            EngineLoop.Step(2);
        }
    }

    // From the lobby into the level in that mode; the players by index.
    static Player[] Play(GameMode mode = GameMode.Campaign, int pads = 0, int difficulty = Difficulty.Regular, Action extra = null)
    {
        Lobby(pads, extra);
        LobbyGameMode.Mode = mode;
        LobbyDifficulty.DifficultyLevel = difficulty;
        LevelLoader.StartGame();
        EngineLoop.Step(3);
        return Player.ActivePlayers.OrderBy(p => p.PlayerIndex).ToArray();
    }

    // Adds spawn points 1.. at x = 4, 8, ... beside Scenes.Level's first one at (0, 1).
    static void SpawnPoints(int count)
    {
        var first = GameObject.Find("/Player Spawn Points").transform.GetChild(0);
        for (int i = 1; i < count; i++)
            ((GameObject)Object.Instantiate(first.gameObject, new Vector3(4 * i, 1, 0), Quaternion.identity)).transform.parent = first.parent;
    }

    // Frames stepped by the host (a fixed step each, 0.02 s).
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Step();
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.True(Vector2.Distance(expected, actual) < 0.1f, expected + " expected, not " + actual);
    }

    internal static GameObject Info(string path)
    {
        return Utility.PermanentSystem.Find(path).gameObject;
    }

    internal static string Label(string path)
    {
        return Utility.PermanentSystem.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    [Fact]
    public void BootLobbyAndStartGameSpawnTheKeyboardPlayerInTheLevel()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        EngineLoop.Step(25);
        Assert.Equal(0, Application.loadedLevel);
        EngineLoop.Step(10);
        Assert.Equal(LevelLoader.LobbySceneName, Application.loadedLevelName);

        var start = Object.FindObjectsOfType<tk2dUIItem>().Single(item => item.name == "Start");
        start.Press();
        start.Release();
        EngineLoop.Step(3);

        Assert.Equal(Level, Application.loadedLevelName);
        Assert.Equal((GameMode.Campaign, 1), (LevelLoader.Mode, LevelLoader.PlayerCount));
        var player = Assert.Single(Player.ActivePlayers);
        Assert.Equal((0, 0), (player.PlayerIndex, player.TeamIndex));
        var avatar = player.Avatar;
        Assert.Same(avatar, player.Controlling);
        Assert.True(avatar.IsControlledBy(player.gameObject));
        Near(new Vector2(0, 1), avatar.transform.position);
        Assert.Single(Object.FindObjectsOfType<PlayerSlotAssignments>());

        // The HUD panel: the body colour, three lives, the weapon; no score in the campaign.
        Assert.True(Info("Player Info/Player 1").activeSelf);
        Assert.False(Info("Player Info/Player 2").activeSelf);
        Assert.Equal(player.Colors.Body.Value, Info("Player Info/Player 1/Colour").GetComponent<tk2dSprite>().color);
        Assert.Equal("3", Label("Player Info/Player 1/Lives"));
        Assert.Equal("Machine Gun", Label("Player Info/Player 1/Weapon"));
        Assert.False(Info("Player Info/Player 1/Score").activeSelf);

        // The keyboard drives the avatar: D runs right; S then ducks it, lowering its collider on the same bottom, and
        // it slides to a stop.
        Input.SetKey("d", true);
        Frames(30);
        Assert.True(avatar.transform.position.x > 0.5f);
        Input.SetKey("s", true);
        Frames(2);
        var box = avatar.GetComponent<BoxCollider2D>();
        Assert.Equal((0.6f, 0.3f), (box.size.y, box.offset.y));
        var ducked = avatar.transform.position.x;
        Frames(60);
        var stopped = avatar.transform.position.x;
        Frames(1);
        Assert.Equal(stopped, avatar.transform.position.x);
        // From the run's 11.94 units/s at 10.4 units/s², about 6.9 units.
        Assert.InRange(stopped - ducked, 6f, 7.5f);
    }

    [Theory]
    [InlineData(GameMode.Campaign, 3, "0,0,0", "0,1,2", "0,4,8")]
    [InlineData(GameMode.Campaign, 1, "0,0,0", "0,1,2", "0,0,0")]
    [InlineData(GameMode.Versus, 4, "0,1,2", "0,1,2", null)]
    [InlineData(GameMode.TeamVersus, 4, "0,1,0", "0,2,1", null)]
    public void PlayersSpawnWithTheirTeamsInputsAndPanels(GameMode mode, int spawnPoints, string teams, string panels, string xs)
    {
        var players = Play(mode, pads: 2, extra: () => SpawnPoints(spawnPoints));

        Assert.Equal(3, LevelLoader.PlayerCount);
        Assert.Equal(new[] { 0, 1, 2 }, players.Select(p => p.PlayerIndex));
        Assert.Equal(teams, string.Join(",", players.Select(p => p.TeamIndex)));
        var avatarXs = players.Select(p => Mathf.RoundToInt(p.Avatar.transform.position.x)).ToArray();
        // The campaign keeps the points' order (players beyond the points share the last); versus shuffles them.
        if (xs != null)
            Assert.Equal(xs, string.Join(",", avatarXs));
        else
            Assert.Equal(3, avatarXs.Distinct().Count());

        // Team versus groups the panels by team; the scores show in the versus modes only.
        var panelOf = panels.Split(',').Select(int.Parse).ToArray();
        EngineLoop.Step();
        for (int i = 0; i < 3; i++)
        {
            var panel = "Player Info/Player " + (panelOf[i] + 1);
            Assert.True(Info(panel).activeSelf);
            Assert.Equal(mode != GameMode.Campaign, Info(panel + "/Score").activeSelf);
            Assert.Equal("P" + (i + 1) + ": 0", Label(panel + "/Score"));
        }
        Assert.False(Info("Player Info/Player 4").activeSelf);
        Assert.Equal(mode == GameMode.TeamVersus, Info("Team Info/Offset/0").activeSelf && Info("Team Info/Offset/1").activeSelf);

        // Each player reads only its own control types: the keyboard's menu key reaches player 1 alone.
        Input.SetKey("escape", true);
        EngineLoop.Step();
        Assert.Equal(new[] { true, false, false }, players.Select(p => p.GetComponent<MenuInput>().Activate));
    }

    // Campaign-only rules: lives are linked (a life is spent, the HUD shows it, and the avatar respawns at its
    // older safe position: where it stood on the ground the frame before last). Versus drops the lives, and a
    // respawn keeps the position.
    [Theory]
    [InlineData(GameMode.Campaign)]
    [InlineData(GameMode.Versus)]
    public void LivesAndSafeRespawnAreForTheCampaignOnly(GameMode mode)
    {
        var player = Play(mode)[0];
        var avatar = player.Avatar.gameObject;
        // The avatar's feet (its bottom circle, radius 0.4) on the ground's top (y = 0).
        foreach (var x in new[] { 3f, 5f })
        {
            avatar.transform.position = new Vector3(x, 0.4f, 0);
            Host.Step();
        }
        avatar.transform.position = new Vector3(9, -20, 0);

        // A life spent respawns the campaign's avatar at its next frame; the versus avatar is sent the message.
        bool campaign = mode == GameMode.Campaign;
        var health = avatar.GetComponent<Health>();
        health.Damage(100);
        if (!campaign)
            avatar.BroadcastMessage("OnRespawned");
        EngineLoop.Step(2);

        Assert.Equal(campaign, player.GetComponent<Lives>() != null);
        Assert.Equal(campaign ? 100 : 0, health.Remaining);
        Assert.Equal(campaign ? 1 : 0, Info("Player Info/Player 1/Bar").transform.localScale.x);
        Assert.Equal(campaign, Info("Player Info/Player 1/Lives").activeSelf);
        Assert.Equal(campaign ? "2" : "", Label("Player Info/Player 1/Lives"));
        Near(campaign ? new Vector2(3, 0.4f) : new Vector2(9, -20), avatar.transform.position);
    }

    // Falling onto a one-way platform (a trigger on the ground layer), the avatar lands and stands on it.
    [Fact]
    public void TheAvatarLandsOnAOneWayPlatform()
    {
        var avatar = Play(extra: () =>
        {
            var platform = Scenes.Block("Platform", new Vector2(0, 4), new Vector2(4, 0.5f), 27);
            (platform.tag, platform.GetComponent<BoxCollider2D>().isTrigger) = ("One-way Platform", true);
            GameObject.Find("Spawn Point").transform.position = new Vector3(0, 6, 0);
        })[0].Avatar.transform;
        Frames(60);
        var y = avatar.position.y;
        Frames(30);
        Assert.Equal(y, avatar.position.y);
        // Its feet, 0.4 below it, at most a step's fall into the platform's top (4.25).
        Assert.InRange(y, 4.5f, 4.65f);
    }

    // Objects and components go by the player count and difficulty; damage grows with both ("x2" multiplies per
    // step, "50%" adds half, "3" adds 3), in the campaign only.
    [Theory]
    [InlineData(GameMode.Campaign, Difficulty.Beginner, 0, false, false, true, "5,5,7")]
    [InlineData(GameMode.Campaign, Difficulty.Regular, 1, true, true, true, "20,15,13")]
    [InlineData(GameMode.Campaign, Difficulty.Expert, 1, true, true, false, "40,20,16")]
    [InlineData(GameMode.Versus, Difficulty.Expert, 1, true, true, false, "10,10,10")]
    public void DifficultyAndPlayerCountShapeTheLevel(GameMode mode, int difficulty, int pads, bool needsTwo, bool needsRegular, bool easyPart, string damages)
    {
        Play(mode, pads, difficulty, () =>
        {
            Scenes.New("Needs Two", null, typeof(MinimumPlayers));
            Scenes.New("Needs Regular", null, typeof(MinimumDifficulty));
            var easy = Scenes.New("Easy", null, typeof(BoxCollider2D), typeof(MaximumDifficultyLevelComponents)).GetComponent<MaximumDifficultyLevelComponents>();
            easy.components = new Component[] { easy.GetComponent<BoxCollider2D>() };
            foreach (var amount in new[] { "x2", "50%", "3" })
                Scenes.New("Damager " + amount, null, typeof(DamageOtherOnCollision), typeof(DamageOtherOnCollisionDifficultyModifier))
                    .GetComponent<DamageOtherOnCollisionDifficultyModifier>().amount = amount;
        });

        Assert.Equal(needsTwo, GameObject.Find("Needs Two") != null);
        Assert.Equal(needsRegular, GameObject.Find("Needs Regular") != null);
        Assert.Equal(easyPart, GameObject.Find("Easy").GetComponent<BoxCollider2D>() != null);
        Assert.Equal(damages, string.Join(",", new[] { "x2", "50%", "3" }.Select(a => GameObject.Find("Damager " + a).GetComponent<DamageOtherOnCollision>().damage)));
    }

    // The player runs into the level's end, a trigger, after a second of play, a second in the menu (paused, and
    // closed on a frame of no time: the character's root motion must not divide by it) and a second of running.
    [Fact]
    public void ACampaignLevelCompletesWhenAPlayerReachesItsEnd()
    {
        var player = Play(difficulty: Difficulty.Expert, extra: () =>
        {
            var goal = Scenes.New("Goal", null, typeof(BoxCollider2D), typeof(TriggeredByAnyPlayer), typeof(NetworkView), typeof(LevelComplete));
            goal.GetComponent<BoxCollider2D>().isTrigger = true;
            // A second's run to the right; on Ignore Raycast, or the character's ground probes would take it for a slope.
            (goal.transform.position, goal.layer) = (new Vector3(12, 1, 0), 2);
            var end = Scenes.New("End", goal.transform, typeof(EndOfLevelTimeSlower), typeof(EndOfLevelUIActivator), typeof(EndOfLevelCameraMover));
            end.SetActive(false);
            goal.GetComponent<LevelComplete>().toActivate = end;
            Scenes.New("Enemy Destroyer", null, typeof(EndOfLevelEnemyDestroyer));
            Scenes.New("Enemy", null, typeof(Health), typeof(EnemyRegistrar));
        })[0];
        var menu = Info("In-Game UI/Menu");
        var endOfLevel = Info("In-Game UI/End of Level");
        var avatar = player.Avatar.transform;

        Frames(50);
        Input.SetKey("escape", true);
        Host.Step();
        Input.SetKey("escape", false);
        Frames(50);
        Assert.True(menu.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Input.SetKey("escape", true);
        Host.Step();
        Input.SetKey("escape", false);
        Assert.False(menu.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Input.SetKey("d", true);
        Frames(1);
        Assert.False(float.IsNaN(avatar.position.x));
        Frames(44);
        Assert.Null(LevelTimer.LevelTime);
        Frames(5);
        Assert.InRange(LevelTimer.LevelTime.Value, 2f, 2.1f);
        Assert.True(GameObject.Find("Enemy").GetComponent<Health>().IsExhausted);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Scores.dat")));

        // Time slows and the camera pulls back; the end-of-level UI shows a second of slowed time later, closing
        // the menu.
        EngineLoop.Step(60);
        Assert.InRange(Time.timeScale, 0.39f, 0.41f);
        Assert.Equal(14, Camera.main.GetComponent<CameraPositioner>().minimumDistance);
        Assert.False(endOfLevel.activeSelf);
        Input.SetKey("escape", true);
        EngineLoop.Step();
        Assert.True(menu.activeSelf);
        EngineLoop.Step(120);
        Assert.False(menu.activeSelf);
        Assert.True(endOfLevel.activeSelf);
        Assert.StartsWith("You are officially", Label("In-Game UI/End of Level/Text"));

        // Leaving the level hides the UI and restores the time.
        LevelLoader.ReturnToLobby();
        EngineLoop.Step();
        Assert.Equal(LevelLoader.LobbySceneName, Application.loadedLevelName);
        Assert.False(endOfLevel.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    // The same frags end a team versus game (10 for team 0: players 1 and 3) before a versus one (10 for player 1).
    [Theory]
    [InlineData(GameMode.Versus, 14)]
    [InlineData(GameMode.TeamVersus, 10)]
    public void VersusEndsAtTenFrags(GameMode mode, int fragsToEnd)
    {
        var players = Play(mode, pads: 2, extra: () =>
        {
            var results = Scenes.New("Results");
            results.SetActive(false);
            Scenes.New("Ender", null, typeof(NetworkView), typeof(VersusGameEnder)).GetComponent<VersusGameEnder>().toActivate = results;
        });
        var results = Object.FindObjectsOfType<VersusGameEnder>()[0].toActivate;

        for (int frag = 0; frag < fragsToEnd; frag++)
        {
            Assert.False(VersusGameEnder.GameEnded);
            players[frag >= 6 && frag < 10 ? 2 : 0].GetComponent<PlayerScore>().Fragged(1);
            EngineLoop.Step();
        }
        Assert.True(VersusGameEnder.GameEnded);
        Assert.True(results.activeSelf);
        Assert.Equal(fragsToEnd - 4, VersusGameEnder.GetDefinitiveFragTotal(0));
        Assert.Equal(4, VersusGameEnder.GetDefinitiveFrags(2, 1));
        Assert.Equal(0, VersusGameEnder.GetDefinitiveFragTotal(1));
        Assert.Equal(mode == GameMode.TeamVersus ? "10" : "", Label("Team Info/Offset/0/Score"));
        Assert.Equal("P1: " + (fragsToEnd - 4), Label("Player Info/Player 1/Score"));
    }

    // The child named by the sorted control types in use is activated and gets OnLoadedLevelEverywhere.
    [Theory]
    [InlineData(0, "KeyboardAndMouseProcessor")]
    [InlineData(2, "KeyboardAndMouseProcessor,XboxishGamepadProcessor")]
    public void ControlTypeDependentActivatorActivatesTheChildForTheTypesInUse(int pads, string active)
    {
        Play(pads: pads, extra: () =>
        {
            var activator = Scenes.New("Activator", null, typeof(ControlTypeDependentActivator)).transform;
            foreach (var name in new[] { "KeyboardAndMouseProcessor", "KeyboardAndMouseProcessor,XboxishGamepadProcessor" })
            {
                var child = Scenes.New(name, activator, typeof(RemoveOwnerAndServerOnlyParts), typeof(TestSpawnSomething));
                child.GetComponent<TestSpawnSomething>().prefab = Scenes.NewPrefab("Crate " + name);
                child.SetActive(false);
            }
        });

        var activator = GameObject.Find("Activator").transform;
        Assert.Equal(new[] { active }, activator.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal(new[] { "Crate " + active + "(Clone)" }, Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Crate")).Select(t => t.name));
    }

    // With a vehicle in reach of a keyboard player and a gamepad player, the enter-vehicle prompt shows both hints;
    // once the keyboard player has taken it, neither.
    [Fact]
    public void TheEnterVehiclePromptShowsTheHintOfEachControlTypeInUse()
    {
        Play(pads: 1, extra: () => Scenes.New("Car", null, typeof(NetworkView), typeof(ControlSlot)).transform.position = new Vector3(3, 1, 0));
        EngineLoop.Step(2);
        var prompt = Info("Input/Non-Touch Control Prompts/Offset/Enter Vehicle").transform;
        Assert.Equal(new[] { true, true }, prompt.Cast<Transform>().Select(t => t.gameObject.activeSelf));

        Input.SetKey("e", true);
        EngineLoop.Step(3);
        Assert.Equal(new[] { false, false }, prompt.Cast<Transform>().Select(t => t.gameObject.activeSelf));
    }

    // A client that loses the server in a level goes back to the lobby; in the lobby nothing happens, nor to a server
    // that disconnects in a level. (The stand-in's peer is never a client: the client's loss is told by hand.)
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void LosingTheServerOutsideTheLobbyReturnsToIt(bool inLevel, bool server)
    {
        if (inLevel)
            Play();
        else
            Lobby();
        var before = GameObject.Find("Main Camera");

        if (server)
        {
            Network.InitializeServer(4, 25001, false);
            Network.Disconnect();
        }
        else
            EngineLoop.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
        EngineLoop.Step(2);

        Assert.Equal(server ? Level : LevelLoader.LobbySceneName, Application.loadedLevelName);
        Assert.Equal(inLevel && !server, before == null);
        Assert.False(ClientDisconnection.Disconnection);
        Assert.Single(Object.FindObjectsOfType<PlayerSlotAssignments>());
    }

    // A pausable coroutine (here logging every half second) holds while its component is disabled, also from its
    // start, and ends with it.
    [Fact]
    public void PausableCoroutinesHoldWhileTheirComponentIsDisabled()
    {
        var log = new System.IO.StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            PausableCoroutineTest test = null;
            EngineLoop.Build(() =>
            {
                test = Scenes.New("Test", null, typeof(PausableCoroutineTest)).GetComponent<PausableCoroutineTest>();
                test.enabled = false;
            });
            Func<int> logged = () => log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
            EngineLoop.Step(120);
            Assert.Equal(0, logged());
            test.enabled = true;
            EngineLoop.Step(50);
            Assert.Equal(2, logged());
            test.enabled = false;
            EngineLoop.Step(120);
            Assert.Equal(2, logged());
            test.enabled = true;
            EngineLoop.Step(50);
            Assert.Equal(4, logged());
            Object.Destroy(test);
            EngineLoop.Step(120);
            Assert.Equal(4, logged());
        }
        finally
        {
            Console.SetError(error);
        }
    }

    // Online the server starts the level for every peer (here, itself) and its player's character appears; the menu
    // then leaves the game running.
    [Fact]
    public void AServerStartsTheLevelAndItsMenuDoesNotPause()
    {
        Lobby();
        Network.InitializeServer(4, 25001, false);
        EngineLoop.Step();
        LevelLoader.StartGame();
        EngineLoop.Step(3);

        Assert.Equal(Level, Application.loadedLevelName);
        var player = Assert.Single(Player.ActivePlayers);
        Assert.NotNull(player.Avatar);
        Assert.True(player.Avatar.IsControlledBy(player.gameObject));
        Assert.True(Info("Player Info/Player 1").activeSelf);
        Input.SetKey("escape", true);
        EngineLoop.Step();
        Assert.True(Info("In-Game UI/Menu").activeSelf);
        Assert.Equal(1, Time.timeScale);
    }
}
