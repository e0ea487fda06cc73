/*
 * Tests of combat: CombatArena builds prefabs for players, characters, weapons, shots and enemies
 * and the scenes they act in, and CombatTests drive them with keys, the mouse and stepped frames,
 * then assert on health, score, pooling, explosions, weapon choice and network parts. Each test
 * runs in the same order: Level sets the lobby's choice when the test needs one, Scene builds the
 * level, prefabs are made, Spawn places players, and a few frames pass before Player.Avatar is
 * read. The state shared across a test is Console.Error, LevelLoader's static properties,
 * Physics2D.gravity and the Input keys. NoErrors comes last, after every frame has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using NeverDontPlay.TinyTargeter;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Scenes for the combat, vehicle and enemy tests; where contacts or triggers matter, frames are stepped by the host.
// Only static colliders hold bodies up, so gravity is off unless a test needs it: characters stay where put.
// Script errors are logged to standard error, which is caught here so that a test can check that none came.
public abstract class CombatArena : GameTest, IDisposable
{
    /// <summary>
    /// The writer that was in place before the constructor ran, kept so that Dispose can put it
    /// back; without that, later output would keep going into this test's log.
    /// </summary>
    readonly TextWriter stderr = Console.Error;
    /// <summary>
    /// Collects everything written to Console.Error while the test runs; NoErrors searches it.
    /// </summary>
    protected readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with an empty log and zero
    /// gravity.
    /// </summary>
    protected CombatArena()
    {
        Console.SetError(log);
        Physics2D.gravity = Vector2.zero;
    }

    /// <summary>
    /// xUnit calls this after each test; the error writer is restored before the Dispose that
    /// GameTest provides runs.
    /// </summary>
    void IDisposable.Dispose()
    {
        Console.SetError(stderr);
        Dispose();
    }

    protected void NoErrors()
    {
        // The pattern is case-sensitive and matches anywhere in the log, so any logged line
        // containing "Exception" or "Error" fails the test.
        Assert.DoesNotMatch("Exception|Error", log.ToString());
    }

    /// <summary>
    /// worldPositionStays is false, so a child keeps its own local position and sits at its
    /// parent's origin. Components are added in the order given.
    /// </summary>
    protected static GameObject New(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (var type in types)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// The position is local: relative to the parent, or to the world when parent is null.
    /// </summary>
    protected static T Add<T>(string name, Transform parent = null, Vector3 at = default) where T : Component
    {
        var c = New(name, parent, typeof(T)).GetComponent<T>();
        c.transform.localPosition = at;
        return c;
    }

    /// <summary>
    /// A template made by EngineLoop.NewPrefab; the tests copy it with Instantiate or
    /// NetworkPool.Spawn, and Copies leaves the template itself out.
    /// </summary>
    protected static GameObject Prefab(string name, params Type[] types)
    {
        var go = EngineLoop.NewPrefab(name);
        foreach (var type in types)
            go.AddComponent(type);
        return go;
    }

    // The lobby's choice for the level (LevelLoader keeps it while loading the level).
    protected static void Level(GameMode mode, int difficulty = 0, int players = 1)
    {
        // A null target is passed because the properties are static. Each boxed value must match
        // its property's type, or SetValue throws.
        typeof(LevelLoader).GetProperty("Mode").SetValue(null, mode);
        typeof(LevelLoader).GetProperty("Difficulty").SetValue(null, difficulty);
        typeof(LevelLoader).GetProperty("PlayerCount").SetValue(null, players);
    }

    // The start's permanent system with the goals, the main camera and the network pool.
    protected static void Scene(Action more = null)
    {
        // The tests read objects assigned inside more (such as a crate) as soon as Scene returns,
        // so Build has already run the callback by then.
        EngineLoop.Build(() =>
        {
            Scenes.PermanentSystem();
            // The leading "/" limits the search to a root object with that name.
            GameObject.Find("/" + PermanentSystemLoader.PermanentSystemSceneName).AddComponent<Goals>();
            Scenes.MainCamera(new Vector3(0, 0, -20));
            New("Network Pool", null, typeof(NetworkView), typeof(NetworkPool));
            more?.Invoke();
        });
    }

    /// <summary>
    /// Indexed by player index, so Spawn accepts indexes 0 to 3 only; index 4 throws
    /// IndexOutOfRangeException.
    /// </summary>
    protected static readonly Color[] bodyColors = { new Color(1, 0, 0), new Color(0, 1, 0), Color.blue, Color.yellow };

    // A player as PlayerSpawner makes one: details first, then the keyboard processors for its roles (pass
    // keyboard: false for a player driven by the test's own requests).
    protected static Player Spawn(GameObject playerPrefab, int index, Vector3 at, bool keyboard = true)
    {
        var go = (GameObject)Object.Instantiate(playerPrefab, at, Quaternion.identity);
        var player = go.GetComponent<Player>();
        // In Versus each player is its own team, its index; in TeamVersus LobbyTeams decides;
        // every other mode puts all players on team 0. The hit test depends on indexes 0 and 2
        // sharing a team.
        int team = LevelLoader.Mode == GameMode.Versus ? index : LevelLoader.Mode == GameMode.TeamVersus ? LobbyTeams.TeamIndexForPlayer(index) : 0;
        player.SetPlayerDetails(index, team, new CharacterColors(bodyColors[index], Color.gray, new Color(0, 0, 0)));
        var km = Utility.PermanentSystem.Find("Input/Keyboard And Mouse");
        // A player spawned without these processors ignores the shared keys and mouse, so in the
        // hit test only the shooter fires.
        if (keyboard)
        {
            go.GetComponent<CharacterInput>().AddProcessor(km.GetComponent<KeyboardAndMouseCharacterInput>());
            go.GetComponent<CarInput>().AddProcessor(km.GetComponent<KeyboardAndMouseCarInput>());
            go.GetComponent<PassengerInput>().AddProcessor(km.GetComponent<KeyboardAndMousePassengerInput>());
            go.GetComponent<HelicopterInput>().AddProcessor(km.GetComponent<KeyboardAndMouseHelicopterInput>());
            go.GetComponent<HelicopterGunnerInput>().AddProcessor(km.GetComponent<KeyboardAndMouseHelicopterGunnerInput>());
        }
        return player;
    }

    protected static GameObject PlayerPrefab(GameObject avatar, int lives = 0)
    {
        var player = Prefab("Player", typeof(NetworkView), typeof(Player), typeof(PlayerScore), typeof(CharacterInput), typeof(CarInput),
            typeof(PassengerInput), typeof(HelicopterInput), typeof(HelicopterGunnerInput));
        // When lives is 0 the player has no Lives component at all.
        if (lives > 0)
            player.AddComponent<Lives>().startingLives = lives;
        player.GetComponent<Player>().avatarPrefab = avatar;
        return player;
    }

    // A stick figure with the parts CharacterColor colours.
    protected static CharacterColor Figure(GameObject go)
    {
        go.AddComponent<LinesRenderer>();
        var color = go.AddComponent<CharacterColor>();
        color.body = new[] { Add<LinesToChildren>("Body", go.transform) };
        color.face = Add<LinesToChildren>("Face", go.transform);
        color.helmet = Add<FlatSprite>("Helmet", go.transform);
        return color;
    }

    // A character standing on its origin, holding the named weapons; each weapon's launcher fires its own shot.
    protected static GameObject Character(string name, params string[] weapons)
    {
        // The box covers y 0 to 1.2, the bottom circle y -0.4 to 0.4 and the top circle y 1.2 to
        // 2.0. The bottom circle is what a standing character rests on, so its origin sits 0.4
        // above the ground.
        var c = Prefab(name, typeof(Rigidbody2D), typeof(Animator));
        var box = c.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.8f, 1.2f);
        box.offset = new Vector2(0, 0.6f);
        c.AddComponent<CircleCollider2D>().radius = 0.4f;
        var top = c.AddComponent<CircleCollider2D>();
        top.radius = 0.4f;
        top.offset = new Vector2(0, 1.6f);
        c.AddComponent<CharacterControl2D>();
        c.AddComponent<Health>();
        var pivots = New("Weapon Pivots", c.transform).transform;
        // The pivots sit at the top of the box, which is why the tests aim at y 1.2.
        pivots.localPosition = new Vector3(0, 1.2f, 0);
        foreach (var weapon in weapons)
            Weapon(pivots, weapon, Shot(weapon + " Shot"));
        return c;
    }

    protected static GameObject Avatar(params string[] weapons)
    {
        var avatar = Character("Avatar", weapons);
        avatar.AddComponent<ControlSlot>();
        return avatar;
    }

    // An inactive weapon with hands and a launcher whose right axis follows the weapon's aim.
    protected static ProjectileLauncher Weapon(Transform pivots, string name, GameObject shot)
    {
        var weapon = New(name, pivots);
        New("Left Hand", weapon.transform).transform.localPosition = new Vector3(0, 0, 0.3f);
        New("Right Hand", weapon.transform).transform.localPosition = new Vector3(0, 0, 0.6f);
        var launcher = Add<ProjectileLauncher>("Muzzle", weapon.transform);
        // Turning -90° about y sends the launcher's x axis to the weapon's +z axis, the direction
        // along which the hands are laid out.
        launcher.transform.localRotation = Quaternion.Euler(0, -90, 0);
        launcher.prefab = shot;
        weapon.SetActive(false);
        return launcher;
    }

    protected static GameObject Shot(string name)
    {
        var shot = Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Projectile), typeof(DamageOtherOnCollision),
            typeof(Explodable), typeof(DespawnOnExplode), typeof(SpawnExpiration), typeof(DespawnOnSpawnExpiration));
        // With no gravity, shots fly straight even in the tests that turn gravity on.
        shot.GetComponent<Rigidbody2D>().gravityScale = 0;
        return shot;
    }

    // An enemy; its "AI" child steers it and fires at the nearest player.
    protected static GameObject Enemy(params string[] weapons)
    {
        var enemy = Character("Enemy", weapons);
        enemy.AddComponent<Explodable>();
        enemy.AddComponent<DestroyOnExplosion>();
        enemy.AddComponent<EnemyRegistrar>();
        New("AI", enemy.transform, typeof(CharacterInput), typeof(EnemyCharacterInput), typeof(Targeter), typeof(FireAtFirstTarget));
        return enemy;
    }

    protected static ProjectileLauncher Launcher(Component character, string weapon)
    {
        // When the path does not exist, Find returns null and the GetComponent call throws
        // NullReferenceException.
        return character.transform.Find("Weapon Pivots/" + weapon + "/Muzzle").GetComponent<ProjectileLauncher>();
    }

    // The live copies of a prefab, oldest first.
    protected static GameObject[] Copies(GameObject prefab)
    {
        // FindObjectsOfTypeAll also returns inactive objects, so despawned copies that wait in the
        // pool are still listed. A copy is recognised by the "(Clone)" suffix that Instantiate
        // adds to the name.
        return Resources.FindObjectsOfTypeAll<Transform>().Select(t => t.gameObject).Where(g => g != prefab && g.name == prefab.name + "(Clone)").ToArray();
    }

    // The mouse over a point of the level's plane (z = 0).
    protected static void AimAt(Vector2 world)
    {
        Input.mousePosition = ScreenPoint(Camera.main, world);
    }

    protected static void Press(string key)
    {
        // The key is held for one frame and released for the next, so it registers as a single
        // press.
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    // Frames stepped by the host, which gives the contacts and triggers.
    protected static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++)
            Host.Step();
    }
}

public class CombatTests : CombatArena
{
    [Fact]
    public void PlayerFiresPooledShotsAlongItsAimAtTheFireIntervalAndTheyExpireBackIntoThePool()
    {
        // Player index 1 in Versus is team 1, the layer asserted below.
        Level(GameMode.Versus);
        Scene();
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun")), 1, Vector3.zero);
        EngineLoop.Step(2);
        var gun = Launcher(player.Avatar, "Machine Gun");
        gun.prefab.GetComponent<SpawnExpiration>().lifetime = 0.4f;
        // The offset (-3, 4) has length 5, so the aim direction is (-0.6, 0.8); the asserted
        // velocity (-12, 16) is 20 units per second along it.
        AimAt((Vector2)gun.transform.position + new Vector2(-3, 4));
        Input.SetKey("mouse 0", true);
        EngineLoop.Step(20);

        var shots = Copies(gun.prefab);
        Assert.Equal(2, shots.Length);
        foreach (var shot in shots)
        {
            Assert.True(shot.activeSelf);
            Assert.Equal(-12f, shot.GetComponent<Rigidbody2D>().velocity.x, 3);
            Assert.Equal(16f, shot.GetComponent<Rigidbody2D>().velocity.y, 3);
            Assert.Equal(Utility.Layers.Team(1), shot.layer);
            Assert.Same(player.gameObject, shot.GetComponent<DamageOtherOnCollision>().GetResponsiblePlayer());
        }
        // At most two shots live at once, so three seconds of fire reuse the same two.
        EngineLoop.Step(180);
        // Assert.Equal compares the arrays element by element by reference, so no new copies
        // appeared and the same two were reused.
        Assert.Equal(shots, Copies(gun.prefab));
        Input.SetKey("mouse 0", false);
        // Thirty frames are half a second at 60 frames a second (the rate at which 180 frames make
        // three seconds), longer than the 0.4 s lifetime, so every shot has expired.
        EngineLoop.Step(30);
        Assert.All(shots, shot => Assert.False(shot.activeSelf));
        NoErrors();
    }

    [Fact]
    public void AHitDamagesWhatHasHealthAndCountsDamageAndFragsForTheShooterUnlessItAwardsNoScore()
    {
        // Player 0 fires from inside itself past its teammate (player 2) into player 1, then into a crate and a ghost.
        Level(GameMode.TeamVersus, players: 3);
        GameObject crate = null;
        Scene(() =>
        {
            crate = Scenes.Block("Crate", new Vector2(-4, 1.2f), Vector2.one);
            crate.AddComponent<Health>();
            crate.AddComponent<DamagingDoesNotAwardScore>();
            Scenes.Block("Ghost", new Vector2(-3, -1.8f), Vector2.one).AddComponent<DontExplodeOnCollisionWithMe>();
        });
        var avatar = Avatar("Machine Gun");
        var shotPrefab = Launcher(avatar.transform, "Machine Gun").prefab;
        // This is set on the prefab before any player spawns, so every copy deals 60.
        shotPrefab.GetComponent<DamageOtherOnCollision>().damage = 60;
        var shooter = Spawn(PlayerPrefab(avatar), 0, Vector3.zero);
        var teammate = Spawn(PlayerPrefab(avatar), 2, new Vector3(3, 0, 0), keyboard: false);
        var victim = Spawn(PlayerPrefab(avatar), 1, new Vector3(6, 0, 0), keyboard: false);
        EngineLoop.Step(2);
        var score = shooter.GetComponent<PlayerScore>();
        var health = victim.Avatar.GetComponent<Health>();
        GameObject Fire(Vector2 at)
        {
            AimAt(at);
            // One frame passes with the new aim before the trigger is held.
            Host.Step();
            Input.SetKey("mouse 0", true);
            Steps(2);
            Input.SetKey("mouse 0", false);
            // Single throws unless exactly one shot is active, so every earlier shot must have
            // gone inactive first; that is why the ghost, whose shot stays active, is hit last.
            var shot = Copies(shotPrefab).Single(s => s.activeSelf);
            Steps(20);
            return shot;
        }

        // The shot touches the victim's box and top circle in one step but damages once.
        var first = Fire(new Vector2(6, 1.2f));
        // 100 - 60 = 40 remains, and all 60 counts for the shooter.
        Assert.Equal(40f, health.Remaining);
        Assert.Equal(60f, score.DamageDealt);
        Assert.Equal(0, score.Frags);
        Assert.False(first.activeSelf);
        // Only the damage the victim had left counts.
        Fire(new Vector2(6, 1.2f));
        Assert.True(health.IsExhausted);
        // The second hit takes only the 40 that remained: 60 + 40 = 100, not 120.
        Assert.Equal(100f, score.DamageDealt);
        Assert.Equal(1, score.Frags);
        // The argument is the victim's index, 1.
        Assert.Equal(1, score.FragsAgainst(1));
        Assert.Equal(0, victim.GetComponent<PlayerScore>().Frags);
        Assert.Equal(100f, teammate.Avatar.GetComponent<Health>().Remaining);
        Assert.False(Fire(new Vector2(-4, 1.2f)).activeSelf);
        // The crate loses 60 like any other target, but DamagingDoesNotAwardScore keeps
        // DamageDealt at 100.
        Assert.Equal(40f, crate.GetComponent<Health>().Remaining);
        Assert.Equal(100f, score.DamageDealt);
        Assert.True(Fire(new Vector2(-3, -1.8f)).activeSelf);
        NoErrors();
    }

    // A kill zone: a trigger on a kinematic body (one that could move), so that static colliders in it enter it too.
    static GameObject Pit(Vector2 at, Vector2 size)
    {
        var pit = Scenes.Block("Pit", at, size);
        pit.GetComponent<BoxCollider2D>().isTrigger = true;
        pit.AddComponent<Rigidbody2D>().isKinematic = true;
        pit.AddComponent<DamageOtherOnTriggerEnter>();
        return pit;
    }

    [Fact]
    public void AKillZoneKillsWhatFallsInAndCountsASelfFragForItsPlayer()
    {
        // The avatar's three colliders fall into the pit one after another; the rock lies in it.
        Level(GameMode.Versus, players: 3);
        Scene(() =>
        {
            Pit(new Vector2(0, -5), new Vector2(6, 4));
            // The rock is given no Health here, so its entering the trigger must pass without a
            // logged error, which NoErrors checks.
            Scenes.Block("Rock", new Vector2(2, -6), Vector2.one);
        });
        // Set after Scene and before Spawn, overriding the zero gravity from the constructor for
        // this test.
        Physics2D.gravity = new Vector2(0, -9.81f);
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun")), 2, Vector3.zero);
        Host.Step();
        var health = player.Avatar.GetComponent<Health>();
        Steps(20);
        Assert.False(health.IsExhausted);
        Steps(30);
        Assert.True(health.IsExhausted);
        var score = player.GetComponent<PlayerScore>();
        // The player was killed by the zone, not by another player, so its own count drops and the
        // frag is recorded against its own index, 2.
        Assert.Equal(-1, score.Frags);
        Assert.Equal(-1, score.FragsAgainst(2));
        NoErrors();
    }

    [Fact]
    public void InCoopALifeRefillsHealthAndRespawnsThePlayerAtItsOlderSafePlaceUntilNoneIsLeft()
    {
        // The player walks right along the ground (to x = 3), down onto lava and into a kill zone standing on it,
        // all its colliders at once: that costs one life, and the health stays exhausted until its next frame.
        Scene(() =>
        {
            Scenes.Block("Ground", new Vector2(-1, -1), new Vector2(8, 2));
            Scenes.Block("Lava", new Vector2(7, -2), new Vector2(8, 2)).tag = "Unsafe Ground";
            Pit(new Vector2(9, 0), new Vector2(2, 2));
        });
        Physics2D.gravity = new Vector2(0, -9.81f);
        // lives 2 adds a Lives component; no Level call is made, so the team comes from whatever
        // LevelLoader.Mode holds.
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun"), lives: 2), 0, new Vector3(0, 0.4f, 0));
        Steps(5);
        var avatar = player.Avatar.transform;
        var lives = player.GetComponent<Lives>();
        var path = new List<Vector2>();
        // Held until the end of the test, so the player keeps walking into the zone after each
        // respawn.
        Input.SetKey("d", true);
        // The cap of 100 frames stops the loop if no life is ever lost. Each position is recorded
        // before its frame runs.
        while (lives.Remaining == 2 && path.Count < 100)
        {
            path.Add(avatar.position);
            Host.Step();
        }
        var health = avatar.GetComponent<Health>();
        Assert.Equal(1, lives.Remaining);
        Assert.True(health.IsExhausted);
        Assert.Equal(-1, player.GetComponent<PlayerScore>().Frags);
        // One frame later health is full again and Lives still reads 1.
        Host.Step();
        Assert.Equal(100f, health.Remaining);
        Assert.Equal(1, lives.Remaining);
        // Back at a place it passed, and a step later it still stood on the ground (at y = 0.4 on its bottom circle;
        // on the lava it stands at -0.6): the older of its last two safe places.
        int at = path.IndexOf(avatar.position);
        Assert.True(at >= 0);
        Assert.Equal(0.4f, path[at + 1].y, 3);
        Steps(120);
        Assert.Equal(0, lives.Remaining);
        Assert.True(health.IsExhausted);
        // Three deaths in all: the first leaves 1 life, the second leaves 0, and the third, with
        // no life left, leaves the health exhausted.
        Assert.Equal(-3, player.GetComponent<PlayerScore>().Frags);
        NoErrors();
    }

    [Fact]
    public void AnExhaustedHealthExplodesWithItsSoundAndEffectAndItsScriptsDestroyDespawnOrReenableTheirObjects()
    {
        var blast = Prefab("Blast", typeof(ParticleSystem), typeof(DespawnOnParticleSystemDeath));
        blast.GetComponent<ParticleSystem>().loop = false;
        blast.GetComponent<ParticleSystem>().duration = 0.5f;
        // Spawned through the pool, the barrel is deactivated when its explosion finishes instead
        // of being destroyed.
        var barrelPrefab = Prefab("Barrel", typeof(Health), typeof(Explodable), typeof(DespawnOnExplosionFinished));
        GameObject crate = null, tank = null, tower = null, wall = null, sign = null;
        Scene(() =>
        {
            crate = New("Crate", null, typeof(Health), typeof(Explodable), typeof(PlaySoundOnExplode), typeof(DestroyOnExplosion));
            crate.transform.position = new Vector3(3, 4, 0);
            crate.GetComponent<Explodable>().explosion = blast;
            crate.GetComponent<PlaySoundOnExplode>().sound = "Boom";
            tank = New("Tank", null, typeof(Health), typeof(Explodable), typeof(DestroyOnExplosionFinished));
            tower = New("Tower", null, typeof(Health), typeof(Explodable));
            New("Top", tower.transform, typeof(DestroyRootOnRootExplosionFinished));
            wall = New("Wall", null, typeof(Health));
            New("Brick", wall.transform, typeof(DestroyRootOnRootHealthExhausted));
            sign = New("Sign", null, typeof(Explodable), typeof(ReenableOnExplosionFinished), typeof(TestExplode));
            sign.hideFlags = HideFlags.HideAndDontSave;
        });
        var barrel = NetworkPool.Spawn(barrelPrefab, Vector3.zero, Quaternion.identity);
        EngineLoop.Step();
        // 1000 exhausts each of these; the sign has no Health and is exploded by the "x" press
        // through TestExplode.
        foreach (var target in new[] { crate, tank, tower, wall, barrel })
            target.GetComponent<Health>().Damage(1000);
        Press("x");

        // Unity's == reports a destroyed object as null. The wall goes through its Brick child,
        // which destroys the root once the root's health is exhausted.
        Assert.True(crate == null && wall == null);
        Assert.True(tank != null && tower != null && barrel.activeSelf);
        // Only the crate plays a sound, so exactly one "Boom".
        Assert.Equal(new[] { "Boom" }, MasterAudio.PlayedSoundGroups);
        var effect = Assert.Single(Copies(blast));
        Assert.True(effect.activeSelf);
        // The effect appears where the crate that exploded stood.
        Assert.Equal(new Vector3(3, 4, 0), effect.transform.position);
        Assert.Equal(HideFlags.HideAndDontSave, sign.hideFlags);
        EngineLoop.Step(60);
        Assert.True(tank == null && tower == null);
        Assert.False(barrel.activeSelf);
        Assert.False(effect.activeSelf);
        Assert.Equal(HideFlags.None, sign.hideFlags);
        // Reused, the effect plays as long again.
        Assert.Same(effect, NetworkPool.Spawn(blast, Vector3.zero, Quaternion.identity));
        // At 60 frames a second the 0.5 s duration is 30 frames, which falls between the 25 and 35
        // frames checked here.
        EngineLoop.Step(25);
        Assert.True(effect.activeSelf);
        EngineLoop.Step(10);
        Assert.False(effect.activeSelf);
        NoErrors();
    }

    [Theory]
    [InlineData(true, "Machine Gun>Rocket Launcher>Machine Gun")]
    [InlineData(false, "Machine Gun>Laser>Rocket Launcher>Machine Gun")]
    public void ACharacterKeepsTheWeaponsAllowedToItAndSwitchesBetweenThem(bool starterEdition, string cycle)
    {
        // This is a static setting and stays set after the test.
        Utility.StarterEditionRestrictionsInEffect = starterEdition;
        var weapons = new[] { "Machine Gun", "Laser", "Rocket Launcher" };
        GameObject enemy = null;
        var enemyPrefab = Enemy(weapons);
        // Far off at x 100, so the enemy stays out of the player's way.
        Scene(() => enemy = (GameObject)Object.Instantiate(enemyPrefab, new Vector3(100, 0, 0), Quaternion.identity));
        var player = Spawn(PlayerPrefab(Avatar(weapons)), 0, Vector3.zero);
        EngineLoop.Step(2);
        // Player index 0 is shown under "Player 1".
        var label = Utility.PermanentSystem.Find("Player Info/Player 1/Weapon").GetComponent<tk2dTextMesh>();
        var shown = label.text;
        // There is one press per ">" in the expected cycle: 2 with the starter edition, 3 without.
        // Both cycles end back at Machine Gun, so the last press wraps around.
        for (int i = cycle.Count(c => c == '>'); i > 0; i--)
        {
            Press("q");
            shown += ">" + label.text;
        }
        Assert.Equal(cycle, shown);
        // Whatever the edition, the enemy keeps all three weapons.
        Assert.Equal(3, enemy.transform.Find("Weapon Pivots").childCount);
        // The wheel turned down takes the previous weapon, which fires.
        Input.mouseScrollDelta = new Vector2(0, -1);
        EngineLoop.Step();
        Input.mouseScrollDelta = Vector2.zero;
        Input.SetKey("mouse 0", true);
        EngineLoop.Step(2);
        // Turning the wheel down from Machine Gun goes back to the last weapon in the cycle; one
        // rocket fired and no machine-gun shot exists.
        Assert.Equal("Rocket Launcher", player.Avatar.GetComponent<CharacterControl2D>().WeaponPivot.name);
        Assert.Single(Copies(Launcher(player.Avatar, "Rocket Launcher").prefab));
        Assert.Empty(Copies(Launcher(player.Avatar, "Machine Gun").prefab));
        NoErrors();
    }

    [Fact]
    public void DamageFlashesTheCharacterInItsPlayersHitColourButNotOnceExhausted()
    {
        Scene();
        var avatar = Avatar("Machine Gun");
        Figure(avatar);
        avatar.AddComponent<FlashCharacterOnDamage>();
        // Index 1 gets the green body colour from bodyColors.
        var player = Spawn(PlayerPrefab(avatar), 1, Vector3.zero);
        EngineLoop.Step(2);
        var color = player.Avatar.GetComponent<CharacterColor>();
        var health = player.Avatar.GetComponent<Health>();
        health.Damage(10);
        // Both sides are converted to Color32, so the comparison is made on byte values rather
        // than floats.
        Assert.Equal((Color32)FlashCharacterOnDamage.GetHitVersion(new Color(0, 1, 0)), color.bodyColor);
        EngineLoop.Step(7);
        Assert.Equal((Color32)new Color(0, 1, 0), color.bodyColor);
        // 100 exceeds the 90 remaining, so this hit exhausts the health and no flash follows.
        health.Damage(100);
        Assert.Equal((Color32)new Color(0, 1, 0), color.bodyColor);
        NoErrors();
    }

    [Fact]
    public void ThePoolReusesEachDespawnedCopyOnceForItsOwnPrefabAndRefillsItsHealth()
    {
        Scene();
        var barrel = Prefab("Barrel", typeof(Health));
        var crate = Prefab("Crate", typeof(Health));
        var a = NetworkPool.Spawn(barrel, Vector3.zero, Quaternion.identity);
        a.GetComponent<Health>().Damage(30);
        NetworkPool.Despawn(a);
        // The second despawn must be harmless: d below is a new object, so a was queued only once.
        NetworkPool.Despawn(a);
        Assert.False(a.activeSelf);
        var c = NetworkPool.Spawn(crate, Vector3.zero, Quaternion.identity);
        var b = NetworkPool.Spawn(barrel, new Vector3(5, 6, 0), Quaternion.Euler(0, 0, 90));
        // After a was reused for b, the pool holds no spare barrel, so d has to be a new copy.
        var d = NetworkPool.Spawn(barrel, Vector3.zero, Quaternion.identity);
        Assert.Same(a, b);
        Assert.NotSame(a, c);
        Assert.NotSame(a, d);
        Assert.True(b.activeSelf);
        Assert.Equal(new Vector3(5, 6, 0), b.transform.position);
        Assert.Equal(100f, b.GetComponent<Health>().Remaining);
        // Made by Instantiate, not by the pool, so Despawn leaves this copy active.
        var stranger = (GameObject)Object.Instantiate(barrel);
        NetworkPool.Despawn(stranger);
        Assert.True(stranger.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheMaximumDamageSumsTheStartingHealthOfWhatAwardsScore()
    {
        // A prefab with Health, made before the scene, to show that templates are not summed.
        Prefab("Spare", typeof(Health));
        Scene(() =>
        {
            New("Calculator", null, typeof(MaximumDamageCalculator));
            Add<Health>("Enemy").startingHealth = 100;
            Add<Health>("Drone").startingHealth = 50;
            New("Crate", null, typeof(Health), typeof(DamagingDoesNotAwardScore));
            New("Hero", null, typeof(Health), typeof(ControlSlot));
            New("Sleeping", null, typeof(Health)).SetActive(false);
        });
        EngineLoop.Step(2);
        // Only Enemy (100) and Drone (50) count: the crate awards no score, the hero holds a
        // ControlSlot, the sleeping object is inactive and the spare is a prefab.
        Assert.Equal(150f, MaximumDamageCalculator.MaximumDamage);
    }

    [Theory]
    [InlineData(GameMode.Campaign, 60f)]
    [InlineData(GameMode.Versus, 90f)]
    public void ShotDamageGrowsWithTheCampaignsDifficultyAndPlayers(GameMode mode, float remaining)
    {
        // "x2" at difficulty 1 with two players doubles twice.
        Level(mode, difficulty: 1, players: 2);
        GameObject target = null;
        Scene(() => target = New("Target", null, typeof(BoxCollider2D), typeof(Health)));
        var prefab = Shot("Shell");
        prefab.AddComponent<DamageOtherOnCollisionDifficultyModifier>().amount = "x2";
        // The shell flies right into the target.
        target.transform.position = new Vector3(3, 0, 0);
        // The target has no rigidbody, so it stays put at x 3 while the shell flies into it.
        NetworkPool.Spawn(prefab, Vector3.zero, Quaternion.identity);
        Steps(10);
        // Versus leaves the shell's damage at 10 (100 - 90). In Campaign the damage is 10 × 2 × 2
        // = 40, leaving 60.
        Assert.Equal(remaining, target.GetComponent<Health>().Remaining);
    }

    [Fact]
    public void OnTheServerOwnerAndServerOnlyPartsStayAndTestSpawnsGoThroughThePool()
    {
        // The arguments are 4 connections, port 25000 and no NAT punch-through.
        Network.InitializeServer(4, 25000, false);
        var thing = Prefab("Thing", typeof(NetworkView), typeof(Health));
        GameObject spawner = null;
        Scene(() =>
        {
            spawner = New("Spawner", null, typeof(NetworkView), typeof(TestSpawnSomething), typeof(SpawnExpiration), typeof(DespawnOnSpawnExpiration));
            New("Pit", spawner.transform, typeof(DamageOtherOnTriggerEnter));
            spawner.GetComponent<TestSpawnSomething>().prefab = thing;
        });
        EngineLoop.SendToAll("OnLoadedLevelEverywhere");
        Press("t");
        Assert.NotNull(spawner.GetComponent<RemoveOwnerAndServerOnlyParts>());
        Assert.NotNull(spawner.GetComponent<TestSpawnSomething>());
        Assert.NotNull(spawner.GetComponent<DespawnOnSpawnExpiration>());
        Assert.NotNull(spawner.GetComponentInChildren<DamageOtherOnTriggerEnter>());
        // A single "t" press leaves two active copies of Thing.
        Assert.Equal(2, Copies(thing).Count(g => g.activeSelf));
        NoErrors();
    }
}
