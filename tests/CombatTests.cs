using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using NeverDontPlay.TinyTargeter;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Scenes for the combat, vehicle and enemy tests.
// The stand-in has no collision response, so gravity is off unless a test needs it: characters stay where put.
// Script errors are logged to standard error, which is caught here so that a test can check that none came.
public abstract class CombatArena : GameTest, IDisposable
{
    readonly TextWriter stderr = Console.Error;
    protected readonly StringWriter log = new StringWriter();

    protected CombatArena()
    {
        Console.SetError(log);
        Physics2D.gravity = Vector2.zero;
    }

    void IDisposable.Dispose()
    {
        Console.SetError(stderr);
        Dispose();
    }

    protected void NoErrors()
    {
        Assert.DoesNotMatch("Exception|Error", log.ToString());
    }

    protected static GameObject New(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (var type in types)
            go.AddComponent(type);
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null, Vector3 at = default) where T : Component
    {
        var c = New(name, parent, typeof(T)).GetComponent<T>();
        c.transform.localPosition = at;
        return c;
    }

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
        typeof(LevelLoader).GetProperty("Mode").SetValue(null, mode);
        typeof(LevelLoader).GetProperty("Difficulty").SetValue(null, difficulty);
        typeof(LevelLoader).GetProperty("PlayerCount").SetValue(null, players);
    }

    // The permanent system's parts a level uses (keyboard processors, prompts, player info, goals), the main camera
    // and the network pool.
    protected static void Scene(Action more = null)
    {
        EngineLoop.Build(() =>
        {
            var root = New("Permanent System", null, typeof(NetworkView), typeof(Goals), typeof(MouseCursorManager)).transform;
            var input = New("Input", root).transform;
            var prompt = New("Enter Vehicle", New("Offset", New("Non-Touch Control Prompts", input).transform).transform, typeof(ControlPrompt)).transform;
            New("KeyboardAndMouseProcessor", prompt);
            New("XboxishGamepadProcessor", prompt);
            New("Keyboard And Mouse", input, typeof(KeyboardAndMouseCharacterInput), typeof(KeyboardAndMouseCarInput), typeof(KeyboardAndMousePassengerInput),
                typeof(KeyboardAndMouseHelicopterInput), typeof(KeyboardAndMouseHelicopterGunnerInput));
            var info = New("Player Info", root).transform;
            for (int i = 1; i <= 4; i++)
            {
                var panel = New("Player " + i, info, typeof(HealthUI), typeof(VersusScoreUI), typeof(WeaponIndicatorUI));
                var health = panel.GetComponent<HealthUI>();
                health.bar = New("Bar", panel.transform).transform;
                health.livesLabel = Add<tk2dTextMesh>("Lives", panel.transform);
                health.colorSwatch = Add<tk2dSprite>("Swatch", panel.transform);
                panel.GetComponent<VersusScoreUI>().label = Add<tk2dTextMesh>("Score", panel.transform);
                panel.GetComponent<WeaponIndicatorUI>().label = Add<tk2dTextMesh>("Weapon", panel.transform);
                panel.SetActive(false);
            }
            var camera = Add<Camera>("Main Camera", null, new Vector3(0, 0, -20));
            camera.gameObject.tag = "MainCamera";
            New("Network Pool", null, typeof(NetworkView), typeof(NetworkPool));
            more?.Invoke();
        });
    }

    protected static readonly Color[] bodyColors = { new Color(1, 0, 0), new Color(0, 1, 0), Color.blue, Color.yellow };

    // A player as PlayerSpawner makes one: details first, then the keyboard processors for its roles (pass
    // keyboard: false for a player driven by the test's own requests).
    protected static Player Spawn(GameObject playerPrefab, int index, Vector3 at, bool keyboard = true)
    {
        var go = (GameObject)Object.Instantiate(playerPrefab, at, Quaternion.identity);
        var player = go.GetComponent<Player>();
        player.SetPlayerDetails(index, LevelLoader.Mode == GameMode.Versus ? index : 0, new CharacterColors(bodyColors[index], Color.gray, new Color(0, 0, 0)));
        var km = Utility.PermanentSystem.Find("Input/Keyboard And Mouse");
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

    protected static GameObject PlayerPrefab(GameObject avatar, bool lives = false)
    {
        var player = Prefab("Player", typeof(NetworkView), typeof(Player), typeof(PlayerScore), typeof(CharacterInput), typeof(CarInput),
            typeof(PassengerInput), typeof(HelicopterInput), typeof(HelicopterGunnerInput));
        if (lives)
            player.AddComponent<Lives>().startingLives = 1;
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
        launcher.transform.localRotation = Quaternion.Euler(0, -90, 0);
        launcher.prefab = shot;
        weapon.SetActive(false);
        return launcher;
    }

    protected static GameObject Shot(string name)
    {
        var shot = Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Projectile), typeof(DamageOtherOnCollision),
            typeof(Explodable), typeof(DespawnOnExplode), typeof(SpawnExpiration), typeof(DespawnOnSpawnExpiration));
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
        return character.transform.Find("Weapon Pivots/" + weapon + "/Muzzle").GetComponent<ProjectileLauncher>();
    }

    // The live copies of a prefab, oldest first.
    protected static GameObject[] Copies(GameObject prefab)
    {
        return Resources.FindObjectsOfTypeAll<Transform>().Select(t => t.gameObject).Where(g => g != prefab && g.name == prefab.name + "(Clone)").ToArray();
    }

    // The mouse over a point of the level's plane (z = 0).
    protected static void AimAt(Vector2 world)
    {
        Input.mousePosition = ScreenPoint(Camera.main, world);
    }

    protected static void Press(string key)
    {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    // What the engine sends when a projectile (or a character) touches the other's collider.
    protected static void Collide(GameObject receiver, Component other, Vector2 normal = default)
    {
        receiver.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<Collider2D>(),
            new[] { new ContactPoint2D(receiver.transform.position, normal) }));
    }
}

public class CombatTests : CombatArena
{
    [Fact]
    public void PlayerFiresPooledShotsAlongItsAimAtTheFireIntervalAndTheyExpireBackIntoThePool()
    {
        Level(GameMode.Versus);
        Scene();
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun")), 1, Vector3.zero);
        EngineLoop.Step(2);
        var gun = Launcher(player.Avatar, "Machine Gun");
        gun.prefab.GetComponent<SpawnExpiration>().lifetime = 0.4f;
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
        Assert.Equal(shots, Copies(gun.prefab));
        Input.SetKey("mouse 0", false);
        EngineLoop.Step(30);
        Assert.All(shots, shot => Assert.False(shot.activeSelf));
        NoErrors();
    }

    [Fact]
    public void AHitDamagesWhatHasHealthAndCountsDamageAndFragsForTheShooterUnlessItAwardsNoScore()
    {
        Level(GameMode.Versus, players: 2);
        GameObject crate = null, ghost = null;
        Scene(() =>
        {
            crate = New("Crate", null, typeof(BoxCollider2D), typeof(Health), typeof(DamagingDoesNotAwardScore));
            ghost = New("Ghost", null, typeof(BoxCollider2D), typeof(DontExplodeOnCollisionWithMe));
        });
        var avatar = Avatar("Machine Gun");
        var shotPrefab = Launcher(avatar.transform, "Machine Gun").prefab;
        shotPrefab.GetComponent<DamageOtherOnCollision>().damage = 60;
        var shooter = Spawn(PlayerPrefab(avatar), 0, Vector3.zero);
        var victim = Spawn(PlayerPrefab(avatar), 1, new Vector3(5, 0, 0), keyboard: false);
        EngineLoop.Step(2);
        AimAt(new Vector2(5, 1));
        Input.SetKey("mouse 0", true);
        EngineLoop.Step(50);
        Input.SetKey("mouse 0", false);
        var shots = Copies(shotPrefab);
        Assert.Equal(4, shots.Length);
        var score = shooter.GetComponent<PlayerScore>();
        var health = victim.Avatar.GetComponent<Health>();

        // Touching twice in one step damages once.
        Collide(shots[0], victim.Avatar);
        Collide(shots[0], victim.Avatar);
        Assert.Equal(40f, health.Remaining);
        Assert.Equal(60f, score.DamageDealt);
        Assert.Equal(0, score.Frags);
        // Only the damage the victim had left counts.
        Collide(shots[1], victim.Avatar);
        Assert.True(health.IsExhausted);
        Assert.Equal(100f, score.DamageDealt);
        Assert.Equal(1, score.Frags);
        Assert.Equal(1, score.FragsAgainst(1));
        Assert.Equal(0, victim.GetComponent<PlayerScore>().Frags);
        Collide(shots[2], crate.transform);
        Assert.Equal(40f, crate.GetComponent<Health>().Remaining);
        Assert.Equal(100f, score.DamageDealt);
        Collide(shots[3], ghost.transform);
        EngineLoop.Step(2);
        Assert.Equal(new[] { false, false, false, true }, shots.Select(s => s.activeSelf));
        NoErrors();
    }

    [Fact]
    public void AKillZoneKillsWhatFallsInAndCountsASelfFragForItsPlayer()
    {
        Level(GameMode.Versus, players: 3);
        DamageOtherOnTriggerEnter pit = null;
        GameObject rock = null;
        Scene(() =>
        {
            pit = Add<DamageOtherOnTriggerEnter>("Pit");
            rock = New("Rock", null, typeof(BoxCollider2D));
        });
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun")), 2, Vector3.zero);
        EngineLoop.Step(2);
        pit.SendMessage("OnTriggerEnter2D", rock.GetComponent<Collider2D>());
        for (int i = 0; i < 2; i++)
            pit.SendMessage("OnTriggerEnter2D", player.Avatar.GetComponent<Collider2D>());
        Assert.True(player.Avatar.GetComponent<Health>().IsExhausted);
        var score = player.GetComponent<PlayerScore>();
        Assert.Equal(-1, score.Frags);
        Assert.Equal(-1, score.FragsAgainst(2));
        NoErrors();
    }

    [Fact]
    public void InCoopALifeRefillsHealthAndRespawnsThePlayerAtItsOlderSafePlaceUntilNoneIsLeft()
    {
        DamageOtherOnTriggerEnter pit = null;
        BoxCollider2D ground = null, lava = null;
        Scene(() =>
        {
            pit = Add<DamageOtherOnTriggerEnter>("Pit");
            ground = Add<BoxCollider2D>("Ground");
            lava = Add<BoxCollider2D>("Lava");
            lava.gameObject.tag = "Unsafe Ground";
        });
        var player = Spawn(PlayerPrefab(Avatar("Machine Gun"), lives: true), 0, Vector3.zero);
        EngineLoop.Step(2);
        var avatar = player.Avatar.transform;
        foreach (var (x, floor) in new[] { (2f, ground), (4f, ground), (6f, lava) })
        {
            avatar.position = new Vector3(x, 0, 0);
            Collide(avatar.gameObject, floor, new Vector2(0, 1));
        }
        avatar.position = new Vector3(8, -10, 0);
        pit.SendMessage("OnTriggerEnter2D", avatar.GetComponent<Collider2D>());
        var health = avatar.GetComponent<Health>();
        Assert.Equal(100f, health.Remaining);
        Assert.Equal(0, player.GetComponent<Lives>().Remaining);
        Assert.Equal(new Vector2(2, 0), (Vector2)avatar.position);
        Assert.Equal(0, player.GetComponent<PlayerScore>().Frags);
        pit.SendMessage("OnTriggerEnter2D", avatar.GetComponent<Collider2D>());
        Assert.True(health.IsExhausted);
        NoErrors();
    }

    [Fact]
    public void AnExhaustedHealthExplodesWithItsSoundAndEffectAndItsScriptsDestroyDespawnOrReenableTheirObjects()
    {
        var blast = Prefab("Blast", typeof(ParticleSystem), typeof(DespawnOnParticleSystemDeath));
        blast.GetComponent<ParticleSystem>().loop = false;
        blast.GetComponent<ParticleSystem>().duration = 0.5f;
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
        foreach (var target in new[] { crate, tank, tower, wall, barrel })
            target.GetComponent<Health>().Damage(1000);
        Press("x");

        Assert.True(crate == null && wall == null);
        Assert.True(tank != null && tower != null && barrel.activeSelf);
        Assert.Equal(new[] { "Boom" }, MasterAudio.PlayedSoundGroups);
        var effect = Assert.Single(Copies(blast));
        Assert.True(effect.activeSelf);
        Assert.Equal(new Vector3(3, 4, 0), effect.transform.position);
        Assert.Equal(HideFlags.HideAndDontSave, sign.hideFlags);
        EngineLoop.Step(60);
        Assert.True(tank == null && tower == null);
        Assert.False(barrel.activeSelf);
        Assert.False(effect.activeSelf);
        Assert.Equal(HideFlags.None, sign.hideFlags);
        NoErrors();
    }

    [Theory]
    [InlineData(true, "Machine Gun>Rocket Launcher>Machine Gun")]
    [InlineData(false, "Machine Gun>Laser>Rocket Launcher>Machine Gun")]
    public void ACharacterKeepsTheWeaponsAllowedToItAndSwitchesBetweenThem(bool starterEdition, string cycle)
    {
        Utility.StarterEditionRestrictionsInEffect = starterEdition;
        var weapons = new[] { "Machine Gun", "Laser", "Rocket Launcher" };
        GameObject enemy = null;
        var enemyPrefab = Enemy(weapons);
        Scene(() => enemy = (GameObject)Object.Instantiate(enemyPrefab, new Vector3(100, 0, 0), Quaternion.identity));
        var player = Spawn(PlayerPrefab(Avatar(weapons)), 0, Vector3.zero);
        EngineLoop.Step(2);
        var label = Utility.PermanentSystem.Find("Player Info/Player 1/Weapon").GetComponent<tk2dTextMesh>();
        var shown = label.text;
        for (int i = cycle.Count(c => c == '>'); i > 0; i--)
        {
            Press("q");
            shown += ">" + label.text;
        }
        Assert.Equal(cycle, shown);
        Assert.Equal(3, enemy.transform.Find("Weapon Pivots").childCount);
        // The wheel turned down takes the previous weapon, which fires.
        Input.mouseScrollDelta = new Vector2(0, -1);
        EngineLoop.Step();
        Input.mouseScrollDelta = Vector2.zero;
        Input.SetKey("mouse 0", true);
        EngineLoop.Step(2);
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
        var player = Spawn(PlayerPrefab(avatar), 1, Vector3.zero);
        EngineLoop.Step(2);
        var color = player.Avatar.GetComponent<CharacterColor>();
        var health = player.Avatar.GetComponent<Health>();
        health.Damage(10);
        Assert.Equal((Color32)FlashCharacterOnDamage.GetHitVersion(new Color(0, 1, 0)), color.bodyColor);
        EngineLoop.Step(7);
        Assert.Equal((Color32)new Color(0, 1, 0), color.bodyColor);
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
        NetworkPool.Despawn(a);
        Assert.False(a.activeSelf);
        var c = NetworkPool.Spawn(crate, Vector3.zero, Quaternion.identity);
        var b = NetworkPool.Spawn(barrel, new Vector3(5, 6, 0), Quaternion.Euler(0, 0, 90));
        var d = NetworkPool.Spawn(barrel, Vector3.zero, Quaternion.identity);
        Assert.Same(a, b);
        Assert.NotSame(a, c);
        Assert.NotSame(a, d);
        Assert.True(b.activeSelf);
        Assert.Equal(new Vector3(5, 6, 0), b.transform.position);
        Assert.Equal(100f, b.GetComponent<Health>().Remaining);
        var stranger = (GameObject)Object.Instantiate(barrel);
        NetworkPool.Despawn(stranger);
        Assert.True(stranger.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheMaximumDamageSumsTheStartingHealthOfWhatAwardsScore()
    {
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
        var shell = NetworkPool.Spawn(prefab, Vector3.zero, Quaternion.identity);
        Collide(shell, target.transform);
        Assert.Equal(remaining, target.GetComponent<Health>().Remaining);
    }

    [Fact]
    public void OnTheServerOwnerAndServerOnlyPartsStayAndTestSpawnsGoThroughThePool()
    {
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
        Assert.Equal(2, Copies(thing).Count(g => g.activeSelf));
        NoErrors();
    }
}
