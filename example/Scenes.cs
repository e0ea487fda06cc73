/*
 * Builds each scene of a run from the game's own components and registers every builder with
 * Application under its scene name. The boot scene holds only a LobbyLoader. The lobby and the
 * level each hold a PermanentSystemLoader, and the permanent system is registered as a scene of
 * its own under that loader's scene-name constant. Small helpers create objects and fill the
 * serialized fields the components read. The level chains the prefab builders inside out: the
 * bullet goes into the avatar's launcher, the avatar into the player prefab, and the player prefab
 * into the spawn point's PlayerSpawner.
 */
using System;
using InControl;
using UnityEngine;

/// <summary>
/// The scenes a player runs through, built of the game's own components as the scenes hold them:
/// the boot scene, the lobby, the permanent system and one level.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The one level's name: it is registered as a scene, and it is the only entry of both level
    /// lists the lobby offers.
    /// </summary>
    public const string LevelName = "Rooftop";

    /// <summary>
    /// Registers the scenes in the order LobbyLoader expects: boot (0), "Lobby" (1), then the rest.
    /// </summary>
    public static void RegisterAll()
    {
        // Program loads index 0, so Boot must stay registered first. The lambda defers building,
        // so the LobbyLoader object is created only when the scene loads.
        Application.RegisterLevel("Boot", () => New("Lobby Loader", null, typeof(LobbyLoader)));
        Application.RegisterLevel(LevelLoader.LobbySceneName, Lobby);
        // Registered under the loader's own constant, so the name PermanentSystemLoader uses and
        // this builder cannot drift apart.
        Application.RegisterLevel(PermanentSystemLoader.PermanentSystemSceneName, PermanentSystem);
        Application.RegisterLevel(LevelName, Level);
    }

    /// <summary>
    /// The GameObject constructor adds the components in the order given. SetParent(parent, false)
    /// keeps the new object's default local transform, so it starts at its parent's origin; a null
    /// parent leaves it at the scene root.
    /// </summary>
    public static GameObject New(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Unlike New, the object comes from EngineLoop.NewPrefab and gets its components one at a
    /// time; the level passes these objects to spawners and launchers as templates instead of
    /// placing them.
    /// </summary>
    public static GameObject NewPrefab(string name, params Type[] components)
    {
        var go = EngineLoop.NewPrefab(name);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Returns the mesh rather than its object, so callers can assign it straight to a component's
    /// label field.
    /// </summary>
    public static tk2dTextMesh Text(string name, Transform parent, string text = "")
    {
        var mesh = New(name, parent).AddComponent<tk2dTextMesh>();
        mesh.text = text;
        return mesh;
    }

    /// <summary>
    /// A button that keyboard and mouse players click through its tk2dUIItem.
    /// </summary>
    public static Button NewButton(string name, Transform parent, string label = "")
    {
        // Program's click: tokens find the tk2dUIItem by its object's name, so the name given here
        // is what an input line must use. The label becomes a child named Text.
        var go = New(name, parent, typeof(tk2dUIItem), typeof(Button));
        Text("Text", go.transform, label);
        return go.GetComponent<Button>();
    }

    public static GameObject MainCamera(Vector3 position)
    {
        var go = New("Main Camera", null, typeof(Camera));
        // Camera.main finds a camera by this tag.
        go.tag = "MainCamera";
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// A static box collider, centred on position.
    /// </summary>
    public static GameObject Block(string name, Vector2 position, Vector2 size, int layer = 0)
    {
        // With no Rigidbody2D attached, Host counts this collider among the statics that dynamic
        // bodies are pushed out of. Host reads only its bounds, so the size and position set here
        // are what it collides with. The layer goes to Host.IgnoresCollision.
        var go = New(name, null, typeof(BoxCollider2D));
        go.transform.position = position;
        go.GetComponent<BoxCollider2D>().size = size;
        go.layer = layer;
        return go;
    }

    public static void Lobby()
    {
        New("Permanent System Loader", null, typeof(PermanentSystemLoader));
        MainCamera(new Vector3(0, 0, -10));
        New("Lobby Input Manager", null, typeof(LobbyInputManager));
        // Level Select gets a NetworkView and RemoteColorAssignments beside LobbyLevelSelect.
        var levels = New("Level Select", null, typeof(NetworkView), typeof(LobbyLevelSelect), typeof(RemoteColorAssignments)).GetComponent<LobbyLevelSelect>();
        // Both lists share one array, so campaign and versus each offer only LevelName.
        levels.campaignLevels = levels.versusLevels = new[] { LevelName };

        PlayerScreen(New("Control Assignment"));

        // GameSummary's level-select screen is the ActivateExclusively on its own object, not a
        // separate screen.
        var screen = New("Game Summary", null, typeof(ActivateExclusively), typeof(GameSummary));
        var summary = screen.GetComponent<GameSummary>();
        summary.startGameButton = NewButton("Start", screen.transform, "Start Game");
        summary.levelSelectScreen = screen.GetComponent<ActivateExclusively>();
        var errorScreen = New("Error", null, typeof(ActivateExclusively), typeof(LobbyError));
        var error = errorScreen.GetComponent<LobbyError>();
        error.messageLabel = Text("Message", errorScreen.transform, "The starter edition has the campaign only.");
        error.okButton = NewButton("OK", errorScreen.transform, "OK");
        summary.errorScreen = error;
        // The error screen starts inactive; GameSummary holds it as errorScreen.
        errorScreen.SetActive(false);
    }

    /// <summary>
    /// The lobby's player screen: ControlAssignment on the given object, with its headings and prototypes.
    /// </summary>
    public static ControlAssignment PlayerScreen(GameObject screen)
    {
        // Fills ControlAssignment's serialized fields on the object it is given and returns the
        // component.
        var assignment = screen.AddComponent<ControlAssignment>();
        var t = assignment.transform;
        assignment.playerHeadings = new tk2dTextMesh[4];
        for (int i = 0; i < 4; i++)
        {
            assignment.playerHeadings[i] = Text("Player " + (i + 1), t);
            // Headings sit 4 units apart at y = 3: i = 0 gives x = -8 and i = 3 gives x = 4, which
            // leaves x = 8 for the Not Playing heading.
            assignment.playerHeadings[i].transform.localPosition = new Vector3(i * 4 - 8, 3, 0);
        }
        // The second heading's colour is read as the drag-target colour.
        assignment.playerHeadings[1].color = new Color32(255, 143, 56, 255);
        assignment.deactivatedHeading = Text("Not Playing", t);
        assignment.deactivatedHeading.transform.localPosition = new Vector3(8, 3, 0);
        assignment.deactivatedHeading.color = Button.UnavailableTextColor;
        assignment.offBottomOfScreen = New("Off Bottom Of Screen", t).transform;
        assignment.offBottomOfScreen.localPosition = new Vector3(0, -10, 0);
        // The prototype carries a 3D BoxCollider, which is not a Collider2D, so Host's 2D contact
        // pass does not see it. Its children are a Background and a shadowed Text.
        var input = New("Input Button", t, typeof(BoxCollider), typeof(SmoothDampTowards), typeof(Draggable));
        New("Background", input.transform);
        Text("Text", input.transform).gameObject.AddComponent<TextShadower>();
        assignment.prototypeInputButton = input.GetComponent<Draggable>();
        // The prototype label reads "Online".
        assignment.prototypeAssignedElsewhereLabel = Text("Assigned Elsewhere", t, "Online").gameObject;
        // The five instruction objects are empty children of the screen.
        assignment.instructionsDragAndDrop = New("Drag And Drop", t);
        assignment.instructionsLeftAndRight = New("Left And Right", t);
        assignment.instructionsBoth = New("Both", t);
        assignment.instructionsOneController = New("One Controller", t);
        assignment.instructionsOneControllerNetworkGame = New("One Controller Network Game", t);
        return assignment;
    }

    public static void PermanentSystem()
    {
        // Everything of the permanent system below hangs from this one root, which carries
        // DontDestroyOnLoad, the level loader, the slot assignments and the input and cursor
        // managers.
        var root = New(PermanentSystemLoader.PermanentSystemSceneName, null, typeof(DontDestroyOnLoad), typeof(NetworkView), typeof(LevelLoader),
            typeof(PlayerSlotAssignments), typeof(ClientDisconnection), typeof(InControlManager), typeof(MouseCursorManager)).transform;
        New("UI Camera", root, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        var input = New("Input", root).transform;
        // Nested path Input/Non-Touch Control Prompts/Offset/Enter Vehicle; the prompt gets one
        // empty child per processor name.
        var prompt = New("Enter Vehicle", New("Offset", New("Non-Touch Control Prompts", input).transform).transform, typeof(ControlPrompt)).transform;
        New("KeyboardAndMouseProcessor", prompt);
        New("XboxishGamepadProcessor", prompt);
        // Each input family is one object with one component per role: character, car, passenger,
        // helicopter, gunner, menu and lobby. Only the gamepad object also gets
        // MultipleInstanceRoleInputSpawner.
        New("Keyboard And Mouse", input, typeof(KeyboardAndMouseCharacterInput), typeof(KeyboardAndMouseCarInput), typeof(KeyboardAndMousePassengerInput),
            typeof(KeyboardAndMouseHelicopterInput), typeof(KeyboardAndMouseHelicopterGunnerInput), typeof(KeyboardAndMouseMenuInput), typeof(KeyboardAndMouseLobbyInput));
        New("Gamepads", input, typeof(XboxishGamepadCharacterInput), typeof(XboxishGamepadCarInput), typeof(XboxishGamepadPassengerInput),
            typeof(XboxishGamepadHelicopterInput), typeof(XboxishGamepadHelicopterGunnerInput), typeof(XboxishGamepadMenuInput), typeof(XboxishGamepadLobbyInput),
            typeof(MultipleInstanceRoleInputSpawner));
        // The touch controls are hidden until a touch processor is engaged and shows the parts it uses.
        var touch = New("Touch", input, typeof(TouchCharacterInput), typeof(TouchCarInput), typeof(TouchPassengerInput), typeof(TouchHelicopterInput),
            typeof(TouchHelicopterGunnerInput), typeof(TouchMenuInput), typeof(TouchLobbyInput));
        var touchMenu = touch.GetComponent<TouchMenuInput>();
        touchMenu.pauseButton = NewButton("Pause", touch.transform);
        touchMenu.menuButton = NewButton("Menu", touch.transform);
        touchMenu.pauseButton.gameObject.SetActive(false);
        touchMenu.menuButton.gameObject.SetActive(false);
        var controls = New("Shared Touch Controls", input).transform;
        // Sliders of radius 1: movement (or speed) at the left, aim at the right.
        foreach (var (part, x, highlights) in new[] { ("Movement", -4f, new[] { "Jump", "Duck" }), ("Aim", 4f, new[] { "Fire" }),
            ("Forwards Backwards", -4f, new string[0]), ("Left Right", 0f, new string[0]) })
        {
            var t = New(part, controls).transform;
            // Sliders sit at y = -2 and at the tuple's x: Movement and Forwards Backwards share x
            // = -4, Left Right is at 0 and Aim at 4.
            New("Slider", t, typeof(Slider)).transform.position = new Vector3(x, -2, 0);
            // Parts with no highlights stop after their slider. Movement gets Jump and Duck pairs
            // under a Boundary, and Aim gets Fire.
            if (highlights.Length == 0)
                continue;
            var boundary = New("Boundary", t).transform;
            foreach (var highlight in highlights)
            {
                var pair = New(highlight + " Highlight", boundary).transform;
                New("Inactive", pair);
                New("Active", pair);
            }
        }
        var buttons = New("Left Right Buttons", controls).transform;
        NewButton("Left", buttons);
        NewButton("Right", buttons);
        foreach (var name in new[] { "Enter Vehicle", "Exit Vehicle", "Next Weapon" })
            NewButton(name, controls);
        // Deactivating the parent hides all shared controls at once, including the buttons made
        // just above.
        controls.gameObject.SetActive(false);

        var playerInfo = New("Player Info", root).transform;
        // Names run Player 1 to Player 4. Each gets health, score and weapon UI with its labels as
        // children, and starts inactive.
        for (int i = 1; i <= 4; i++)
        {
            var info = New("Player " + i, playerInfo, typeof(HealthUI), typeof(VersusScoreUI), typeof(WeaponIndicatorUI));
            var health = info.GetComponent<HealthUI>();
            health.bar = New("Bar", info.transform).transform;
            health.livesLabel = Text("Lives", info.transform);
            health.colorSwatch = New("Colour", info.transform).AddComponent<tk2dSprite>();
            info.GetComponent<VersusScoreUI>().label = Text("Score", info.transform);
            info.GetComponent<WeaponIndicatorUI>().label = Text("Weapon", info.transform);
            info.SetActive(false);
        }
        var teamInfo = New("Offset", New("Team Info", root).transform).transform;
        // Two team score objects named "0" and "1", both inactive.
        for (int i = 0; i < 2; i++)
        {
            var team = New(i.ToString(), teamInfo, typeof(TeamVersusScoreUI));
            team.GetComponent<TeamVersusScoreUI>().label = Text("Score", team.transform);
            team.SetActive(false);
        }

        var ui = New("In-Game UI", root, typeof(InGameMenuHandler));
        var end = New("End of Level", ui.transform);
        Text("Text", end.transform).gameObject.AddComponent<NextGoalPrompt>();
        end.SetActive(false);
        var menu = New("Menu", ui.transform, typeof(Pause));
        menu.SetActive(false);
        // The Pause menu starts inactive and is handed to InGameMenuHandler.
        ui.GetComponent<InGameMenuHandler>().menu = menu;
    }

    /// <summary>
    /// A campaign level: flat ground, a target with health to the right, one spawn point.
    /// </summary>
    public static void Level()
    {
        New("Permanent System Loader", null, typeof(PermanentSystemLoader));
        // The camera is 30 units back with a CameraPositioner; the avatar prefab adds the
        // CameraPositionInfluencer.
        MainCamera(new Vector3(0, 0, -30)).AddComponent<CameraPositioner>();
        New("Network Pool", null, typeof(NetworkView), typeof(NetworkPool));
        // 200 by 2 centred at y = -1: the top is at y = 0, and it spans x = -100 to 100.
        Block("Ground", new Vector2(0, -1), new Vector2(200, 2), 27);
        // 1 by 4 at (30, 2) spans y = 0 to 4, so it stands on the ground, and x = 29.5 to 30.5. It
        // is on the default layer 0. Program prints each Damaged event of its Health.
        Block("Target", new Vector2(30, 2), new Vector2(1, 4)).AddComponent<Health>();
        var spawn = New("Spawn Point", New("Player Spawn Points").transform, typeof(PlayerSpawner));
        // One unit above the ground's top at y = 0.
        spawn.transform.position = new Vector3(0, 1, 0);
        spawn.GetComponent<PlayerSpawner>().playerPrefab = PlayerPrefab(AvatarPrefab(ProjectilePrefab()));
    }

    public static GameObject PlayerPrefab(GameObject avatar)
    {
        // ControlSlot reads the controlling player's NetworkView offline too.
        var player = NewPrefab("Player", typeof(NetworkView), typeof(Player), typeof(PlayerScore), typeof(Lives), typeof(CharacterInput),
            typeof(CarInput), typeof(PassengerInput), typeof(HelicopterInput), typeof(HelicopterGunnerInput), typeof(MenuInput));
        // Player keeps the avatar prefab; the spawner gets the player prefab built around it.
        player.GetComponent<Player>().avatarPrefab = avatar;
        return player;
    }

    /// <summary>
    /// A character standing on its origin's bottom circle, holding a machine gun that fires
    /// projectile.
    /// </summary>
    public static GameObject AvatarPrefab(GameObject projectile)
    {
        var avatar = NewPrefab("Character", typeof(Rigidbody2D), typeof(Animator));
        var box = avatar.AddComponent<BoxCollider2D>();
        // The box spans y = 0 to 1.2: its height is 1.2 and its centre is raised by 0.6.
        box.size = new Vector2(0.8f, 1.2f);
        box.offset = new Vector2(0, 0.6f);
        // The bottom circle spans y = -0.4 to 0.4 about the origin. Host treats each collider by
        // its bounding box and pushes each one out of statics separately.
        avatar.AddComponent<CircleCollider2D>().radius = 0.4f;
        var top = avatar.AddComponent<CircleCollider2D>();
        top.radius = 0.4f;
        // The top circle spans y = 1.2 to 2.0, so the three colliders stack from y = -0.4 to 2.0
        // with no gaps.
        top.offset = new Vector2(0, 1.6f);
        // Online, ControlSlot sends control requests and ownership through the character's NetworkView.
        foreach (var type in new[] { typeof(NetworkView), typeof(ControlSlot), typeof(CharacterControl2D), typeof(Health), typeof(CameraPositionInfluencer) })
            avatar.AddComponent(type);

        var pivots = New("Weapon Pivots", avatar.transform).transform;
        // The pivot sits at y = 1.2, the top of the box.
        pivots.localPosition = new Vector3(0, 1.2f, 0);
        var gun = New("Machine Gun", pivots).transform;
        New("Left Hand", gun);
        New("Right Hand", gun);
        // The pivot looks along the aim; the launcher fires along its right axis.
        var muzzle = New("Muzzle", gun, typeof(ProjectileLauncher)).transform;
        muzzle.localPosition = new Vector3(0, 0, 1);
        // Euler(0, -90, 0) turns the muzzle's right axis (1, 0, 0) onto the gun's forward axis (0,
        // 0, 1), the same direction as its one-unit offset.
        muzzle.localRotation = Quaternion.Euler(0, -90, 0);
        var launcher = muzzle.GetComponent<ProjectileLauncher>();
        launcher.prefab = projectile;
        launcher.fireInterval = 0.1f;
        return avatar;
    }

    public static GameObject ProjectilePrefab()
    {
        var projectile = NewPrefab("Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Projectile), typeof(DamageOtherOnCollision),
            typeof(Explodable), typeof(DespawnOnExplode));
        // A gravity scale of 0 keeps the bullet on a straight path instead of falling.
        projectile.GetComponent<Rigidbody2D>().gravityScale = 0;
        // Radius 0.1 gives Host a 0.2 by 0.2 box. As a non-kinematic body, the bullet goes through
        // Host's static pass, which sends OnCollisionEnter2D to its body when it meets the ground
        // or the target.
        projectile.GetComponent<CircleCollider2D>().radius = 0.1f;
        return projectile;
    }
}
