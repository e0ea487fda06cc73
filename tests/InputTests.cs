/*
 * Feeds simulated keys, mouse, joystick axes and buttons, InControl devices and touches into
 * spawned players and reads the values each role component reports after a frame. Each test first
 * builds the lobby, which assigns devices to players; Spawn then makes a player whose prefab
 * carries every role component, and UseAllRoles puts the roles in use so that one input can be
 * checked in all of them at once. Lobby, Click, Tap, Pad and Push come from LobbyTests. Values
 * that fire on the frame an input goes down are checked on that frame and again on the next one.
 */
using System;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using static LobbyTests;

// Every role reads its player's devices through RoleInput, which picks each frame the processor to use among
// those PlayerSpawner hands it from the permanent system for the player's control types.
public class InputTests : GameTest
{
    // A player spawned as a level spawns it (after the lobby has placed the devices); its avatar is not made here
    // (Player disabled), and a role is put in use as its control does when the player takes it.
    static GameObject Spawn(int playerIndex)
    {
        var prefab = EngineLoop.NewPrefab("Player");
        // The prefab is built here with Player and the six input components, so no asset is
        // needed.
        foreach (var type in new[] { typeof(Player), typeof(CharacterInput), typeof(CarInput), typeof(PassengerInput), typeof(HelicopterInput), typeof(HelicopterGunnerInput), typeof(MenuInput) })
            prefab.AddComponent(type);
        var spawner = Scenes.New("Spawn Point", null, typeof(PlayerSpawner)).GetComponent<PlayerSpawner>();
        spawner.playerPrefab = prefab;
        spawner.Spawn(playerIndex);
        // Single fails unless exactly one player has this index, which also catches a spawn that
        // made none or several.
        var player = UnityEngine.Object.FindObjectsOfType<Player>().Single(p => p.PlayerIndex == playerIndex);
        player.enabled = false;
        return player.gameObject;
    }

    static void UseAllRoles(GameObject player)
    {
        // The five roles a player can take are put in use, leaving out MenuInput; after this a key
        // can be checked in every role from the same frame.
        player.GetComponent<CharacterInput>().SetUsed(true);
        player.GetComponent<CarInput>().SetUsed(true);
        player.GetComponent<PassengerInput>().SetUsed(true);
        player.GetComponent<HelicopterInput>().SetUsed(true);
        player.GetComponent<HelicopterGunnerInput>().SetUsed(true);
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        // Aims come from projected screen positions, so they are compared within 0.001 rather than
        // exactly.
        Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
    }

    static GameObject Menu
    {
        get { return Utility.InGameUI.Find("Menu").gameObject; }
    }

    [Fact]
    public void KeysMoveJumpAndDuckTheMouseAimsAndFiresInEveryRole()
    {
        Lobby();
        var player = Spawn(0);
        UseAllRoles(player);
        var character = player.GetComponent<CharacterInput>();
        var car = player.GetComponent<CarInput>();
        var passenger = player.GetComponent<PassengerInput>();
        var pilot = player.GetComponent<HelicopterInput>();
        var gunner = player.GetComponent<HelicopterGunnerInput>();
        // The mouse is placed where the main camera shows world point (5, 3); RelativeAim
        // subtracts the origin passed in, so (1, 1) gives (4, 2) and zero gives (5, 3).
        Input.mousePosition = ScreenPoint(Camera.main, new Vector3(5, 3, 0));
        var keys = new[] { KeyCode.A, KeyCode.Space, KeyCode.S, KeyCode.Mouse0 };
        foreach (var key in keys)
            Input.SetKey(key, true);
        EngineLoop.Step();
        Assert.Equal((-1f, true, true, true), (character.Movement, character.Jump, character.Duck, character.Fire));
        Near(new Vector2(4, 2), character.RelativeAim(new Vector2(1, 1)));
        // A and S each give -1, so the car gets speed and rotation -1 and the pilot's movement is
        // (-1, -1).
        Assert.Equal((-1f, -1f), (car.DesiredSpeed, car.ClockwiseRotation));
        Assert.Equal((new Vector2(-1, -1), true), (pilot.Movement, pilot.Fire));
        Near(new Vector2(5, 3), pilot.RelativeAim(Vector2.zero));
        Assert.True(gunner.Fire);
        Near(new Vector2(4, 2), gunner.RelativeAim(new Vector2(1, 1)));
        // With A still held, Shift scales the movement from -1 to -0.2.
        Input.SetKey(KeyCode.LeftShift, true);
        EngineLoop.Step();
        Assert.Equal(-0.2f, character.Movement, 5);
        foreach (var key in keys.Append(KeyCode.LeftShift))
            Input.SetKey(key, false);

        // E enters a vehicle or leaves one, on the frame it goes down.
        Input.SetKey(KeyCode.E, true);
        EngineLoop.Step();
        // Every role sees E on the frame it goes down; A was released, so movement and fire are
        // back to zero.
        Assert.True(character.EnterVehicle && car.Exit && passenger.Exit && pilot.Exit && gunner.Exit);
        Assert.Equal((0f, false, false), (character.Movement, character.Fire, gunner.Fire));
        // E is still held, but the flags drop, since only the frame it goes down counts.
        EngineLoop.Step();
        Assert.False(passenger.Exit || character.EnterVehicle);
        Input.SetKey(KeyCode.E, false);

        // The wheel changes weapon at most once in 0.1 s.
        Input.mouseScrollDelta = new Vector2(0, 1);
        EngineLoop.Step();
        Assert.True(character.NextWeapon);
        Input.mouseScrollDelta = new Vector2(0, -1);
        EngineLoop.Step();
        Assert.False(character.PreviousWeapon || character.NextWeapon);
        Input.mouseScrollDelta = Vector2.zero;
        // After six frames without scrolling the next scroll counts again.
        EngineLoop.Step(6);
        Input.mouseScrollDelta = new Vector2(0, -1);
        EngineLoop.Step();
        Assert.True(character.PreviousWeapon);
        Input.mouseScrollDelta = Vector2.zero;

        // Escape opens the menu and stops time (timeScale 0); a second Escape closes it and sets
        // timeScale back to 1.
        Tap(KeyCode.Escape);
        Assert.Equal((true, 0f), (Menu.activeSelf, Time.timeScale));
        Tap(KeyCode.Escape);
        Assert.Equal((false, 1f), (Menu.activeSelf, Time.timeScale));
    }

    static void Axis(int joystick, int axis, float value)
    {
        // Unity's axis names count joystick slots from 1, so slot index 0 of the names array is
        // "joystick 1".
        Input.SetAxis("joystick " + joystick + " axis " + axis, value);
    }

    [Fact]
    public void EachOfTheElevenGamepadSlotsDrivesItsOwnPlayersCarGunnerAndCharacter()
    {
        // Android: the engine's joysticks by slot; phones have no keyboard.
        Application.platform = RuntimePlatform.Android;
        // One pad is present while the lobby loads; after that the name list fills only slots 1
        // and 11, with empty strings for the slots between.
        Input.SetJoystickNames("Pad");
        Lobby();
        var names = Enumerable.Repeat("", 11).ToArray();
        names[0] = names[10] = "Pad";
        Input.SetJoystickNames(names);
        // Two frames let the lobby notice the changed joystick list.
        EngineLoop.Step(2);
        // Player 1 (index 1) gets slot 11, and player 0 has just its single pad, as there is no
        // keyboard on Android.
        Assert.Equal("Controller 11", ControlAssignment.LobbyInputsForPlayer(1).Single().Label);
        Assert.Single(ControlAssignment.LobbyInputsForPlayer(0));
        GameObject one = Spawn(0), two = Spawn(1);
        UseAllRoles(one);
        UseAllRoles(two);
        var character = one.GetComponent<CharacterInput>();
        var car = one.GetComponent<CarInput>();
        var gunner = one.GetComponent<HelicopterGunnerInput>();
        var other = two.GetComponent<CharacterInput>();
        // Left stick right and down, both triggers (right 0.55), right stick right and up.
        foreach (var (axis, value) in new[] { (1, 0.6f), (2, 0.5f), (7, 1f), (8, 0.55f), (3, 0.6f), (4, -0.8f) })
            Axis(1, axis, value);
        EngineLoop.Step();
        Assert.Equal((0.6f, true, true, true), (character.Movement, character.Duck, character.Jump, character.Fire));
        // The right stick's vertical axis is read upside down, so the raw (0.6, -0.8) becomes an
        // aim of (0.6, 0.8).
        Near(new Vector2(0.6f, 0.8f), character.RelativeAim(Vector2.zero));
        // Past the dead zones, scaled: right trigger 0.5 less left trigger 1; stick (0.6 - 0.2) / 0.8.
        Assert.Equal(-0.5f, car.DesiredSpeed, 4);
        Assert.Equal(0.5f, car.ClockwiseRotation, 4);
        Assert.True(gunner.Fire);
        Near(new Vector2(0.6f, 0.8f), gunner.RelativeAim(Vector2.zero));
        // Player 2's pad is in slot 11, so the slot 1 axes leave its character idle.
        Assert.Equal((0f, false), (other.Movement, other.Fire));
        // Slot 11's left stick moves player 2 alone; player 1 keeps its 0.6.
        Axis(11, 1, -1);
        EngineLoop.Step();
        Assert.Equal((-1f, 0.6f), (other.Movement, character.Movement));

        // Fire holds until the trigger falls to 0.2.
        Axis(1, 8, 0.3f);
        // At 0.3 the trigger is still above 0.2, so fire holds; 0.15 below releases it.
        EngineLoop.Step();
        Assert.True(gunner.Fire);
        Axis(1, 8, 0.15f);
        EngineLoop.Step();
        Assert.False(gunner.Fire);

        // A leaves a seat on the frame it goes down; Start opens the menu and B closes it.
        Input.SetKey("joystick 1 button 0", true);
        EngineLoop.Step();
        // The A button in slot 1 reaches only player 1's passenger role.
        Assert.Equal((true, false), (one.GetComponent<PassengerInput>().Exit, two.GetComponent<PassengerInput>().Exit));
        EngineLoop.Step();
        Assert.False(one.GetComponent<PassengerInput>().Exit);
        Input.SetKey("joystick 1 button 0", false);
        // Button 10 of slot 11 is player 2's Start, which opens the menu that B in slot 1 then
        // closes, so any player's pad works the menu.
        Input.SetKey("joystick 11 button 10", true);
        EngineLoop.Step();
        Assert.True(Menu.activeSelf);
        Input.SetKey("joystick 11 button 10", false);
        Input.SetKey("joystick 1 button 1", true);
        EngineLoop.Step();
        Assert.False(Menu.activeSelf);
    }

    [Fact]
    public void AnActiveDeviceWinsAnIdleOneIsKeptAndAnUnavailableOneIsDropped()
    {
        Lobby();
        var pad = Pad();
        EngineLoop.Step(2);
        // After the push, player 0 holds two lobby inputs, the keyboard and this pad, so the
        // spawned character has two processors to choose between.
        Push(pad, -1, 0);
        Assert.Equal(2, ControlAssignment.LobbyInputsForPlayer(0).Count);
        var character = Spawn(0).GetComponent<CharacterInput>();
        character.SetUsed(true);
        EngineLoop.Step();
        // Both idle: the gamepad is preferred.
        Assert.Equal(typeof(XboxishGamepadCharacterInput), character.GetCurrentProcessorType());
        Input.SetKey(KeyCode.D, true);
        EngineLoop.Step();
        Assert.Equal((typeof(KeyboardAndMouseCharacterInput), 1f), (character.GetCurrentProcessorType(), character.Movement));
        Input.SetKey(KeyCode.D, false);
        // With D released for two frames the keyboard stays current while reading zero; an idle
        // device is not swapped out.
        EngineLoop.Step(2);
        Assert.Equal((typeof(KeyboardAndMouseCharacterInput), 0f), (character.GetCurrentProcessorType(), character.Movement));
        pad.LeftStick.X = 1;
        EngineLoop.Step();
        Assert.Equal((typeof(XboxishGamepadCharacterInput), 1f), (character.GetCurrentProcessorType(), character.Movement));
        pad.LeftStick.X = 0;
        EngineLoop.Step(2);
        Assert.Equal(typeof(XboxishGamepadCharacterInput), character.GetCurrentProcessorType());
        // Moving the mouse is keyboard-and-mouse activity.
        Input.mousePosition = new Vector3(200, 100, 0);
        EngineLoop.Step();
        Assert.Equal(typeof(KeyboardAndMouseCharacterInput), character.GetCurrentProcessorType());
        pad.LeftStick.X = 1;
        EngineLoop.Step();
        Assert.Equal(typeof(XboxishGamepadCharacterInput), character.GetCurrentProcessorType());
        // Once the pad is detached, the character falls back to the keyboard and its movement
        // reads zero.
        InputManager.DetachDevice(pad);
        EngineLoop.Step();
        Assert.Equal((typeof(KeyboardAndMouseCharacterInput), 0f), (character.GetCurrentProcessorType(), character.Movement));
    }

    // Fingers 1 and 2 on the permanent system's movement and aim sliders, at these offsets in slider radii.
    static void Touch(TouchPhase phase, Vector2 movement, Vector2 aim)
    {
        // The sliders belong to the UI, so their screen points come from the UI camera rather than
        // the main one.
        var camera = Utility.UICamera;
        Vector2 At(string part, Vector2 offset)
        {
            // The true argument lets GetComponentInChildren find the slider even when its object
            // is inactive.
            var slider = Utility.PermanentSystem.Find("Input/Shared Touch Controls/" + part).GetComponentInChildren<Slider>(true);
            return ScreenPoint(camera, slider.transform.position + (Vector3)(offset * slider.radius));
        }
        // Both fingers share one phase, and one frame is stepped so the roles read them.
        Input.SetTouches(new Touch { fingerId = 1, phase = phase, position = At("Movement", movement) }, new Touch { fingerId = 2, phase = phase, position = At("Aim", aim) });
        EngineLoop.Step();
    }

    [Fact]
    public void ATouchPlayerJoinsTheLobbyItsSlidersMoveAndAimAndTouchButtonsLeaveASeatAndOpenTheMenu()
    {
        // An iPhone platform with touch support makes the touchscreen the lobby's only input.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Input.touchSupported = true;
        // The start's scenes: the touchscreen is the lobby's player 1, who taps Start and plays the level.
        Scenes.RegisterAll();
        Application.LoadLevel(LevelLoader.LobbySceneName);
        // Five frames load the lobby and the permanent system it needs, as LevelTests.Lobby also
        // does.
        EngineLoop.Step(5);
        Assert.IsType<TouchLobbyInput>(Assert.Single(ControlAssignment.LobbyInputsForPlayer(0)).CurrentProcessor);
        Click(UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Single(item => item.name == "Start"));
        EngineLoop.Step(3);
        Assert.Equal(Scenes.LevelName, Application.loadedLevelName);
        var player = Assert.Single(Player.ActivePlayers).gameObject;
        var character = player.GetComponent<CharacterInput>();
        Assert.Equal(typeof(TouchCharacterInput), character.GetCurrentProcessorType());
        var controls = Utility.PermanentSystem.Find("Input/Shared Touch Controls");
        bool Shown(string name) => controls.Find(name).gameObject.activeInHierarchy;
        // The character's controls show the movement and aim sliders and hide the vehicle
        // controls.
        Assert.Equal((true, true, false, false), (Shown("Movement"), Shown("Aim"), Shown("Forwards Backwards"), Shown("Exit Vehicle")));

        // A movement of (0.8, 0.6) gives 0.8 sideways and a jump, as it points upward; an aim of
        // 0.9 radii fires, and the aim equals its offset.
        Touch(TouchPhase.Began, new Vector2(0.8f, 0.6f), new Vector2(0, 0.9f));
        Assert.Equal(0.8f, character.Movement, 4);
        Assert.True(character.Jump && character.Fire);
        Near(new Vector2(0, 0.9f), character.RelativeAim(Vector2.zero));
        Assert.True(Shown("Movement/Boundary/Jump Highlight/Active") && Shown("Aim/Boundary/Fire Highlight/Active"));
        // Held, the movement runs the character right.
        var avatar = player.GetComponent<Player>().Avatar.transform;
        for (int i = 0; i < 30; i++)
            Touch(TouchPhase.Stationary, new Vector2(0.8f, 0), new Vector2(0, 0.9f));
        Assert.True(avatar.position.x > 0.5f, avatar.position.ToString());
        // Inside the movement dead zone; aiming short of the rim does not fire.
        Touch(TouchPhase.Moved, new Vector2(0.3f, -0.7f), new Vector2(0.5f, 0));
        // The horizontal 0.3 lies in the dead zone and gives 0, while -0.7 downward ducks; an aim
        // of 0.5 radii does not fire.
        Assert.Equal((0f, false, true, false), (character.Movement, character.Jump, character.Duck, character.Fire));
        Near(new Vector2(0.5f, 0), character.RelativeAim(Vector2.zero));
        // With no touches the movement, duck and fire reset, but the aim keeps its last value,
        // (0.5, 0).
        Input.SetTouches();
        EngineLoop.Step();
        Assert.Equal((0f, false, false), (character.Movement, character.Duck, character.Fire));
        Near(new Vector2(0.5f, 0), character.RelativeAim(Vector2.zero));

        // A passenger sees only the exit button.
        character.SetUsed(false);
        var passenger = player.GetComponent<PassengerInput>();
        passenger.SetUsed(true);
        EngineLoop.Step();
        Assert.Equal((false, true), (Shown("Movement"), Shown("Exit Vehicle")));
        var exit = controls.Find("Exit Vehicle").GetComponent<Button>();
        Assert.Equal("Exit Vehicle", exit.Text);
        // The exit is set on the frame after the click and cleared on the frame after that.
        Click(exit);
        EngineLoop.Step();
        Assert.True(passenger.Exit);
        EngineLoop.Step();
        Assert.False(passenger.Exit);

        var pause = Utility.PermanentSystem.Find("Input/Touch/Pause").GetComponent<Button>();
        Assert.True(pause.gameObject.activeSelf);
        Click(pause);
        EngineLoop.Step();
        Assert.True(Menu.activeSelf);
        // A player that goes takes its touch controls with it.
        UnityEngine.Object.DestroyImmediate(player);
        Assert.False(controls.gameObject.activeSelf);
    }
}
