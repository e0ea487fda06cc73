/*
 * Drives the game's lobby through a scripted engine loop: each fact builds scene objects, feeds
 * simulated keys, gamepad sticks, mouse presses and button clicks, steps frames, and asserts on
 * player columns, colours, texts and which objects are active. The helpers Click, Tap, Push, Pad
 * and Mouse each turn one user action into input state plus the frame steps the engine needs to
 * notice it. PermanentSystem and Lobby build the shared scene, and Lobby must run before anything
 * reads lobby inputs, because it steps frames until the present devices are placed. Several facts
 * lean on static game state such as LobbyGameMode.Mode, LobbyLevelSelect.Index and the gamepad
 * table.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using Xunit;
using static Scenes;

// The lobby: device buttons in player columns, buttons and screens, mode, difficulty, colours, level and
// start, and the networked lobby on the stand-in's single peer as server. The scene helpers here are shared with
// InputTests.
public class LobbyTests : GameTest
{
    /// <summary>
    /// Orange marks both the heading of the column a dragged button would drop into and the text of
    /// the button a gamepad highlights; the asserts compare it exactly, so it must match the game's
    /// value.
    /// </summary>
    static readonly Color DragTargetColor = new Color32(255, 143, 56, 255);

    internal static void Click(Component button)
    {
        var item = button.GetComponent<tk2dUIItem>();
        // Press and Release follow each other with no frame step between, and the facts assert
        // straight after Click (firstPresses is 1 at once), so a click is handled within this
        // call.
        item.Press();
        item.Release();
    }

    internal static void Tap(KeyCode key)
    {
        // The key is held for exactly one frame and released for one. Two taps of D therefore move
        // the keyboard two columns, from 0 to 2.
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    internal static void Push(InputDevice pad, float x, float y)
    {
        // One frame deflected, then one frame centred. The centred frame matters because a held
        // stick moves only once, so back-to-back pushes each count as a separate move.
        pad.LeftStick.X = x;
        pad.LeftStick.Y = y;
        EngineLoop.Step();
        pad.LeftStick.X = pad.LeftStick.Y = 0;
        EngineLoop.Step();
    }

    internal static InputDevice Pad(string name = "Pad")
    {
        // The device joins the lobby only after frames are stepped. The first pad named "Pad"
        // shows up as the label "Pad 1".
        var pad = new InputDevice(name);
        InputManager.AttachDevice(pad);
        return pad;
    }

    static GameObject Screen(string name, bool active = false, params Type[] types)
    {
        // Prepend puts ActivateExclusively first on every screen. Screens start inactive unless
        // asked, so a fact turns each one on when it needs it.
        var go = New(name, null, types.Prepend(typeof(ActivateExclusively)).ToArray());
        go.SetActive(active);
        return go;
    }

    // The start's permanent system.
    internal static Transform PermanentSystem()
    {
        Transform root = null;
        // Build runs the lambda to make the scene, and the root is captured from inside it by the
        // loader's scene name.
        EngineLoop.Build(() =>
        {
            Scenes.PermanentSystem();
            root = GameObject.Find("/" + PermanentSystemLoader.PermanentSystemSceneName).transform;
        });
        // The gamepad table is made once a process (XboxishGamepad's static constructor) and keeps its pads' edge
        // state and last frame; a fresh run starts them clean.
        for (int i = 0; i < 11; i++)
            foreach (var pad in XboxishGamepad.Get(i))
                foreach (var field in typeof(XboxishGamepad).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    field.SetValue(pad, field.FieldType == typeof(int) ? -1 : (object)false);
        return root;
    }

    // The permanent system and the lobby's player screen (ControlAssignment with all its fields), stepped until the
    // lobby inputs exist and the devices present have been placed; more builds the test's own screens.
    internal static ControlAssignment Lobby(Action more = null)
    {
        // The permanent system is built and its pads reset in a Build of its own, before the lobby
        // objects.
        PermanentSystem();
        ControlAssignment a = null;
        EngineLoop.Build(() =>
        {
            // Tagging MainCamera makes Camera.main resolve, which Mouse needs for ScreenPoint.
            // Placing it at z -10 keeps world points at z 0 in front of it.
            var camera = New("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            New("Lobby Input Manager", null, typeof(LobbyInputManager));
            // The player screen is active from the start. Its name "Players" is checked again
            // after a level loads, when it must be gone.
            var t = Screen("Players", true).transform;
            a = Scenes.PlayerScreen(t.gameObject);
            // The extra screens are made in the same Build, so they exist before the first frames
            // are stepped.
            more?.Invoke();
        });
        // Eight frames let the lobby inputs appear and place the devices already attached. Facts
        // step further when they need the button animations to settle.
        EngineLoop.Step(8);
        return a;
    }

    static Draggable InputButton(string label)
    {
        // Single throws if no button or several buttons carry the label, so the labels in a scene
        // must be unique.
        return UnityEngine.Object.FindObjectsOfType<Draggable>().Single(d => d.Text == label);
    }

    static int ColumnOf(LobbyInput input)
    {
        // Searches player columns 0 to 3 in order and returns -1 when the input is in none of
        // them, meaning it has been set aside.
        return Enumerable.Range(0, 4).Where(i => ControlAssignment.LobbyInputsForPlayer(i).Contains(input)).DefaultIfEmpty(-1).First();
    }

    static LobbyInput Keyboard
    {
        // Exactly one lobby input must have the keyboard-and-mouse processor, or Single throws.
        get { return LobbyInput.All.Single(i => i.CurrentProcessor is KeyboardAndMouseLobbyInput); }
    }

    [Fact]
    public void EachDeviceIsAButtonThatLeftAndRightMoveBetweenThePlayerColumnsOrSetAside()
    {
        var assignment = Lobby();
        // With only the keyboard present, the one-controller instructions are shown.
        Assert.True(assignment.instructionsOneController.activeSelf);
        var pad = Pad();
        // Sixty frames let the buttons ease into the positions asserted below.
        EngineLoop.Step(60);
        LobbyInput keyboard = Keyboard, gamepad = LobbyInput.All.Single(i => i.Label == "Pad 1");
        // Devices fill columns in the order they arrive: the keyboard in 0, the new pad in 1.
        Assert.Equal(new[] { 0, 1 }, new[] { ColumnOf(keyboard), ColumnOf(gamepad) });
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Draggable>().Length);
        var button = InputButton("Keyboard and Mouse");
        // The columns sit 4 apart: -8 for column 0, -4 for column 1, so 0 for column 2 and 4 for
        // column 3. The set-aside area is at 8, as asserted later.
        Assert.Equal(-8, button.transform.localPosition.x, 2);
        Assert.Equal(-4, InputButton("Pad 1").transform.localPosition.x, 2);
        var shadow = button.transform.Find("Text/Text Shadow").GetComponent<tk2dTextMesh>();
        // The shadow repeats the label and is dark, with a red component of 0.
        Assert.Equal(("Keyboard and Mouse", 0f), (shadow.text, shadow.color.r));
        Assert.True(assignment.instructionsBoth.activeSelf);
        // Heading index 2 is greyed while its column is empty. It takes the regular colour once
        // the keyboard moves in.
        Assert.Equal(Button.UnavailableTextColor, assignment.playerHeadings[2].color);

        // Left from column 0 keeps the keyboard in column 0.
        Tap(KeyCode.A);
        Assert.Equal(0, ColumnOf(keyboard));
        Tap(KeyCode.D);
        Tap(KeyCode.D);
        Assert.Equal(2, ColumnOf(keyboard));
        Assert.Equal(ControlAssignment.regularPlayerHeadingColor, assignment.playerHeadings[2].color);
        // A held stick moves once.
        pad.LeftStick.X = 1;
        // The stick is held for three frames yet moves the pad only one column, from 1 to 2.
        EngineLoop.Step(3);
        pad.LeftStick.X = 0;
        EngineLoop.Step();
        Assert.Equal(2, ColumnOf(gamepad));
        // The first push moves the pad from 2 to 3. The second goes right past the last column and
        // sets it aside, giving -1.
        Push(pad, 1, 0);
        Push(pad, 1, 0);
        Assert.Equal(-1, ColumnOf(gamepad));
        EngineLoop.Step(60);
        Assert.Equal(8, InputButton("Pad 1").transform.localPosition.x, 2);
        // Left from the set-aside inputs brings the pad back, into the last column.
        Push(pad, -1, 0);
        Assert.Equal(3, ColumnOf(gamepad));
        // PlayerCount counts only inputs in columns: the keyboard in 2 and the pad in 3 make 2.
        Assert.Equal(2, ControlAssignment.PlayerCount());
    }

    // The left mouse button pressed (or released) at that point of the world; the engine sees it on the next frame.
    internal static void Mouse(Vector3 world, bool down)
    {
        // ScreenPoint projects the world point through Camera.main, so the lobby camera has to
        // exist first.
        Input.mousePosition = ScreenPoint(Camera.main, world);
        Input.SetKey("mouse 0", down);
    }

    [Fact]
    public void ADraggedButtonDropsIntoTheNearestColumn()
    {
        var assignment = Lobby();
        var button = InputButton("Keyboard and Mouse");
        // Sixty frames let the button finish moving before it is grabbed at its position.
        EngineLoop.Step(60);
        Mouse(button.transform.position, true);
        EngineLoop.Step();
        // Only the cursor moves here. The button stays pressed from the frame before, so this is a
        // drag.
        Input.mousePosition = ScreenPoint(Camera.main, new Vector3(0.5f, 1, 0));
        EngineLoop.Step(2);
        // While dragged, the button's x follows the cursor exactly.
        Assert.Equal(0.5f, button.transform.position.x, 3);
        // At x 0.5 the nearest column is index 2, which sits at 0 on the 4-apart spacing, so its
        // heading lights up as the drop target.
        Assert.Equal(DragTargetColor, assignment.playerHeadings[2].color);
        Mouse(new Vector3(0.5f, 1, 0), false);
        EngineLoop.Step(2);
        // Releasing over that point drops the keyboard into column 2.
        Assert.Equal(2, ColumnOf(Keyboard));

        Mouse(button.transform.position, true);
        EngineLoop.Step();
        // At x 9 the nearest slot is the set-aside area at 8, so the keyboard leaves all columns
        // and no players remain.
        Mouse(new Vector3(9, 0, 0), true);
        EngineLoop.Step();
        Mouse(new Vector3(9, 0, 0), false);
        EngineLoop.Step(2);
        Assert.Equal(-1, ColumnOf(Keyboard));
        Assert.Equal(0, ControlAssignment.PlayerCount());
    }

    [Fact]
    public void ButtonsAreHighlightedAndPressedWithAGamepadAndClickedWithTheMouse()
    {
        Button first = null, hidden = null, last = null, plain = null;
        GameObject menu = null, next = null;
        Lobby(() =>
        {
            // Menu stays inactive during the build and is switched on afterwards.
            menu = Screen("Menu");
            // A button without a tk2dUIItem takes the engine's mouse events on its collider.
            plain = New("Plain", menu.transform, typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
            Text("Text", plain.transform);
            plain.transform.position = new Vector3(4, -4, 0);
            // As the default, First is what a gamepad highlights first.
            first = NewButton("First", menu.transform, "First");
            hidden = NewButton("Hidden", menu.transform);
            last = NewButton("Last", menu.transform);
            first.isDefault = true;
            // Down from First leads to Hidden, which is switched off, so navigation follows
            // Hidden's own Down on to Last.
            first.Down = hidden;
            hidden.Down = last;
            last.Up = first;
            hidden.gameObject.SetActive(false);
            next = Screen("Next");
            // Pressing Last turns on Next. The fact expects Menu to go inactive when Next opens.
            last.gameObject.AddComponent<ActivateSomethingOnButtonPress>().toActivate = next;
        });
        menu.SetActive(true);
        int firstPresses = 0;
        first.Pressed += () => firstPresses++;
        var firstText = first.GetComponentInChildren<tk2dTextMesh>();
        // Keyboard and mouse: nothing is highlighted; a click presses.
        Assert.Equal(Color.white, firstText.color);
        Click(first);
        Assert.Equal(1, firstPresses);
        int plainPresses = 0;
        plain.Pressed += () => plainPresses++;
        Mouse(plain.transform.position, true);
        EngineLoop.Step();
        // The plain button counts as down while the mouse is held, but Pressed fires only on
        // release.
        Assert.Equal((0, true), (plainPresses, plain.IsDownNow));
        Mouse(plain.transform.position, false);
        EngineLoop.Step();
        Assert.Equal((1, false), (plainPresses, plain.IsDownNow));

        var pad = Pad();
        EngineLoop.Step(2);
        // Two frames after a pad is attached, the default button is highlighted.
        Assert.Equal(DragTargetColor, firstText.color);
        // Down skips the switched-off button.
        Push(pad, 0, -1);
        Assert.Equal(Color.white, firstText.color);
        Assert.Equal(DragTargetColor, last.GetComponentInChildren<tk2dTextMesh>().color);
        // Action1 presses the highlighted Last, not First, so firstPresses stays at 1.
        pad.Action1.Value = 1;
        EngineLoop.Step(2);
        Assert.Equal(1, firstPresses);
        Assert.True(next.activeSelf);
        Assert.False(menu.activeSelf);
    }

    static LobbyError ErrorScreen(string designedText)
    {
        var screen = Screen("Error", false, typeof(LobbyError));
        var error = screen.GetComponent<LobbyError>();
        // The designed text is kept when the game shows no text of its own. GameSummary's screen
        // is given an empty text and must write its own message.
        error.messageLabel = Text("Message", screen.transform, designedText);
        error.okButton = NewButton("OK", screen.transform, "OK");
        return error;
    }

    [Fact]
    public void VersusNeedsTwoPlayersAndTeamVersusThreeAndTheStarterEditionLocksBoth()
    {
        GameModeSelect select = null;
        GameModeDisplay display = null;
        Lobby(() =>
        {
            var t = Screen("Mode", false, typeof(GameModeSelect)).transform;
            select = t.GetComponent<GameModeSelect>();
            select.campaignButton = NewButton("Campaign", t, "Campaign");
            select.versusButton = NewButton("Versus", t, "Versus");
            select.teamVersusButton = NewButton("Team Versus", t, "Team Versus");
            select.campaignCaption = Text("Campaign Caption", t);
            select.versusCaption = Text("Versus Caption", t);
            select.teamVersusCaption = Text("Team Versus Caption", t);
            // A single lock icon stands for every locked mode.
            select.lockIcons = new[] { New("Lock", t) };
            select.starterEditionRestrictionsScreen = ErrorScreen("The starter edition has the campaign only.");
            var summary = Screen("Summary", false, typeof(GameModeDisplay));
            select.nextScreen = summary;
            display = summary.GetComponent<GameModeDisplay>();
            display.label = Text("Mode", summary.transform);
            (display.campaignButton, display.versusButton, display.teamVersusButton) = (select.campaignButton, select.versusButton, select.teamVersusButton);
            display.difficultyRow = New("Difficulty", summary.transform);
            display.teamsRow = New("Teams", summary.transform);
        });
        var mode = select.gameObject;
        var error = select.starterEditionRestrictionsScreen;
        // Two pads plus the keyboard make three players.
        Pad();
        Pad();
        EngineLoop.Step(2);
        mode.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(3, ControlAssignment.PlayerCount());
        // Starter-edition restrictions are in effect from the start, so the lock is shown.
        Assert.True(select.lockIcons[0].activeSelf);
        // Each locked mode opens the error screen in place of the mode screen. OK returns to the
        // mode screen, and the mode stays Campaign.
        foreach (var button in new[] { select.versusButton, select.teamVersusButton })
        {
            Click(button);
            Assert.True(error.gameObject.activeSelf);
            Assert.False(mode.activeSelf);
            Assert.Equal("The starter edition has the campaign only.", error.messageLabel.text);
            Click(error.okButton);
            Assert.True(mode.activeSelf);
            Assert.Equal(GameMode.Campaign, LobbyGameMode.Mode);
        }

        // With the restrictions lifted, one frame is enough to hide the lock.
        Utility.StarterEditionRestrictionsInEffect = false;
        EngineLoop.Step();
        Assert.False(select.lockIcons[0].activeSelf);
        Click(select.teamVersusButton);
        Assert.Equal(GameMode.TeamVersus, LobbyGameMode.Mode);
        EngineLoop.Step();
        // Team versus shows the teams row and hides the difficulty row.
        Assert.Equal(("Team Versus", false, true), (display.label.text, display.difficultyRow.activeSelf, display.teamsRow.activeSelf));

        // With two players team versus is refused (its caption flashes); versus still goes.
        mode.SetActive(true);
        // Detaching a pad leaves two players: the keyboard and one pad.
        InputManager.DetachDevice(InputManager.Devices[1]);
        EngineLoop.Step(2);
        // Team versus is greyed as unavailable with two players.
        Assert.Equal(Button.UnavailableTextColor, select.teamVersusButton.UnhighlightedTextColor);
        Click(select.teamVersusButton);
        // Five frames give the refused caption time to change colour; the mode screen stays open.
        EngineLoop.Step(5);
        Assert.True(mode.activeSelf);
        Assert.NotEqual(Color.white, select.teamVersusCaption.color);
        Click(select.versusButton);
        EngineLoop.Step();
        Assert.Equal((GameMode.Versus, "Versus", false, false), (LobbyGameMode.Mode, display.label.text, display.difficultyRow.activeSelf, display.teamsRow.activeSelf));

        mode.SetActive(true);
        // With only one player, versus is refused as well. The mode still reads Versus because it
        // was kept from the earlier pick, and the screen stays open.
        InputManager.DetachDevice(InputManager.Devices[0]);
        EngineLoop.Step(2);
        Click(select.versusButton);
        Assert.Equal(GameMode.Versus, LobbyGameMode.Mode);
        Assert.True(mode.activeSelf);
        // Campaign goes ahead with one player and shows the difficulty row.
        Click(select.campaignButton);
        EngineLoop.Step();
        Assert.Equal(("Campaign", true, false), (display.label.text, display.difficultyRow.activeSelf, display.teamsRow.activeSelf));
    }

    [Fact]
    public void DifficultyCyclesBeginnerRegularExpertAndShowsItsStarsAndName()
    {
        Button cycle = null;
        DifficultyDisplay display = null;
        EngineLoop.Build(() =>
        {
            // No lobby is needed here: a lone button with CycleDifficulty and a display.
            cycle = NewButton("Difficulty", null);
            cycle.gameObject.AddComponent<CycleDifficulty>();
            display = New("Display").AddComponent<DifficultyDisplay>();
            display.label = Text("Name", display.transform);
            display.stars = Enumerable.Range(0, 3).Select(i => New("Star", display.transform, typeof(SmoothDampTowards)).GetComponent<SmoothDampTowards>()).ToArray();
            // Star 1 starts raised, matching the starting difficulty of Regular.
            display.stars[1].transform.localPosition = new Vector3(0, 1, 0);
        });
        EngineLoop.Step();
        Assert.Equal("Regular", display.label.text);
        // From Regular, the clicks go to Expert, then Beginner, then back to Regular. After 60
        // frames the chosen star eases to y 1 and the others to 0.
        foreach (var (name, selected) in new[] { ("Expert", 2), ("Beginner", 0), ("Regular", 1) })
        {
            Click(cycle);
            EngineLoop.Step(60);
            Assert.Equal(name, display.label.text);
            for (int i = 0; i < 3; i++)
                Assert.Equal(i == selected ? 1 : 0, display.stars[i].transform.localPosition.y, 2);
        }
    }

    static CustomizeColor ColorRow(CustomizeColor.ColorType type)
    {
        // The row starts inactive and is switched on when its turn comes.
        var row = Screen(type + " Colour", false, typeof(CustomizeColor)).GetComponent<CustomizeColor>();
        var t = row.transform;
        row.type = type;
        // The sample prototype carries a child tk2dSprite swatch.
        row.prototypeColorSample = NewButton("Sample", t).gameObject;
        New("Swatch", row.prototypeColorSample.transform).AddComponent<tk2dSprite>();
        row.defaultButton = NewButton("Default", t).gameObject;
        row.leftArrow = NewButton("Left", t).gameObject;
        row.rightArrow = NewButton("Right", t).gameObject;
        // Four player markers, with P2 offset so easing can be checked, plus a single marker.
        row.playerLabels = Enumerable.Range(1, 4).Select(i => New("P" + i, t, typeof(SmoothDampTowards))).ToArray();
        row.playerLabels[1].transform.localPosition = new Vector3(0, -1, 0);
        row.singlePlayerLabel = New("You", t, typeof(SmoothDampTowards));
        return row;
    }

    static void Near(Color expected, Color actual)
    {
        // Compares the sum of the red, green and blue differences against 0.05 and ignores alpha.
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.05f, expected + " != " + actual);
    }

    [Fact]
    public void EachPlayerPicksColoursWithDefaultMatchingAndRandomChoicesKeptPerPlayerAndSaved()
    {
        CustomizeColor body = null, helmet = null, face = null;
        ColorModels models = null;
        Lobby(() =>
        {
            (body, helmet, face) = (ColorRow(CustomizeColor.ColorType.Body), ColorRow(CustomizeColor.ColorType.Helmet), ColorRow(CustomizeColor.ColorType.Face));
            New("Data Manager", null, typeof(DataManager));
            models = New("Models", body.transform, typeof(ColorModels)).GetComponent<ColorModels>();
            models.models = Enumerable.Range(0, 4).Select(i =>
            {
                // Each model is a character that stands still (its control off) and aims as its input says.
                var m = New("Model " + i, null, typeof(CharacterControl2D), typeof(CharacterColor), typeof(FlatSprite), typeof(CharacterInput), typeof(EnemyCharacterInput));
                // Turning control off keeps the model where it was placed, 2 apart along x.
                m.GetComponent<CharacterControl2D>().enabled = false;
                m.transform.localPosition = new Vector3(i * 2, 0, 0);
                var c = m.GetComponent<CharacterColor>();
                (c.body, c.face, c.helmet) = (new LinesToChildren[0], m.AddComponent<LinesToChildren>(), m.GetComponent<FlatSprite>());
                c.face.enabled = false;
                return c;
            }).ToArray();
        });
        // The keyboard is player 0 and the pad is player 1.
        var pad = Pad();
        EngineLoop.Step(2);
        body.gameObject.SetActive(true);
        EngineLoop.Step();
        Assert.Equal("Default", body.defaultButton.GetComponentInChildren<tk2dTextMesh>().text);
        var red = CustomizeColor.DefaultBodyColorForPlayer(0);
        // Player 0's default body colour is this red.
        Assert.Equal(new Color32(239, 66, 66, 255), (Color32)red);

        // One D from the keyboard gives player 0 pink. The pad's two pushes leave player 1 on red,
        // as asserted.
        Tap(KeyCode.D);
        Push(pad, 1, 0);
        Push(pad, 1, 0);
        Color pink = new Color32(230, 89, 140, 255);
        Assert.Equal((pink, red), (ControlAssignment.GetPlayerColors(0).Body.Value, ControlAssignment.GetPlayerColors(1).Body.Value));
        // Thirty frames let the markers and models ease.
        EngineLoop.Step(30);
        // Each player's marker sits under its colour: the default button is left of the first colour, 1.4 apart.
        var x0 = body.playerLabels[0].transform.localPosition.x;
        Assert.Equal(x0 + 1.4f, body.playerLabels[1].transform.localPosition.x, 2);
        // The models ease towards the colours (bytes, so they stop a little short).
        Near(pink, models.models[0].bodyColor);
        Near(CharacterColors.MatchingHelmetColorForBodyColor(pink), models.models[0].helmetColor);
        // With two players, the third model is hidden.
        Assert.False(models.models[2].gameObject.activeSelf);

        // Back to the default; a clicked sample is the keyboard player's.
        Tap(KeyCode.A);
        // The default choice is stored as a null body colour.
        Assert.Null(ControlAssignment.GetPlayerColors(0).Body);
        // Sorting by x puts the samples in screen order, so index 3 is the fourth from the left.
        var samples = body.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("Sample")).OrderBy(b => b.transform.localPosition.x).ToArray();
        Click(samples[3]);
        EngineLoop.Step();
        Color orange = new Color32(255, 125, 90, 255);
        // A clicked sample goes to the keyboard player only; player 1 keeps red.
        Assert.Equal((orange, red), (ControlAssignment.GetPlayerColors(0).Body.Value, ControlAssignment.GetPlayerColors(1).Body.Value));

        helmet.gameObject.SetActive(true);
        EngineLoop.Step();
        // The helmet row's default is labelled Match. One D sets a helmet matching pink, even
        // though the body is now orange.
        Assert.Equal("Match", helmet.defaultButton.GetComponentInChildren<tk2dTextMesh>().text);
        Tap(KeyCode.D);
        Assert.Equal(CharacterColors.MatchingHelmetColorForBodyColor(pink), ControlAssignment.GetPlayerColors(0).Helmet.Value);
        Assert.Equal(orange, ControlAssignment.GetPlayerColors(0).Body.Value);

        face.gameObject.SetActive(true);
        EngineLoop.Step();
        Assert.Equal("Random", face.defaultButton.GetComponentInChildren<tk2dTextMesh>().text);
        // By now the choices are in Colors.dat. Clearing the entry and reading the file back
        // restores orange, so the save holds the latest body colour.
        var saved = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Colors.dat"));
        var id = ControlAssignment.GetLocalPlayerID(0);
        LocalPlayerColorAssignments.SetColors(id, new CharacterColors());
        LocalPlayerColorAssignments.Deserialize(new BinaryReader(new MemoryStream(saved)));
        Assert.Equal(orange, LocalPlayerColorAssignments.GetColors(id).Body.Value);
    }

    [Fact]
    public void TheGameStartsOnTheChosenLevelOrAnErrorScreenSaysWhyNot()
    {
        // Loading Harbour creates a marker object, which shows the load happened.
        Application.RegisterLevel("Harbour", () => New("Harbour Marker"));
        GameSummary summary = null;
        var players = Lobby(() =>
        {
            // Campaign has two levels and versus has one.
            var levels = New("Level Select", null, typeof(NetworkView), typeof(LobbyLevelSelect), typeof(RemoteColorAssignments)).GetComponent<LobbyLevelSelect>();
            levels.campaignLevels = new[] { "Harbour", "Office" };
            levels.versusLevels = new[] { "Arena" };
            summary = Screen("Summary", false, typeof(GameSummary)).GetComponent<GameSummary>();
            summary.startGameButton = NewButton("Start", summary.transform, "Start Game");
            summary.errorScreen = ErrorScreen("");
            summary.levelSelectScreen = Screen("Level Select Screen").GetComponent<ActivateExclusively>();
        }).gameObject;
        // The keyboard starts in column 0. Three taps of D reach column 3 and the fourth sets it
        // aside, leaving no players.
        for (int i = 0; i < 4; i++)
            Tap(KeyCode.D);
        summary.gameObject.SetActive(true);
        EngineLoop.Step();
        Click(summary.startGameButton);
        var error = summary.errorScreen;
        Assert.Contains("at least one player", error.messageLabel.text);
        // The error replaces the summary, and OK brings the summary back.
        Assert.False(summary.gameObject.activeSelf);
        Click(error.okButton);
        Assert.True(summary.gameObject.activeSelf);

        players.SetActive(true);
        EngineLoop.Step();
        // Left from the set-aside inputs returns the keyboard to the last column.
        Tap(KeyCode.A);
        summary.gameObject.SetActive(true);
        // Index 1 selects Office, which is refused; OK then opens the level select screen.
        LobbyLevelSelect.Index = 1;
        Click(summary.startGameButton);
        Assert.Contains("isn't finished", error.messageLabel.text);
        Click(error.okButton);
        Assert.True(summary.levelSelectScreen.gameObject.activeSelf);

        // Versus has one level: the index is clamped when read.
        LobbyGameMode.Mode = GameMode.Versus;
        // Index 1 read while the mode is versus, which has one level, gives 0.
        Assert.Equal(0, LobbyLevelSelect.Index);
        LobbyGameMode.Mode = GameMode.Campaign;
        LobbyLevelSelect.Index = 0;
        summary.gameObject.SetActive(true);
        Click(summary.startGameButton);
        // The button text changes at once, and the level loads on the next frame.
        Assert.Equal("Loading…", summary.startGameButton.Text);
        EngineLoop.Step();
        Assert.Equal("Harbour", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Harbour Marker"));
        // The lobby's player screen is gone after the load, and its lobby input is inactive.
        Assert.Null(GameObject.Find("Players"));
        Assert.False(LobbyInput.All[0].gameObject.activeSelf);
    }

    [Fact]
    public void OnlineTheServerAppliesSlotClaimsSkipsRemoteSlotsAndTheEnderDisconnects()
    {
        LobbyEnder ender = null;
        var assignment = Lobby(() =>
        {
            var t = New("Ender", null, typeof(LobbyEnder)).transform;
            ender = t.GetComponent<LobbyEnder>();
            ender.backButton = NewButton("Back", t);
            ender.disconnectButton = NewButton("Disconnect", t);
            ender.stopServerButton = NewButton("Stop Server", t);
            ender.connectionScreen = Screen("Connection");
        });
        // Offline, only Back is shown.
        Assert.Equal((true, false, false), (ender.backButton.gameObject.activeSelf, ender.disconnectButton.gameObject.activeSelf, ender.stopServerButton.gameObject.activeSelf));
        Network.InitializeServer(3, 25000, false);
        EngineLoop.Step(2);
        // Once the server starts, slot 0 is ours for the keyboard in column 0.
        Assert.True(PlayerSlotAssignments.SlotAssignedToUs(0));
        Assert.Equal((false, false, true), (ender.backButton.gameObject.activeSelf, ender.disconnectButton.gameObject.activeSelf, ender.stopServerButton.gameObject.activeSelf));
        Tap(KeyCode.D);
        // Moving the keyboard to column 1 claims slot 1 and gives up slot 0.
        Assert.Equal((false, true), (PlayerSlotAssignments.SlotAssignedToUs(0), PlayerSlotAssignments.SlotAssignedToUs(1)));
        Assert.Equal("Player 2", assignment.playerHeadings[1].text);
        Tap(KeyCode.A);

        // The server's assignments give slot 1 to another client, who is named in its column; left and right skip it.
        var ids = new MemoryStream();
        var writer = new BinaryWriter(ids);
        // The payload is a slot count, then a presence flag for each slot. Slot 0 carries the
        // local player's ID, and slot 1 carries three strings, each preceded by true, the last of
        // which names the column.
        writer.Write(4);
        foreach (var slot in new[] { 0, 1, -1, -1 })
        {
            writer.Write(slot >= 0);
            if (slot == 0)
                ControlAssignment.GetLocalPlayerID(0).Serialize(writer);
            else if (slot == 1)
                foreach (var s in new[] { "Steam", "76", "Faraway" })
                {
                    writer.Write(true);
                    writer.Write(s);
                }
        }
        // The two flag arrays mark slots 0 and 1 as taken and only slot 0 as ours.
        Utility.PermanentSystem.GetComponent<NetworkView>().RPC("ReceiveAssignments", RPCMode.All,
            new[] { true, true, false, false }, new[] { true, false, false, false }, ids.ToArray());
        EngineLoop.Step();
        Assert.True(PlayerSlotAssignments.SlotAssignedToAnotherClient(1));
        Assert.Equal("Faraway", assignment.playerHeadings[1].text);
        var online = assignment.GetComponentsInChildren<tk2dTextMesh>().Where(m => m.text == "Online").Single();
        // Slot 1's column shows an Online tag at x -4, the x of column 1.
        Assert.Equal(-4, online.transform.localPosition.x);
        // The count of 2 includes the remote client's player along with the keyboard.
        Assert.Equal(2, ControlAssignment.PlayerCount());
        // Holding D for two frames moves the keyboard from 0 past the remote slot 1 into 2.
        Input.SetKey(KeyCode.D, true);
        EngineLoop.Step(2);
        Assert.Equal(2, ColumnOf(Keyboard));
        Input.SetKey(KeyCode.D, false);

        // Stopping the server counts as a deliberate disconnect: it goes offline and shows the
        // connection screen.
        Click(ender.stopServerButton);
        Assert.True(ClientDisconnection.DeliberateDisconnection);
        Assert.True(NetworkUtility.Offline);
        Assert.True(ender.connectionScreen.activeSelf);
        EngineLoop.Step();
        // One frame later, slot 2 is no longer ours.
        Assert.False(PlayerSlotAssignments.SlotAssignedToUs(2));
    }

    [Fact]
    public void TheExitButtonShowsOnlyOnAndroidTVAndQuits()
    {
        var windows = NewButton("Exit", null);
        windows.gameObject.AddComponent<ExitButton>();
        EngineLoop.Step();
        // On the default platform the exit button hides itself.
        Assert.False(windows.gameObject.activeSelf);
        // Only buttons made after the platform is set to Android show.
        Application.platform = RuntimePlatform.Android;
        var tv = NewButton("Exit", null);
        tv.gameObject.AddComponent<ExitButton>();
        EngineLoop.Step();
        Assert.True(tv.gameObject.activeSelf);
        Click(tv);
        // Clicking the exit button asks the application to quit.
        Assert.True(Application.QuitRequested);
    }
}
