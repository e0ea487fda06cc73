/*
 * Drives vehicles and enemy AI through whole frames in scenes from CombatArena's Scene. Players
 * are spawned with Player, keys are held through Hold or Press, and the mouse is aimed with AimAt.
 * Seat, Car, Ground and Helicopter assemble vehicles from plain objects. Each seat holds a
 * disabled VehicleOccupant over a Figure model, and ControlSlot components are what players take
 * over. A test typically builds the scene, spawns players, steps a couple of frames and presses e
 * to board. It then drives, fires or deals damage, checks bodies, colours, goals and shot copies,
 * and ends with NoErrors.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Vehicles and enemies in scenes built by CombatArena (CombatTests.cs); players use the keyboard and mouse.
public class VehicleEnemyTests : CombatArena
{
    /// <summary>
    /// The model is the seat's first child, which the gun-seat test reaches through GetChild(0).
    /// The occupant starts disabled with the model as what it shows, and extra types are added
    /// after it.
    /// </summary>
    static GameObject Seat(string name, Transform parent, Vector3 at, params System.Type[] types)
    {
        var seat = New(name, parent);
        seat.transform.localPosition = at;
        var model = New(name + " Model", seat.transform);
        Figure(model);
        var occupant = seat.AddComponent<VehicleOccupant>();
        occupant.occupant = model.transform;
        occupant.enabled = false;
        foreach (var type in types)
            seat.AddComponent(type);
        return seat;
    }

    // A car whose wheels (bodies of their own) sit on Ground(-2.45) when it stands at y = 0. The stand-in would
    // count the body touching its wheels (the engine does not for jointed bodies), so they are kept apart.
    static GameObject Car(Vector3 at)
    {
        var car = New("Car", null, typeof(Rigidbody2D), typeof(AudioSource), typeof(BoxCollider2D));
        car.transform.position = at;
        // Each wheel of radius 0.5 sits 2 below the body, so its bottom is at at.y - 2.5.
        // Ground(-2.45) has its top at -2.45, giving a 0.05 overlap when the car stands at y = 0.
        foreach (var x in new[] { -3f, 3f })
        {
            var wheel = Add<CircleCollider2D>("Wheel", null, at + new Vector3(x, -2, 0));
            wheel.radius = 0.5f;
            // One WheelJoint2D per wheel is added to the car body. Each connects to a Rigidbody2D
            // added to that wheel's own object.
            car.AddComponent<WheelJoint2D>().connectedBody = wheel.gameObject.AddComponent<Rigidbody2D>();
        }
        car.AddComponent<ControlSlot>().highlight = Add<Highlight>("Highlight", car.transform);
        car.AddComponent<CarControl>().driver = Seat("Driver", car.transform, Vector3.zero).GetComponent<VehicleOccupant>();
        // The point 2 above the car is where a leaving driver is expected to land.
        New("Disembarkment Point", car.transform).transform.localPosition = new Vector3(0, 2, 0);
        return car;
    }

    static GameObject Ground(float y)
    {
        // The box is centred half a unit below y and is one unit tall, so its top surface lies
        // exactly at y; it spans x from -100 to 100.
        var ground = Add<BoxCollider2D>("Ground", null, new Vector3(0, y - 0.5f, 0));
        ground.size = new Vector2(200, 1);
        return ground.gameObject;
    }

    static Player Player(int index, Vector3 at, bool keyboard = true)
    {
        // Every player spawned this way carries the Machine Gun avatar.
        return Spawn(PlayerPrefab(Avatar("Machine Gun")), index, at, keyboard);
    }

    /// <summary>
    /// Keys are released only after the steps, so all the given frames see them held.
    /// </summary>
    static void Hold(int frames, params string[] keys)
    {
        foreach (var key in keys)
            Input.SetKey(key, true);
        EngineLoop.Step(frames);
        foreach (var key in keys)
            Input.SetKey(key, false);
    }

    /// <summary>
    /// Needs at least one copy. Every copy's velocity must point within 0.1 degree of the direction
    /// from from to to.
    /// </summary>
    static void AssertShotsFlyAt(GameObject shot, Vector2 from, Vector2 to)
    {
        var shots = Copies(shot);
        Assert.NotEmpty(shots);
        foreach (var copy in shots)
            Assert.True(Vector3.Angle(to - from, copy.GetComponent<Rigidbody2D>().velocity) < 0.1f);
    }

    [Fact]
    public void APlayerEntersTheNearestCarDrivesItAndLeavesAtTheDisembarkmentPoint()
    {
        GameObject car = null;
        Scene(() =>
        {
            Ground(-2.45f);
            Car(new Vector3(8, 0, 0));
            // Of the two cars, the one at x = 3 is nearer the player at the origin than the one at
            // x = 8, so it is the one boarded.
            car = Car(new Vector3(3, 0, 0));
        });
        var player = Player(0, Vector3.zero);
        EngineLoop.Step(2);
        Press("e");
        var slot = car.GetComponent<ControlSlot>();
        var driver = car.transform.Find("Driver/Driver Model").gameObject;
        Assert.Same(slot, player.Controlling);
        Assert.False(player.Avatar.gameObject.activeSelf);
        Assert.True(driver.activeSelf);
        Assert.Equal((Color32)new Color(1, 0, 0), driver.GetComponent<CharacterColor>().bodyColor);
        Assert.Equal(new Vector3(20, 20, 1), slot.highlight.transform.localScale);

        // D turns the car clockwise and A back; driving spins the wheels and pushes the body, which pitches back.
        var body = car.GetComponent<Rigidbody2D>();
        // Clockwise turning shows as negative angular velocity; holding A for as long brings it
        // back near zero.
        Hold(10, "d");
        Assert.InRange(body.angularVelocity, -50f, -30f);
        Hold(10, "a");
        Assert.InRange(body.angularVelocity, -6f, 6f);
        Hold(30, "w");
        var wheel = car.GetComponent<WheelJoint2D>().connectedBody;
        // The engine's angular drag takes a little off the wheel after each step.
        Assert.InRange(wheel.angularVelocity, -360f * 18f / Mathf.PI, -2055f);
        Assert.InRange(body.velocity.x, 6f, 10f);
        Assert.Equal(body.velocity.x, wheel.velocity.x, 3);
        // A positive angular velocity is counter-clockwise, the body pitching back as it is pushed
        // forward.
        Assert.True(body.angularVelocity > 50);

        Press("e");
        Assert.Same(player.Avatar, player.Controlling);
        Assert.True(player.Avatar.gameObject.activeSelf);
        Assert.False(driver.activeSelf);
        Assert.True(Vector2.Distance(car.transform.Find("Disembarkment Point").position, player.Avatar.transform.position) < 0.5f);
        NoErrors();
    }

    [Theory]
    [InlineData(720, true, false)]
    [InlineData(1440, true, true)]
    [InlineData(900, false, false)]
    [InlineData(360, false, false)]
    public void ALandedDoubleOrQuadrupleFlipCountsAsAGoal(int degrees, bool goal720, bool goal1440)
    {
        // The lobby has sorted the local inputs into slots (players' identities for goals come from there).
        var slots = (System.Collections.Generic.List<LobbyInput>[])typeof(ControlAssignment).GetField("allPlayerInputs",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        for (int i = 0; i < 4; i++)
            slots[i] = new System.Collections.Generic.List<LobbyInput>();
        GameObject car = null, ground = null;
        Scene(() =>
        {
            car = Car(Vector3.zero);
            ground = Ground(-2.45f);
            // The ground is off while the car is turned, so it floats free until the ground comes
            // back for the landing.
            ground.SetActive(false);
        });
        Player(1, new Vector3(-2, 0, 0));
        EngineLoop.Step(2);
        Press("e");
        var body = car.GetComponent<Rigidbody2D>();
        // Each pass turns 30 degrees and steps twice, so 720 takes 24 passes and 1440 takes 48.
        // 900 ends turned 180 degrees, upside down, and is expected to count for neither goal; 360
        // is a single flip.
        for (int turned = 0; turned < degrees; turned += 30)
        {
            body.rotation -= 30;
            EngineLoop.Step(2);
        }
        ground.SetActive(true);
        EngineLoop.Step(2);
        var player = PlayerSlotAssignments.SlotPlayerID(1);
        var goals = Goals.Instance.GetGoals().ToDictionary(g => g.ID);
        Assert.Equal(goal720, Goals.Instance.GetProgress(player, goals["rover 720"]).IsDone);
        Assert.Equal(goal1440, Goals.Instance.GetProgress(player, goals["rover 1440"]).IsDone);
        NoErrors();
    }

    // A helicopter whose gun seat is nearer the player than its pilot's seat.
    static GameObject Helicopter(GameObject shot)
    {
        // The gun seat sits 3 left of the helicopter at x = 4, so at x = 1 it is nearer the player
        // at the origin than the pilot's seat at x = 4. The test still expects the player to end
        // up flying.
        var heli = New("Helicopter", null, typeof(Rigidbody2D), typeof(AudioSource), typeof(ControlSlot), typeof(HelicopterControl),
            typeof(Health), typeof(Explodable), typeof(EjectControllersOnExplode), typeof(HelicopterColor));
        heli.transform.position = new Vector3(4, 0, 0);
        var control = heli.GetComponent<HelicopterControl>();
        control.pilot = Seat("Pilot", heli.transform, Vector3.zero).GetComponent<VehicleOccupant>();
        var gun = Seat("Gun", heli.transform, new Vector3(-3, 0, 0), typeof(ControlSlot), typeof(HelicopterGunnerControl), typeof(HelicopterGunnerColor));
        Add<tk2dSprite>("Launcher Sprite", gun.transform);
        Add<ProjectileLauncher>("Muzzle", gun.transform).prefab = shot;
        gun.GetComponent<HelicopterGunnerControl>().gunner = gun.GetComponent<VehicleOccupant>();
        // The single-player references let the pilot's control and colour reach the gun seat when
        // there is no separate gunner.
        control.singlePlayerGunnerControl = gun.GetComponent<HelicopterGunnerControl>();
        var color = heli.GetComponent<HelicopterColor>();
        color.fuselage = Add<tk2dSprite>("Fuselage", heli.transform);
        color.singlePlayerGunnerColor = gun.GetComponent<HelicopterGunnerColor>();
        New("Disembarkment Point", heli.transform).transform.localPosition = new Vector3(0, -2, 0);
        return heli;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APilotFliesTheHelicopterAlsoFiresItsGunsWhenAloneAndIsEjectedWhenItExplodes(bool alone)
    {
        var shot = Shot("Rocket");
        GameObject heli = null;
        Scene(() => heli = Helicopter(shot));
        var player = Player(2, Vector3.zero);
        if (!alone)
            Player(0, new Vector3(0, -30, 0), keyboard: false);
        EngineLoop.Step(2);
        Press("e");
        Assert.Same(heli.GetComponent<ControlSlot>(), player.Controlling);
        var fuselage = heli.transform.Find("Fuselage").GetComponent<tk2dSprite>();
        var gunSprite = heli.transform.Find("Gun/Launcher Sprite").GetComponent<tk2dSprite>();
        Assert.Equal(Color.blue, fuselage.color);
        Assert.Equal(alone ? Color.blue : Color.white, gunSprite.color);

        // Its gun fires from inside it; the shots pass through their team's vehicle.
        heli.AddComponent<BoxCollider2D>().size = new Vector2(8, 2);
        AimAt(new Vector2(-2, 7));
        Input.SetKey("mouse 0", true);
        Steps(20);
        Input.SetKey("mouse 0", false);
        if (alone)
            AssertShotsFlyAt(shot, new Vector2(1, 0), new Vector2(-2, 7));
        else
            Assert.Empty(Copies(shot));
        Assert.Equal(100f, heli.GetComponent<Health>().Remaining);
        Hold(25, "w", "d");
        var body = heli.GetComponent<Rigidbody2D>();
        Assert.InRange(body.velocity.x, 3.5f, 5f);
        // Holding W and D gives equal x and y speeds, and the negative rotation is a clockwise
        // tilt.
        Assert.Equal(body.velocity.x, body.velocity.y, 3);
        Assert.True(Mathf.DeltaAngle(0, body.rotation) < -1);

        var health = heli.GetComponent<Health>();
        health.Damage(10);
        // A hit shows the flash version of the fuselage colour; seven frames later it is back to
        // blue.
        Assert.Equal(FlashCharacterOnDamage.GetHitVersion(Color.blue), fuselage.color);
        EngineLoop.Step(7);
        Assert.Equal(Color.blue, fuselage.color);
        // Damage far beyond the health explodes the helicopter. After one step the pilot is back
        // in their avatar beside the disembarkment point, and both sprites have their resting
        // colours.
        health.Damage(1000);
        EngineLoop.Step();
        Assert.Same(player.Avatar, player.Controlling);
        Assert.True(Vector2.Distance(heli.transform.Find("Disembarkment Point").position, player.Avatar.transform.position) < 0.5f);
        Assert.Equal(Color.blue, fuselage.color);
        Assert.Equal(Color.white, gunSprite.color);
        NoErrors();
    }

    [Fact]
    public void GunAndPassengerSeatsNeedADriverAndAPassengerMovesUpWhenTheDriverLeaves()
    {
        var shot = Shot("Bullet");
        GameObject car = null;
        Scene(() =>
        {
            car = Car(new Vector3(4, 0, 0));
            var gunner = Seat("Gun Seat", car.transform, new Vector3(-3, 0, 0), typeof(ControlSlot), typeof(CarGunnerControl));
            gunner.GetComponent<CarGunnerControl>().weaponName = "Machine Gun";
            var model = gunner.transform.GetChild(0);
            model.gameObject.AddComponent<Animator>();
            Weapon(New("Weapon Pivots", model).transform, "Machine Gun", shot);
            Seat("Back Seat", car.transform, new Vector3(0, 1, 0), typeof(ControlSlot), typeof(PassengerControl), typeof(MoveToOtherControlSlotIfAvailable));
        });
        var gunner = Player(0, Vector3.zero);
        var driver = Player(1, new Vector3(0, -1, 0), keyboard: false);
        // Paused from the start, so the gun seat is taken before its Update has built the weapon.
        Time.timeScale = 0;
        EngineLoop.Step(2);
        var drive = car.GetComponent<ControlSlot>();
        var gun = car.transform.Find("Gun Seat").GetComponent<ControlSlot>();
        // With no driver yet, neither the gun seat nor the back seat takes this player, who stays
        // in their own avatar.
        gun.SendRequestForControlFrom(driver.gameObject);
        car.transform.Find("Back Seat").GetComponent<ControlSlot>().SendRequestForControlFrom(driver.gameObject);
        Assert.Same(driver.Avatar, driver.Controlling);
        // Once the driver holds the car, the other player can take the gun seat.
        drive.SendRequestForControlFrom(driver.gameObject);
        gun.SendRequestForControlFrom(gunner.gameObject);
        Assert.Same(gun, gunner.Controlling);
        Time.timeScale = 1;
        var model = gun.transform.Find("Gun Seat Model");
        Assert.True(model.gameObject.activeSelf);
        Assert.Equal((Color32)new Color(1, 0, 0), model.GetComponent<CharacterColor>().bodyColor);

        AimAt(new Vector2(5, 5));
        Hold(20, "mouse 0");
        var muzzle = model.Find("Weapon Pivots/Machine Gun");
        AssertShotsFlyAt(shot, muzzle.position, new Vector2(5, 5));
        // A shot's responsible player is the gunner, not the driver of the car carrying the gun.
        Assert.Same(gunner.gameObject, Copies(shot)[0].GetComponent<DamageOtherOnCollision>().GetResponsiblePlayer());
        EngineLoop.Step();
        // One more step is needed before the occupant's IK takes the weapon's left-hand point.
        Assert.Same(muzzle.Find("Left Hand"), model.GetComponent<VehicleOccupantIK>().leftHand);

        Press("e");
        Press("e");
        // After two presses of e the gunner ends up in the back seat, as a passenger.
        Assert.Same(car.transform.Find("Back Seat").GetComponent<ControlSlot>(), gunner.Controlling);
        // When the driver gives up the car, MoveToOtherControlSlotIfAvailable moves the passenger
        // into the driving slot within two steps. The former driver goes back to their avatar.
        drive.RelinquishControl();
        EngineLoop.Step(2);
        Assert.Same(drive, gunner.Controlling);
        Assert.Same(driver.Avatar, driver.Controlling);
        NoErrors();
    }

    [Fact]
    public void ACannonAimsAndFiresForItsGunnerInThePlayersColour()
    {
        var shot = Shot("Shell");
        GameObject cannon = null;
        Scene(() =>
        {
            cannon = New("Cannon", null, typeof(ControlSlot), typeof(CannonControl), typeof(CannonColor));
            cannon.transform.position = new Vector3(2, 0, 0);
            var pivot = New("Pivot", cannon.transform).transform;
            Add<tk2dSprite>("Barrel", pivot);
            Add<ProjectileLauncher>("Muzzle", pivot).prefab = shot;
        });
        var player = Player(3, Vector3.zero);
        EngineLoop.Step(2);
        var barrel = cannon.transform.Find("Pivot/Barrel").GetComponent<tk2dSprite>();
        Press("e");
        Assert.Equal(Color.yellow, barrel.color);
        AimAt(new Vector2(-1, 4));
        Hold(20, "mouse 0");
        // Shots are checked against the line from the cannon's position at (2, 0) to the aimed
        // point.
        AssertShotsFlyAt(shot, new Vector2(2, 0), new Vector2(-1, 4));
        Press("e");
        Assert.Equal(Color.white, barrel.color);
        Assert.Same(player.Avatar, player.Controlling);
        NoErrors();
    }

    [Fact]
    public void AnEnemyRisesWhenAPlayerComesNearThenFiresAtTheNearestPlayerAwardingNobody()
    {
        // The enemy's trigger reaches left to x = 0, where a car stands above the ground and the near player walks in.
        var prefab = Enemy("Laser");
        var ai = prefab.transform.Find("AI").gameObject;
        var emerge = ai.AddComponent<Emerge>();
        emerge.unsubsumeOnCompletion = new SubsumableBehavior[0];
        emerge.enableOnCompletion = new MonoBehaviour[] { ai.AddComponent<LogTargeterTargets>() };
        var trigger = Add<BoxCollider2D>("Trigger", ai.transform, new Vector3(0, 1, 0));
        trigger.isTrigger = true;
        trigger.size = new Vector2(20, 4);
        trigger.gameObject.AddComponent<TriggeredByAnyPlayer>();
        // The muzzle ahead of the enemy's body, so that its shots leave it; one shot in the time watched.
        var laser = Launcher(prefab.transform, "Laser");
        laser.transform.localPosition = new Vector3(0, 0, 1);
        laser.fireInterval = 2;
        var shot = laser.prefab;
        shot.GetComponent<CircleCollider2D>().radius = 0.1f;
        GameObject enemy = null;
        Scene(() =>
        {
            Ground(-0.4f);
            enemy = (GameObject)Object.Instantiate(prefab, new Vector3(10, 0, 0), Quaternion.identity);
            New("Car", null, typeof(BoxCollider2D), typeof(ControlSlot)).transform.position = new Vector3(1, 3, 0);
        });
        var near = Player(0, new Vector3(-2, 0, 0));
        var far = Player(1, new Vector3(-6, 3, 0), keyboard: false);
        // No player is inside the trigger yet, so for 60 frames the enemy stays at z = 0 on layer
        // 25, does not fire and logs no targets.
        Steps(60);
        Assert.Equal(0f, enemy.transform.position.z);
        Assert.Equal(25, enemy.layer);
        Assert.Empty(Copies(shot));
        // log is the text CombatArena collects from the scene.
        Assert.DoesNotContain("Targets:", log.ToString());

        // Ten frames of D walk the near player from x = -2 into the trigger's left edge at x = 0.
        Input.SetKey("d", true);
        Steps(10);
        Input.SetKey("d", false);
        Steps(90);
        Assert.Equal(-0.1f, enemy.transform.position.z, 3);
        Assert.Equal(0, enemy.layer);
        Assert.InRange(enemy.transform.position.x, 2f, 7f);
        var input = enemy.GetComponentInChildren<EnemyCharacterInput>();
        // The aim is the exact vector from the enemy's input to the near player, the nearer of the
        // two listed targets.
        Assert.Equal((Vector2)(near.Avatar.transform.position - input.transform.position), input.RelativeAim.Value);
        Assert.Contains("Targets: Avatar(Clone), Avatar(Clone)", log.ToString());
        // The single shot within the watched time leaves the near player at 90. Neither player's
        // score gains damage dealt from it.
        Assert.Equal(90f, near.Avatar.GetComponent<Health>().Remaining);
        Assert.Equal(0f, near.GetComponent<PlayerScore>().DamageDealt + far.GetComponent<PlayerScore>().DamageDealt);
        NoErrors();
    }

    [Theory]
    [InlineData(8, 2, false, FireAtFirstTarget.Status.FIRED)]
    [InlineData(-6, -1, false, FireAtFirstTarget.Status.FIRED)]
    [InlineData(15, 0, false, FireAtFirstTarget.Status.NO_FIRING_SOLUTION)]
    [InlineData(15, 0, true, FireAtFirstTarget.Status.FIRED)]
    [InlineData(25, 0, false, FireAtFirstTarget.Status.NO_TARGET)]
    public void AnEnemyAimsSoItsShotArrivesUnderGravityOrReportsWhyItCannot(float x, float y, bool propelled, FireAtFirstTarget.Status status)
    {
        // A shell at 8 units/s with half gravity reaches 8 * 8 / 4.905 = 13 units at most, unless propelled.
        Physics2D.gravity = new Vector2(0, -9.81f);
        var prefab = Enemy("Mortar");
        var shell = Launcher(prefab.transform, "Mortar").prefab;
        shell.GetComponent<Rigidbody2D>().gravityScale = 0.5f;
        shell.GetComponent<Projectile>().speed = 8;
        shell.GetComponent<Projectile>().propelled = propelled;
        GameObject enemy = null;
        Scene(() => enemy = (GameObject)Object.Instantiate(prefab));
        var player = Player(0, new Vector3(x, y, 0));
        EngineLoop.Step(3);
        var ai = enemy.transform.Find("AI");
        Assert.Equal(status, ai.GetComponent<FireAtFirstTarget>().Fire());
        var input = ai.GetComponent<EnemyCharacterInput>();
        Assert.Equal(status == FireAtFirstTarget.Status.FIRED, input.Fire);
        Vector2 delta = player.Avatar.transform.position - ai.position;
        // A propelled shell is aimed straight at the player, with no allowance for gravity.
        if (propelled)
            Assert.Equal(delta, input.RelativeAim.Value);
        else if (input.Fire)
        {
            var aim = input.RelativeAim.Value;
            // The horizontal motion gives the flight time: delta.x = 8 * aim.x * t. It must be
            // positive, so the shot heads towards the player.
            float t = delta.x / (8 * aim.x);
            Assert.True(t > 0);
            // The lower of the two arcs, nearer the straight line.
            Assert.True(Vector3.Angle(aim, delta) < 30);
            // The vertical motion must then land on the player: 8 * aim.y * t less half of 9.81 *
            // 0.5 times t squared.
            Assert.Equal(delta.y, 8 * aim.y * t - 0.5f * 9.81f * 0.5f * t * t, 2);
        }
        NoErrors();
    }

    [Fact]
    public void TheLevelsEndDestroysTheEnemiesThatRegisteredButNotInactiveOnes()
    {
        // The player walks right into the goal at x = 3.
        var prefab = Enemy("Laser");
        GameObject tank = null, turret = null, sleeper = null;
        Scene(() =>
        {
            Ground(-0.4f);
            New("Destroyer", null, typeof(EndOfLevelEnemyDestroyer));
            var goal = Add<BoxCollider2D>("Goal", null, new Vector3(3, 1, 0));
            goal.isTrigger = true;
            goal.gameObject.AddComponent<TriggeredByAnyPlayer>();
            goal.gameObject.AddComponent<LevelComplete>().toActivate = New("End");
            tank = (GameObject)Object.Instantiate(prefab, new Vector3(30, 0, 0), Quaternion.identity);
            sleeper = (GameObject)Object.Instantiate(prefab, new Vector3(40, 0, 0), Quaternion.identity);
            turret = New("Turret", null, typeof(Health));
            New("Gun", turret.transform, typeof(EnemyRegistrar));
        });
        Player(0, Vector3.zero);
        EngineLoop.Step(2);
        // The sleeper is switched off before the player reaches the goal, so the end of the level
        // is expected to leave its Health alone.
        sleeper.SetActive(false);
        Input.SetKey("d", true);
        Steps(20);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(tank == null);
        // The turret is reached through the EnemyRegistrar on its child Gun, and its Health is
        // exhausted rather than destroyed.
        Assert.True(turret.GetComponent<Health>().IsExhausted);
        Assert.False(sleeper.GetComponent<Health>().IsExhausted);
        NoErrors();
    }

    [Fact]
    public void AWhaleRisesAndSinksOnItsTimetable()
    {
        EngineLoop.FrameTime = 0.02f;
        Whale whale = null;
        Scene(() =>
        {
            whale = New("Whale", null, typeof(Rigidbody2D), typeof(Whale)).GetComponent<Whale>();
            whale.downTime = whale.upTime = 1;
            whale.transitionTime = 0.5f;
            whale.upYOffset = 4;
        });
        EngineLoop.Step();
        // The checks below count time from this message.
        EngineLoop.SendToAll("OnLoadedLevelEverywhere");
        // Down for a second, up half a second later for a second, down again half a second later.
        foreach (var (frames, y) in new[] { (45, 0f), (35, 4f), (40, 4f), (40, 0f) })
        {
            EngineLoop.Step(frames);
            Assert.InRange(whale.transform.position.y, y - 0.1f, y + 0.1f);
        }
    }

    [Fact]
    public void ADockJoinsItsJointsAtTheCurrentGapAndDrawsThemIn()
    {
        DistanceJoint2D joint = null;
        Rigidbody2D boat = null;
        Scene(() =>
        {
            var pier = New("Pier", null, typeof(Rigidbody2D), typeof(Dock));
            joint = pier.AddComponent<DistanceJoint2D>();
            joint.enabled = false;
            boat = Add<Rigidbody2D>("Boat", null, new Vector3(3, 4, 0));
            pier.GetComponent<Dock>().dockWithJoints = pier.GetComponent<Rigidbody2D>();
            pier.GetComponent<Dock>().toDock = boat;
        });
        EngineLoop.Step();
        Assert.Same(boat, joint.connectedBody);
        Assert.True(joint.enabled);
        // The boat at (3, 4) is 5 from the pier at the origin, so the joint starts at about that
        // gap; 300 steps later it is drawn in to almost nothing.
        Assert.InRange(joint.distance, 4.9f, 5f);
        EngineLoop.Step(300);
        Assert.InRange(joint.distance, 0.005f, 0.05f);
    }
}
