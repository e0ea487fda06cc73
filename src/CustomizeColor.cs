/*
 * Runs a colour picker row for one part of the character (body, helmet or face), where up to four
 * player slots each move a label along a row of colour samples. Static palettes are built once.
 * Awake lays out one sample per palette entry, plus a leading default button at index -1. Each
 * Update reads input, moves the labels and writes any changed choice to the local colour
 * assignments and, when online, to the remote ones. The per-slot selectedColorIndex array is the
 * state shared by these steps: null means the slot is empty, -1 means the default button, and any
 * other value indexes the active palette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomizeColor : MonoBehaviour
{
    /// <summary>
    /// Horizontal spacing between sample centres in local units; labels and arrows use the same
    /// step so they line up with the samples.
    /// </summary>
    private const float sampleWidth = 1.4f;

    /// <summary>
    /// Runs once before any static member is used, so the three palettes exist before Awake or
    /// DefaultBodyColorForPlayer read them.
    /// </summary>
    static CustomizeColor()
    {
        bodyColors = new Color[] {
            new Color32(230,  89, 140, 255), // pink

            new Color32(239,  66,  66, 255), // bright red
            new Color32(255,  96,  70, 255), // dark red

            new Color32(255, 125,  90, 255), // orange

            new Color32(248, 223, 111, 255), // yellow

            new Color32( 70, 198,  95, 255), // green

            new Color32( 61, 176, 201, 255), // cyan
            new Color32( 50, 181, 255, 255), // bright blue
            new Color32( 48, 102, 205, 255), // dark blue

            new Color32(119, 108, 202, 255), // purple

            new Color32( 73,  80, 105, 255), // gray
            new Color32(175, 158, 134, 255), // tan
            new Color32(174, 129,  96, 255), // brown

            new Color32( 39,  39,  39, 255), // black
            new Color32(236, 236, 236, 255), // white
        };

        // The helmet palette is derived one-to-one from the body palette, so it has the same
        // length (15) and the same order as bodyColors.
        var colorCount = bodyColors.Length;
        helmetColors = new Color[colorCount];

        for (int i = 0; i < colorCount; i++)
            helmetColors[i] = CharacterColors.MatchingHelmetColorForBodyColor(bodyColors[i]);

        var faceColorsList = new List<Color>();
        // Builds 20 face shades: each loop passes evenly spaced values i / 10 * 2 - 1, so i = 0
        // gives -1 and i = 9 gives 0.8, once to the darker generator and once to the lighter one.
        const int darkerFaceCount = 10, lighterFaceCount = 10;

        for (int i = 0; i < darkerFaceCount; i++)
            faceColorsList.Add(CharacterColors.DarkerFaceColor(i / (float)darkerFaceCount * 2 - 1));

        for (int i = 0; i < lighterFaceCount; i++)
            faceColorsList.Add(CharacterColors.LighterFaceColor(i / (float)lighterFaceCount * 2 - 1));

        // Sort by grayscale
        faceColorsList.Sort(
            (Color c1, Color c2) => c1.grayscale.CompareTo(c2.grayscale)
        );
        // After the sort the row runs from the lowest to the highest grayscale, whichever
        // generator produced a shade, so neighbouring samples look alike.
        faceColors = faceColorsList.ToArray();
    }

    /// <summary>
    /// Palettes are indexed by sample position; -1 is never stored in them and only stands for the
    /// default button.
    /// </summary>
    private static Color[] bodyColors;
    private static Color[] helmetColors;
    private static Color[] faceColors;

    /// <summary>
    /// Chooses which palette this instance shows and which CharacterColors field it reads and
    /// writes.
    /// </summary>
    public ColorType type;

    /// <summary>
    /// One entry per player slot, cleared by OnEnable; lower slots' entries decide how far down a
    /// label is stacked.
    /// </summary>
    private int?[] selectedColorIndex = new int?[4];
    /// <summary>
    /// samplesStartX is the x of palette index 0; the label values below come from the first two
    /// authored labels in Awake.
    /// </summary>
    private float samplesStartX;
    private float labelStartY;
    private float labelHeight;
    private float labelZ;
    /// <summary>
    /// Set by the arrow buttons' Pressed events and cleared at the end of Update, so each tap
    /// counts once.
    /// </summary>
    private bool leftArrowPressed;
    private bool rightArrowPressed;

    public GameObject prototypeColorSample;
    public GameObject defaultButton;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject[] playerLabels;
    public GameObject singlePlayerLabel;
    /// <summary>
    /// The object that receives each slot's target position: normally playerLabels[i], but
    /// singlePlayerLabel when only one player is active.
    /// </summary>
    private GameObject[] actualPlayerLabel = new GameObject[4];
    /// <summary>
    /// Sample index clicked since the last Update, -1 for the default button; applied only to the
    /// keyboard/mouse player.
    /// </summary>
    private int? pressedColorIndex = null;
    /// <summary>
    /// True only for the first Update after enabling, so labels snap to their positions instead of
    /// gliding.
    /// </summary>
    private bool firstUpdateAfterEnabling;

    /// <summary>
    /// Picks a starting body colour by palette index. In team versus, the player's position within
    /// their team chooses from 1, 2, 4, 0 for team 0, or from 8, 7, 10, 9 for any other team. In
    /// other modes, player indexes 0–3 map to 1, 5, 4, 8. Example: the second member of team 1 gets
    /// index 7, bright blue.
    /// </summary>
    public static Color DefaultBodyColorForPlayer(int playerIndex)
    {
        int colorIndex = -1;

        if (LobbyGameMode.Mode == GameMode.TeamVersus)
        {
            // Team versus: each team is similar colors
            var teamIndex = LobbyTeams.TeamIndexForPlayer(playerIndex);
            var team = LobbyTeams.GetTeam(teamIndex);
            var indexInTeam = team.IndexOf(playerIndex);

            if (teamIndex == 0)
            {
                // Red team
                switch (indexInTeam)
                {
                    case 0: colorIndex = 1; break;
                    case 1: colorIndex = 2; break;
                    case 2: colorIndex = 4; break;
                    case 3: colorIndex = 0; break;
                }
            }
            else
            {
                // Blue team
                switch (indexInTeam)
                {
                    case 0: colorIndex = 8; break;
                    case 1: colorIndex = 7; break;
                    case 2: colorIndex = 10; break;
                    case 3: colorIndex = 9; break;
                }
            }
        }
        else
        {
            switch (playerIndex)
            {
                // FFA and campaign: different colors for each player
                case 0: colorIndex = 1; break;
                case 1: colorIndex = 5; break;
                case 2: colorIndex = 4; break;
                case 3: colorIndex = 8; break;
            }
        }

        return bodyColors[colorIndex];
    }

	private void Awake()
	{
        var colors = ColorsForType();
        var colorCount = colors.Length;

        // Centres the row of colorCount + 1 items (default button plus samples) on x = 0 and
        // points at the first real sample. With 15 body colours: -15 * 1.4 / 2 + 1.4 = -9.1, so
        // the default button sits at -10.5 and the last sample at -9.1 + 14 * 1.4 = 10.5.
        samplesStartX = -(colorCount + 1 - 1) * sampleWidth / 2 + sampleWidth;
        var prototypeColorSampleTransform = prototypeColorSample.transform;
        var prototypeColorSamplePosition = prototypeColorSampleTransform.localPosition;
        var sampleParent = prototypeColorSampleTransform.parent;

        // Instantiate sample instances for each palette color.
        for (int i = -1; i < colorCount; i++)
        {
            GameObject sampleInstance;
            // Index -1 reuses the scene's default button instead of a copy of the prototype,
            // placing it one slot left of the first sample.
            if (i == -1)
            {
                sampleInstance = defaultButton;
                sampleInstance.SetActive(true);
            }
            else
            {
                sampleInstance = Instantiate(prototypeColorSample);
            }
            var sampleTransform = sampleInstance.transform;
            sampleTransform.parent = sampleParent;
            sampleTransform.localPosition = new Vector3(
                samplesStartX + i * sampleWidth,
                prototypeColorSamplePosition.y,
                prototypeColorSamplePosition.z
            );
            if (i != -1)
                sampleInstance.GetComponentInChildren<tk2dSprite>().color = colors[i];

            // Copies the loop variable because a C# for-loop variable is shared across iterations;
            // capturing i directly would make every button report the final value.
            var colorIndex = i;
            sampleInstance.GetComponent<Button>().Pressed += () => pressedColorIndex = colorIndex;
        }

        // Set up left and right arrow positions

        var arrowPositionOffset = samplesStartX - sampleWidth;

        // Keeps each arrow's authored x offset from the prototype but re-anchors it: the left
        // arrow on the default button's slot (samplesStartX - sampleWidth), and the right one
        // colorCount samples further, on the last sample's slot.
        foreach (var arrow in new [] { leftArrow, rightArrow })
        {
            var transform = arrow.transform;
            var position = transform.localPosition;
            var x = arrowPositionOffset + (position.x - prototypeColorSamplePosition.x);
            if (arrow == rightArrow) x += colorCount * sampleWidth;
            transform.localPosition = new Vector3(
                x,
                position.y,
                position.z
            );
        }

        // Label position info

        var labelPosition0 = playerLabels[0].transform.localPosition;
        var labelPosition1 = playerLabels[1].transform.localPosition;
        labelStartY = labelPosition0.y;
        labelZ = labelPosition0.z;
        // Expects label 1 to be authored below label 0; their difference becomes the step used to
        // stack labels that share a colour.
        labelHeight = labelPosition0.y - labelPosition1.y;

        // Only its position was needed for layout, and this must come after every sample has been
        // instantiated from it.
        Destroy(prototypeColorSample);

        // Set up arrow pressed events
        leftArrow.GetComponent<Button>().Pressed += () => leftArrowPressed = true;
        rightArrow.GetComponent<Button>().Pressed += () => rightArrowPressed = true;

        // Set up default button label
        var buttonLabel = type == ColorType.Helmet ? "Match" :
                          type == ColorType.Face   ? "Random" : "Default";
        // The caption depends on the palette; choosing this button stores a null colour for the
        // part (see Update).
        defaultButton.GetComponentInChildren<tk2dTextMesh>().text = buttonLabel;
	}

    /// <summary>
    /// Returns null for a value outside the enum's three cases.
    /// </summary>
    private Color[] ColorsForType()
    {
        switch (type)
        {
            case ColorType.Body:   return bodyColors;
            case ColorType.Helmet: return helmetColors;
            case ColorType.Face:   return faceColors;
        }
        return null;
    }

    private Color? GetTypeColor(CharacterColors c)
    {
        return GetTypeColor(c, type);
    }

    /// <summary>
    /// Maps the enum onto the matching nullable field; values outside the three cases throw
    /// NotSupportedException.
    /// </summary>
    public static Color? GetTypeColor(CharacterColors c, ColorType type)
    {
        switch (type)
        {
            case ColorType.Body: return c.Body;
            case ColorType.Helmet: return c.Helmet;
            case ColorType.Face: return c.Face;
            default: throw new NotSupportedException();
        }
    }

    private void SetTypeColor(ref CharacterColors colors, Color? color)
    {
        SetTypeColor(ref colors, type, color);
    }

    /// <summary>
    /// Writes through ref so the caller's variable is changed; Update then passes that variable on
    /// to LocalPlayerColorAssignments.SetColors.
    /// </summary>
    public static void SetTypeColor(ref CharacterColors colors, ColorType type, Color? color)
    {
        switch (type)
        {
            case ColorType.Body: colors.Body = color; break;
            case ColorType.Helmet: colors.Helmet = color; break;
            case ColorType.Face: colors.Face = color; break;
            default: throw new NotSupportedException();
        }
    }

	/// <summary>
	/// Forgets all selections, so the next Update treats every present player as newly arrived and
	/// re-reads their stored colours.
	/// </summary>
	private void OnEnable()
	{
        Array.Clear(selectedColorIndex, 0, selectedColorIndex.Length);
        firstUpdateAfterEnabling = true;
	}

	/// <summary>
	/// Works in two passes. The first finds occupied slots and who uses touch or keyboard, and
	/// places labels that just appeared. The second applies input and writes changed choices,
	/// relying on the first pass having filled selectedColorIndex and actualPlayerLabel this frame.
	/// </summary>
	private void Update()
	{
        var colors = ColorsForType();

        int? activePlayerUsingTouch = null;
        int? activePlayerUsingKeyboard = null;
        int activePlayerCount = 0;

        // Update player labels for each player
        for (int i = 0; i < 4; i++)
        {
            var inputs = ControlAssignment.LobbyInputsForPlayer(i);
            // A slot is local if any of its lobby inputs is available, and remote if another
            // client owns it; remote slots take their colours from the remote assignments.
            var localPlayer = inputs.Any(input => input.IsAvailable());
            var remotePlayer = PlayerSlotAssignments.SlotAssignedToAnotherClient(i);

            var player = localPlayer || remotePlayer;

            var slotColors = remotePlayer ? RemoteColorAssignments.GetPlayerColors(i) :
                                            ControlAssignment.GetPlayerColors(i);

            // Empty slots lose their selection, which also drops them from label stacking and from
            // the second pass.
            if (player)
                activePlayerCount++;
            else
                selectedColorIndex[i] = null;

            if (localPlayer)
            {
                // Cater for two local players!

                foreach (var input in inputs)
                {
                    var processor = input.CurrentProcessor;
                    if (processor == null)
                        continue;
                    
                    // With two local players, the last one on touch owns the on-screen arrows. A
                    // touch player also takes the keyboard/mouse role unless one was already
                    // found, while a keyboard-and-mouse processor always takes that role.
                    if (processor is ControlTypes.TouchProcessor)
                    {
                        activePlayerUsingTouch = i;
                        activePlayerUsingKeyboard = activePlayerUsingKeyboard ?? i;
                    }
                    else if (processor is ControlTypes.KeyboardAndMouseProcessor)
                        activePlayerUsingKeyboard = i;
                }
            }

            var playerLabel = playerLabels[i];
            var wasActive = playerLabel.activeSelf;

            playerLabel.SetActive(player);

            if (player)
            {
                // Snaps the label to the stored colour, or to the default button when none is
                // stored, by setting both its position and its damping target, so it does not
                // glide in from an old spot.
                if (!wasActive || firstUpdateAfterEnabling)
                {
                    // Set the player's label initial position
                    var typeColor = GetTypeColor(slotColors);
                    if (typeColor != null)
                        selectedColorIndex[i] = GetClosestColorIndex(typeColor.Value);
                    else
                        selectedColorIndex[i] = -1;

                    var position = GetLabelTargetPositionForColorIndex(selectedColorIndex[i].Value, i);
                    playerLabel.transform.localPosition = position;
                    playerLabel.GetComponent<SmoothDampTowards>().Target = position;
                }
            }

            actualPlayerLabel[i] = playerLabel;
        }

        // With exactly one player, the shared single-player label replaces that player's own
        // label.
        var singlePlayer = activePlayerCount == 1;
        var wasSinglePlayerLabelActive = singlePlayerLabel.activeSelf;
        singlePlayerLabel.SetActive(singlePlayer);

        if (singlePlayer)
        {
            // Skips the empty slots, leaving the single active player to drive the shared label.
            for (int i = 0; i < playerLabels.Length; i++)
            {
                if (!selectedColorIndex[i].HasValue)
                    continue;

                playerLabels[i].SetActive(false);
                actualPlayerLabel[i] = singlePlayerLabel;

                var position = GetLabelTargetPositionForColorIndex(
                    selectedColorIndex[i].Value,
                    i
                );

                // Snaps only when the single-player label has just appeared; otherwise it glides
                // to the new target.
                if (!wasSinglePlayerLabelActive || firstUpdateAfterEnabling)
                    singlePlayerLabel.transform.localPosition = position;

                singlePlayerLabel.GetComponent<SmoothDampTowards>().Target = position;
            }
        }

        // Update information from touch/mouse/keyboard

        var showArrows = activePlayerUsingTouch != null;
        // The arrow buttons appear only while some local player uses touch.
        leftArrow.SetActive(showArrows);
        rightArrow.SetActive(showArrows);

        for (int i = 0; i < 4; i++)
        {
            // The local selectedColorIndex declared below shadows the field, so the field is
            // reached through this.
            var ssci = this.selectedColorIndex[i];
            if (!ssci.HasValue)
                continue;

            // This player is active
            var originalSelectedColorIndex = ssci.Value;
            var selectedColorIndex = originalSelectedColorIndex;

            // Remote slots follow the other client's stored colour; local slots apply input
            // instead.
            var assignedToAnotherClient = PlayerSlotAssignments.SlotAssignedToAnotherClient(i);
            if (assignedToAnotherClient)
            {
                // Just set the label input to whatever the player's colour is
                var playerColors = RemoteColorAssignments.GetPlayerColors(i);
                selectedColorIndex = GetClosestColorIndex(GetTypeColor(playerColors));
            }
            else
            {
                var inputs = ControlAssignment.LobbyInputsForPlayer(i);
                foreach (var input in inputs)
                {
                    // Every input of the slot can nudge the choice, so opposite presses on
                    // different inputs cancel out and matching ones add up.
                    if (input.MoveLeft) selectedColorIndex--;
                    if (input.MoveRight) selectedColorIndex++;
                }

                if (activePlayerUsingTouch == i)
                {
                    if (leftArrowPressed) selectedColorIndex--;
                    if (rightArrowPressed) selectedColorIndex++;
                }

                // A clicked sample overrides the nudges above for the keyboard/mouse player.
                if (activePlayerUsingKeyboard == i && pressedColorIndex != null)
                    selectedColorIndex = pressedColorIndex.Value;
            }

            // Keeps the choice between -1 (default button) and the last sample. Example: at -1,
            // moving left gives -2, which is clamped back to -1.
            selectedColorIndex = Mathf.Clamp(selectedColorIndex, -1, colors.Length - 1);

            // The target is refreshed every frame even without a change, because other players'
            // moves can change this label's stack offset.
            actualPlayerLabel[i].GetComponent<SmoothDampTowards>().Target =
                GetLabelTargetPositionForColorIndex(selectedColorIndex, i);

            // Only a changed choice is stored and sent, so holding still causes no writes.
            bool changed = selectedColorIndex != originalSelectedColorIndex;
            if (!changed)
                continue;

            this.selectedColorIndex[i] = selectedColorIndex;

            // Only the owning client sends its slot's choice, and only when online; -1 is sent as
            // a null colour.
            if (!assignedToAnotherClient && !NetworkUtility.Offline)
                RemoteColorAssignments.SetColor(
                    this.type,
                    i,
                    selectedColorIndex == -1 ? (Color?)null : colors[selectedColorIndex]
                );

            if (!assignedToAnotherClient)
            {
                // Write it to the color assignments!
                var playerColors = ControlAssignment.GetPlayerColors(i);
                var color = selectedColorIndex == -1 ? (Color?)null : colors[selectedColorIndex];
                SetTypeColor(ref playerColors, color);

                // Saves under the slot's local player ID, with the other parts of CharacterColors
                // kept as they were read.
                LocalPlayerColorAssignments.SetColors(ControlAssignment.GetLocalPlayerID(i), playerColors);
            }
        }

        // Clears the one-shot presses so each click or arrow tap counts for exactly one frame.
        leftArrowPressed = false;
        rightArrowPressed = false;
        pressedColorIndex = null;

        firstUpdateAfterEnabling = false;
    }

    /// <summary>
    /// Finds the nearest palette entry by the sum of absolute red, green and blue differences,
    /// ignoring alpha. Ties keep the lower index because the comparison is strict, and an empty
    /// palette returns 0.
    /// </summary>
    private int GetClosestColorIndex(Color color)
    {
        var colors = ColorsForType();
        int closestColorIndex = 0;
        float closestColorSimilarity = float.MaxValue;
        for (int i = 0; i < colors.Length; i++)
        {
            var c = colors[i];
            var similarity =
                Mathf.Abs(color.r - c.r) +
                Mathf.Abs(color.g - c.g) +
                Mathf.Abs(color.b - c.b);

            if (similarity < closestColorSimilarity)
            {
                closestColorSimilarity = similarity;
                closestColorIndex = i;
            }
        }
        return closestColorIndex;
    }

    /// <summary>
    /// Null maps to -1, the default button.
    /// </summary>
    private int GetClosestColorIndex(Color? color)
    {
        if (color == null)
            return -1;
        return GetClosestColorIndex(color.Value);
    }

    /// <summary>
    /// Stacks labels that share a sample: each lower-numbered occupied slot on the same index
    /// pushes this label down one labelHeight. Example: if slots 0 and 2 are both on index 3, slot
    /// 2 sits at labelStartY - labelHeight, and slot 1 on another index adds nothing.
    /// </summary>
    private Vector3 GetLabelTargetPositionForColorIndex(int colorIndex, int playerIndex)
    {
        var offset = 0;
        for (int i = 0; i < playerIndex; i++)
        {
            var ssci = selectedColorIndex[i];
            if (ssci == null)
                continue;
            if (ssci.Value == colorIndex)
                offset++;
        }

        return new Vector3(
            this.samplesStartX + colorIndex * sampleWidth,
            labelStartY - labelHeight * offset,
            labelZ
        );
    }

    #region Nested type: ColorType

    /// <summary>
    /// A new value here would reach the throwing default branches above and the null return of
    /// ColorsForType.
    /// </summary>
    public enum ColorType
    {
        Body,
        Helmet,
        Face,
    }

    #endregion
}
