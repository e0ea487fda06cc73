/*
 * Keeps the lobby's mapping of input devices to four player slots plus a pool of deactivated
 * inputs, in static lists that outlive any one instance of the component. Start waits for the
 * input manager, seeds slot 0 once, then StartGUI clones the prototype buttons and labels. Each
 * Update drops unavailable inputs, applies left/right presses, places newly seen inputs,
 * reconciles the slots with network claims through ResolveWithServerAssignments, and redraws
 * through UpdateGUI, where drag-and-drop can also move inputs. The static queries read the same
 * lists, and Changed is raised after the assignment changes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using ControlTypes;

public class ControlAssignment : MonoBehaviour {

	// Start retrieves the lobby inputs and places the inputs in each list,
	// indexed by player number 0-3. The ordering within each list is undetermined.

	private static List<LobbyInput>[] allPlayerInputs = new List<LobbyInput>[4];
	/// <summary>
	/// Inputs held out of every slot; UpdateGUI draws them as a fifth column after the four player
	/// headings.
	/// </summary>
	private static List<LobbyInput> deactivatedInputs = new List<LobbyInput>();
	/// <summary>
	/// Last result of GetLocallyLoggedInPlayerIndex. Starting at -1 makes the first resolve that
	/// finds an occupied free slot count as a change.
	/// </summary>
	private static int lastLocallyLoggedInPlayerIndex = -1;

	/// <summary>
	/// Raised after ResolveWithServerAssignments sends new claims, and after an Update in which
	/// inputs moved.
	/// </summary>
	public static event System.Action Changed;

	/// <summary>
	/// Set by OnEnable and cleared at the end of the first Update that runs after initialization.
	/// While it is set, inputs not yet in any list go to the deactivated pool instead of a slot.
	/// </summary>
	private bool firstUpdateSinceEnabled;

	public tk2dTextMesh[] playerHeadings;
	public tk2dTextMesh deactivatedHeading;
	public Transform offBottomOfScreen;
	public Draggable prototypeInputButton;
	public GameObject prototypeAssignedElsewhereLabel;

	public GameObject instructionsDragAndDrop;
	public GameObject instructionsLeftAndRight;
	public GameObject instructionsBoth;
	public GameObject instructionsOneController;
	public GameObject instructionsOneControllerNetworkGame;
	public Button nextButton;

	/// <summary>
	/// Lets the right-moving pass skip an input it already moved this frame. Without it, an input
	/// pushed into a later column would be moved again when the loop reaches that column.
	/// </summary>
	private List<LobbyInput> inputsMovedThisFrame = new List<LobbyInput>();
	/// <summary>
	/// Inputs taken out of the pool by a left press this frame; the placement loop in Update sends
	/// them to the rightmost free slot.
	/// </summary>
	private List<LobbyInput> inputsReactivatedThisFrame = new List<LobbyInput>();

	private Dictionary<LobbyInput, Draggable> inputButtons;
	/// <summary>
	/// Buttons visited in the current UpdateGUI pass; every other button is hidden at the end of
	/// the pass.
	/// </summary>
	private HashSet<Draggable> shouldBeActive = new HashSet<Draggable>();
	/// <summary>
	/// An input dropped into a later column is visited again in the same pass; this keeps that drop
	/// from being applied twice.
	/// </summary>
	private List<Draggable> dropThisFrameHandled = new List<Draggable>();
	public static Color regularPlayerHeadingColor;
	private Color deactivatedPlayerHeadingColor;
	public static Color dragTargetHeadingColor;
	private GameObject[] assignedElsewhereLabels;
	private GameObject[] instructionsLabels;

	/// <summary>
	/// Set in StartGUI from the prototype button; ButtonY lays out rows from these two values.
	/// </summary>
	private float buttonStartY;
	private float buttonDistanceY;

	/// <summary>
	/// A control type paired with an optional instance index, as built by ControlTypesForPlayer.
	/// </summary>
	public struct ControlTypeEntry {
		public ControlTypeEntry(System.Type type, int? index = null) : this() {
			this.Type = type;
			this.Index = index;
		}
		public Type Type { get; private set; }
		public int? Index { get; private set; }
	}

	/// <summary>
	/// For each available input in the slot, walks the types and interfaces of its processor. It
	/// adds the first one in the same namespace as KeyboardAndMouseProcessor, with the instance
	/// index when the processor is a MultipleInstanceProcessor. An input with no such type adds
	/// nothing. The slot lists are null until Start has seeded them.
	/// </summary>
	public static ReadOnlyCollection<ControlTypeEntry> ControlTypesForPlayer(int playerIndex) {
		string controlTypesNamespace = typeof(KeyboardAndMouseProcessor).Namespace;
		List<ControlTypeEntry> list = new List<ControlTypeEntry>();
		foreach (LobbyInput input in allPlayerInputs[playerIndex]) {
			if (!input.IsAvailable()) {
				continue;
			}
			LobbyInput.Processor processor = input.CurrentProcessor;
			IEnumerable<Type> baseTypesAndInterfaces = Utility.GetInterfacesAndBaseTypes(processor.GetType());
			foreach (Type type in baseTypesAndInterfaces) {
				if (type.Namespace != controlTypesNamespace) {
					continue;
				}
				int? index = null;
				MultipleInstanceProcessor multipleProcessor = processor as MultipleInstanceProcessor;
				if (multipleProcessor != null) {
					index = multipleProcessor.InstanceIndex;
				}
				list.Add(new ControlTypeEntry(type, index));
				break;
			}
		}
		return list.AsReadOnly();
	}

	/// <summary>
	/// The read-only wrapper views the live list, so later moves show through it.
	/// </summary>
	public static ReadOnlyCollection<LobbyInput> LobbyInputsForPlayer(int playerIndex) {
		return allPlayerInputs[playerIndex].AsReadOnly();
	}

	/// <summary>
	/// Compares each slot with the server's claims. A claimed slot with no local inputs, or an
	/// occupied slot that nobody claims, is a change that needs new claims. A slot another client
	/// holds is moved by swapping lists into the first slot that has no local inputs and no remote
	/// owner. If there is no such slot, its inputs are deactivated. With allowChanges false,
	/// conflicting slots are only emptied, and no claims are sent.
	/// </summary>
	public static void ResolveWithServerAssignments(bool allowChanges = true) {
		if (NetworkUtility.Offline) {
			return;
		}
		if (!IsInitialized()) {
			return;
		}
		bool noClaimedSlotsChanged = true;
		for (int playerIndex = 0; playerIndex < 4; playerIndex++) {
			List<LobbyInput> list = allPlayerInputs[playerIndex];
			int inputCount = list.Count;
			if (inputCount == 0) {
				if (PlayerSlotAssignments.SlotAssignedToUs(playerIndex)) {
					noClaimedSlotsChanged = false;
				}
			} else {
				if (PlayerSlotAssignments.SlotAssignedToUs(playerIndex)) {
					continue;
				}
				if (!allowChanges) {
					DeactivateAllInputsInSlot(playerIndex);
					continue;
				}
				// Example: our gamepad sits in slot 1, another client holds slot 1, and slot 2 is
				// empty and unheld. The two lists swap, so the gamepad ends up in slot 2 and slot
				// 1 is left with the empty list.
				if (PlayerSlotAssignments.SlotAssignedToAnotherClient(playerIndex)) {
					int availableIndex = -1;
					for (int index = 0; index < 4; index++) {
						List<LobbyInput> potentiallyAvailableList = allPlayerInputs[index];
						if (potentiallyAvailableList.Count > 0) {
							// Unable to vacate specified slot because there's another local player there
							continue;
						}
						if (PlayerSlotAssignments.SlotAssignedToAnotherClient(index)) {
							// Unable to vacate specified slot because someone else is locked into it over the network
							continue;
						}
						// We found a vacant slot
						availableIndex = index;
						break;
					}
					if (availableIndex == -1) {
						DeactivateAllInputsInSlot(playerIndex);
					} else {
						List<LobbyInput> swap = allPlayerInputs[playerIndex];
						allPlayerInputs[playerIndex] = allPlayerInputs[availableIndex];
						allPlayerInputs[availableIndex] = swap;
						noClaimedSlotsChanged = false;
					}
				} else {
					noClaimedSlotsChanged = false;
				}
			}
		}
		// When the first local slot moves, GetLocalPlayerID changes which slot gets the logged-in
		// identity, so the claims must be sent again.
		int newLocallyLoggedInPlayerIndex = GetLocallyLoggedInPlayerIndex();
		if (lastLocallyLoggedInPlayerIndex != newLocallyLoggedInPlayerIndex) {
			noClaimedSlotsChanged = false;
			lastLocallyLoggedInPlayerIndex = newLocallyLoggedInPlayerIndex;
		}
		if (noClaimedSlotsChanged || !allowChanges) {
			return;
		}
		// Only occupied slots claim anything; every other entry stays null.
		PlayerID?[] claims = new PlayerID?[4];
		for (int index = 0; index < 4; index++) {
			List<LobbyInput> list = allPlayerInputs[index];
			if (list.Count > 0) {
				claims[index] = GetLocalPlayerID(index);
			}
		}
		PlayerSlotAssignments.MakeClaims(claims);
		if (Changed != null) {
			Changed.Invoke();
		}
	}

	/// <summary>
	/// Returns the first slot that holds local inputs and is not locked by another client, or -1
	/// when there is none.
	/// </summary>
	private static int GetLocallyLoggedInPlayerIndex() {
		for (int index = 0; index < 4; index++) {
			if (allPlayerInputs[index].Count > 0 && !PlayerSlotAssignments.SlotAssignedToAnotherClient(index)) {
				return index;
			}
		}
		return -1;
	}

	/// <summary>
	/// An explicit PlayerID on any input in the slot wins, checked in list order. Otherwise the
	/// logged-in identity goes only to the first local slot not held remotely, and any other slot
	/// gets an anonymous local ID. Example: slots 0 and 2 hold inputs with no IDs, so slot 0 gets
	/// the logged-in ID and slot 2 an anonymous one.
	/// </summary>
	public static PlayerID GetLocalPlayerID(int playerIndex) {
		// The player ID of the device requires the most control over player identity.
		List<LobbyInput> inputs = allPlayerInputs[playerIndex];
		if (inputs != null) {
			int count = inputs.Count;
			for (int i = 0; i < count; i++) {
				PlayerID? playerID = inputs[i].PlayerID;
				if (playerID.HasValue) {
					return playerID.Value;
				}
			}
		}
		// That player source doesn't specify a player ID. Fill in the gaps with
		// the PlayerIDs of any logged-in player.
		if (GetLocallyLoggedInPlayerIndex() == playerIndex) {
			return PlayerID.GetLoggedIn(playerIndex);
		}
		// We know the player in this slot isn't actually logged in, but we still
		// need a way to distinguish them.
		return PlayerID.GetAnonymousLocal(playerIndex);
	}

	/// <summary>
	/// The colors are looked up by player ID, not by slot number.
	/// </summary>
	public static CharacterColors GetPlayerColors(int playerIndex) {
		return LocalPlayerColorAssignments.GetColors(GetLocalPlayerID(playerIndex));
	}

	/// <summary>
	/// Only inputs that are still available count. Unlike LocalPlayerCount, this does not guard
	/// against a slot list that has not been created yet.
	/// </summary>
	public static bool IsPlayerActiveLocally(int playerIndex) {
		foreach (LobbyInput input in allPlayerInputs[playerIndex]) {
			if (input.IsAvailable()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts slots, not inputs. Example: a keyboard and a gamepad both in slot 0 count as one
	/// player. Returns 0 before Start has created the lists.
	/// </summary>
	public static int LocalPlayerCount() {
		if (!IsInitialized()) {
			return 0;
		}
		int count = 0;
		for (int index = 0; index < 4; index++) {
			if (allPlayerInputs[index].Any(input => input.IsAvailable())) {
				count++;
			}
		}
		return count;
	}

	public static int RemotePlayerCount() {
		int count = 0;
		for (int index = 0; index < 4; index++) {
			if (PlayerSlotAssignments.SlotAssignedToAnotherClient(index)) {
				count++;
			}
		}
		return count;
	}

	public static int PlayerCount() {
		return LocalPlayerCount() + RemotePlayerCount();
	}

	/// <summary>
	/// Empties the list in place rather than replacing it, so wrappers from LobbyInputsForPlayer
	/// see the slot as empty.
	/// </summary>
	private static void DeactivateAllInputsInSlot(int index) {
		List<LobbyInput> inputs = allPlayerInputs[index];
		foreach (LobbyInput input in inputs) {
			deactivatedInputs.Add(input);
		}
		inputs.Clear();
	}

	/// <summary>
	/// Runs as a coroutine. Because the lists are static, later instances skip the seeding and only
	/// build their GUI. Keyboard/mouse and touch inputs go to slot 0. A gamepad joins them only
	/// when exactly one gamepad is available. Everything else is left for Update to place.
	/// </summary>
	private IEnumerator Start() {
		if (!IsInitialized()) {
			// When we enter the StartMenu scene, the input system and LobbyInput instances
			// might not be fully loaded yet! The LobbyInput instances are created by polling
			// Rewired for new inputs, but this happens gradually at Rewired's
			// discretion. Wait until Rewired confirms that it's fully loaded:
			while (!LobbyInputManager.Ready) {
				yield return null;
			}
			// The lists are created only after the wait, so IsInitialized stays false and Update
			// does nothing until then.
			for (int i = 0; i < allPlayerInputs.Length; i++) {
				allPlayerInputs[i] = new List<LobbyInput>();
			}
			int gamepadInputCount = LobbyInput.AvailableGamepadCount();
			foreach (LobbyInput input in LobbyInput.All) {
				if (!input.IsAvailable()) {
					continue;
				}
				LobbyInput.Processor inputProcessor = input.CurrentProcessor;
				if (inputProcessor is KeyboardAndMouseProcessor || inputProcessor is TouchProcessor) {
					allPlayerInputs[0].Add(input);
				} else if (gamepadInputCount == 1) {
					if (!LobbyInput.IsGamepadProcessor(inputProcessor)) {
						continue;
					}
					allPlayerInputs[0].Add(input);
				}
			}
		}
		StartGUI();
	}

	/// <summary>
	/// Slot 0 stands for all four lists, because Start creates them in one loop with no yield in
	/// between.
	/// </summary>
	private static bool IsInitialized() {
		return allPlayerInputs[0] != null;
	}

	private void OnEnable() {
		firstUpdateSinceEnabled = true;
	}

	/// <summary>
	/// Clones one hidden button per input known at this point, keyed by input, and parents each one
	/// under the prototype's parent.
	/// </summary>
	private void StartGUI() {
		inputButtons = new Dictionary<LobbyInput, Draggable>();
		GameObject prototypeButtonObject = prototypeInputButton.gameObject;
		Transform prototypeButtonTransform = prototypeButtonObject.transform;
		Transform dropTarget = prototypeButtonTransform.parent;
		foreach (LobbyInput input in LobbyInput.All) {
			GameObject buttonObject = Instantiate<GameObject>(prototypeButtonObject);
			buttonObject.transform.parent = dropTarget;
			inputButtons[input] = buttonObject.GetComponent<Draggable>();
			buttonObject.SetActive(false);
		}
		buttonStartY = prototypeButtonTransform.localPosition.y;
		// Rows are spaced at 1.2 times the prototype's collider height, which leaves a 20% gap.
		// The size is read before the prototype is destroyed.
		buttonDistanceY = prototypeButtonObject.GetComponent<BoxCollider>().bounds.size.y * 1.2f;
		Destroy(prototypeButtonObject);

		// Left & right column labels
		Vector3 labelPosition = prototypeAssignedElsewhereLabel.transform.localPosition;
		Transform labelPanel = prototypeAssignedElsewhereLabel.transform.parent;
		// Builds one "assigned elsewhere" label per heading, at that heading's x and the
		// prototype's y and z.
		int columnCount = playerHeadings.Length;
		assignedElsewhereLabels = new GameObject[columnCount];
		for (int columnIndex = 0; columnIndex < columnCount; columnIndex++) {
			labelPosition.x = playerHeadings[columnIndex].transform.localPosition.x;
			GameObject labelObject = Instantiate<GameObject>(prototypeAssignedElsewhereLabel);
			Transform newLabelTransform = labelObject.transform;
			newLabelTransform.parent = labelPanel;
			newLabelTransform.localPosition = labelPosition;
			labelObject.SetActive(false);
			assignedElsewhereLabels[columnIndex] = labelObject;
		}
		Destroy(prototypeAssignedElsewhereLabel);

		// The two heading colors are taken from how the scene sets headings 0 and 1. They are
		// static, so other code can read them.
		regularPlayerHeadingColor = playerHeadings[0].color;
		dragTargetHeadingColor = playerHeadings[1].color;
		deactivatedPlayerHeadingColor = deactivatedHeading.color;

		instructionsLabels = new GameObject[] {
			instructionsDragAndDrop,
			instructionsLeftAndRight,
			instructionsBoth,
			instructionsOneController,
			instructionsOneControllerNetworkGame
		};
	}

	/// <summary>
	/// Order matters. Unavailable inputs are pruned first, then left/right moves, then pool
	/// reactivation, then placement of unseen inputs, and only then are claims resolved and the GUI
	/// drawn.
	/// </summary>
	private void Update() {
		if (!IsInitialized()) {
			return;
		}
		bool somethingChanged = false;
		foreach (List<LobbyInput> inputs in allPlayerInputs) {
			inputs.RemoveAll(input => !input.IsAvailable());
		}
		deactivatedInputs.RemoveAll(input => !input.IsAvailable());

		inputsMovedThisFrame.Clear();
		for (int columnIndex = 0; columnIndex < 4; columnIndex++) {
			List<LobbyInput> column = allPlayerInputs[columnIndex];
			// Walks backward so that RemoveAt does not shift entries that have not been visited
			// yet.
			for (int inputIndex = column.Count - 1; inputIndex >= 0; inputIndex--) {
				LobbyInput input = column[inputIndex];
				if (inputsMovedThisFrame.Contains(input)) {
					continue;
				}
				bool? moveLeft = null;
				if (input.MoveLeft) {
					moveLeft = true;
				} else if (input.MoveRight) {
					moveLeft = false;
				} else {
					continue;
				}
				int destinationColumnIndex = columnIndex;
				// Steps in the pressed direction, skipping slots another client holds. Stepping
				// off the left edge means no move. Stepping past slot 3 sends the input to the
				// pool. Example: an input in slot 2 presses right while slot 3 is held remotely,
				// so the step reaches 4 and the input is deactivated.
				while (true) {
					destinationColumnIndex += moveLeft.Value ? -1 : 1;
					if (destinationColumnIndex < 0) {
						destinationColumnIndex = columnIndex;
						break;
					}
					if (destinationColumnIndex > 3) {
						column.RemoveAt(inputIndex);
						deactivatedInputs.Add(input);
						somethingChanged = true;
						destinationColumnIndex = columnIndex;
						break;
					}
					if (PlayerSlotAssignments.SlotAssignedToAnotherClient(destinationColumnIndex)) {
						// Jump to the next column in the direction the player pressed.
					} else {
						break;
					}
				}
				if (destinationColumnIndex == columnIndex) {
					continue;
				}
				column.RemoveAt(inputIndex);
				allPlayerInputs[destinationColumnIndex].Add(input);
				inputsMovedThisFrame.Add(input);
				somethingChanged = true;
			}
		}

		inputsReactivatedThisFrame.Clear();
		// Only a left press leaves the pool. The removed input is now in no list, so the placement
		// loop below picks it up in this same frame.
		for (int inputIndex = deactivatedInputs.Count - 1; inputIndex >= 0; inputIndex--) {
			LobbyInput input = deactivatedInputs[inputIndex];
			if (input.MoveLeft) {
				deactivatedInputs.RemoveAt(inputIndex);
				inputsReactivatedThisFrame.Add(input);
			}
		}

		// Handles every available input that is in no slot and not in the pool, including new
		// devices and inputs reactivated above.
		foreach (LobbyInput input in LobbyInput.All) {
			if (!input.IsAvailable()) {
				continue;
			}
			if (allPlayerInputs.Any((List<LobbyInput> column) => column.Contains(input))
				|| deactivatedInputs.Contains(input)) {
				continue;
			}
			if (!firstUpdateSinceEnabled) {
				// Despite its name, this ends as the rightmost slot not held remotely, since every
				// pass overwrites it. A new input goes to the first empty free slot, or to that
				// rightmost free slot when none is empty. A reactivated input always goes to the
				// rightmost free slot. Example: with slots 0 and 1 occupied and nothing remote, a
				// new gamepad lands in slot 2 and a reactivated one in slot 3.
				int firstAvailableSlotWhereLocalInputHasntBeenAssignedYet = -1;
				int firstAvailableEmptySlot = -1;
				for (int columnIndex = 0; columnIndex < 4; columnIndex++) {
					if (PlayerSlotAssignments.SlotAssignedToAnotherClient(columnIndex)) {
						continue;
					}
					firstAvailableSlotWhereLocalInputHasntBeenAssignedYet = columnIndex;
					if (firstAvailableEmptySlot == -1) {
						List<LobbyInput> column = allPlayerInputs[columnIndex];
						if (column.Count == 0) {
							firstAvailableEmptySlot = columnIndex;
						}
					}
				}
				if (firstAvailableEmptySlot == -1 || inputsReactivatedThisFrame.Contains(input)) {
					if (firstAvailableSlotWhereLocalInputHasntBeenAssignedYet != -1) {
						firstAvailableEmptySlot = firstAvailableSlotWhereLocalInputHasntBeenAssignedYet;
					}
				}
				// When every slot is held by another client, the input goes back to the pool.
				if (firstAvailableEmptySlot == -1) {
					deactivatedInputs.Add(input);
				} else {
					allPlayerInputs[firstAvailableEmptySlot].Add(input);
					somethingChanged = true;
				}
			} else {
				deactivatedInputs.Add(input);
			}
		}
		// Resolves every frame with changes allowed, so moves made above are claimed at once.
		ResolveWithServerAssignments();

		somethingChanged |= UpdateGUI();

		if (somethingChanged && Changed != null) {
			Changed.Invoke();
		}
		firstUpdateSinceEnabled = false;
	}

	/// <summary>
	/// Lays out the buttons, headings and instructions. It returns true only when a drop moved an
	/// input between columns.
	/// </summary>
	private bool UpdateGUI() {
		if (allPlayerInputs[0] == null) {
			return false;
		}
		shouldBeActive.Clear();
		dropThisFrameHandled.Clear();
		bool somethingChanged = false;

		// Determine which instructions apply
		GameObject applicableInstructions = null;
		ReadOnlyCollection<LobbyInput> allInputs = LobbyInput.All;
		// Counts available inputs, not slots, so two devices in one slot are not treated as a lone
		// player.
		bool theLocalPlayerIsTheOnlyPlayer = allInputs.Count(input => input.IsAvailable()) == 1;
		if (NetworkUtility.Offline && theLocalPlayerIsTheOnlyPlayer) {
			bool nobodyElseHasJoined = true;
			if (nobodyElseHasJoined) {
				applicableInstructions = instructionsOneController;
			}
		} else if (!NetworkUtility.Offline && theLocalPlayerIsTheOnlyPlayer && RemotePlayerCount() == 0) {
			applicableInstructions = instructionsOneControllerNetworkGame;
		} else {
			applicableInstructions = GetApplicableInstructions(allInputs, instructionsLeftAndRight, instructionsDragAndDrop, instructionsBoth);
		}
		foreach (GameObject instructionsLabel in instructionsLabels) {
			instructionsLabel.SetActive(applicableInstructions == instructionsLabel);
		}
		tk2dTextMesh textMeshDragTarget = null;

		// Columns 0 to 3 are the slots, and index 4 (the array length) is the pool.
		int columnCountIncludingDeactivatedInputs = allPlayerInputs.Length + 1;
		for (int columnIndex = 0; columnIndex < columnCountIncludingDeactivatedInputs; columnIndex++) {
			bool isDeactivatedInputsColumn = columnIndex == allPlayerInputs.Length;
			bool columnIsForPlayerWhoJoinedOverNetwork = !isDeactivatedInputsColumn && PlayerSlotAssignments.SlotAssignedToAnotherClient(columnIndex);
			List<LobbyInput> column = isDeactivatedInputsColumn ? deactivatedInputs : allPlayerInputs[columnIndex];
			if (columnIsForPlayerWhoJoinedOverNetwork) {
				continue;
			}
			for (int rowIndex = 0; rowIndex < column.Count; rowIndex++) {
				LobbyInput input = column[rowIndex];
				Draggable button = inputButtons[input];
				shouldBeActive.Add(button);
				SmoothDampTowards smoothDamp = button.GetComponent<SmoothDampTowards>();
				// A held or just-dropped button stops easing and targets the heading nearest in
				// world x. Slots held remotely are skipped, while the pool is always a candidate,
				// so a target column is always found.
				if (button.IsBeingDragged || button.WasDroppedThisFrame) {
					smoothDamp.enabled = false;
					float buttonX = button.transform.position.x;
					int dragTargetColumn = -1;
					float dragTargetDistance = float.PositiveInfinity;
					for (int dragIndex = 0; dragIndex < columnCountIncludingDeactivatedInputs; dragIndex++) {
						bool considerDeactivatedInputs = dragIndex == 4;
						if (!considerDeactivatedInputs && PlayerSlotAssignments.SlotAssignedToAnotherClient(dragIndex)) {
							continue;
						}
						tk2dTextMesh otherTextMesh = considerDeactivatedInputs ? deactivatedHeading : playerHeadings[dragIndex];
						float otherX = otherTextMesh.transform.position.x;
						float distance = Mathf.Abs(otherX - buttonX);
						if (distance < dragTargetDistance) {
							dragTargetDistance = distance;
							dragTargetColumn = dragIndex;
						}
					}
					bool isDropTargetDeactivatedInputs = dragTargetColumn == 4;
					textMeshDragTarget = isDropTargetDeactivatedInputs ? deactivatedHeading : playerHeadings[dragTargetColumn];
					// The input is applied to its new column once. rowIndex is stepped back so the
					// next entry is not skipped. Resolving right away keeps the claims in step
					// before later columns are drawn.
					if (button.WasDroppedThisFrame && !dropThisFrameHandled.Contains(button)) {
						dropThisFrameHandled.Add(button);
						if (dragTargetColumn != columnIndex) {
							column.RemoveAt(rowIndex);
							rowIndex--;
							List<LobbyInput> newColumn = isDropTargetDeactivatedInputs ? deactivatedInputs : allPlayerInputs[dragTargetColumn];
							newColumn.Add(input);
							ResolveWithServerAssignments();
							somethingChanged = true;
						}
					}
				} else {
					Transform t = button.transform;
					Vector2 buttonPosition = isDeactivatedInputsColumn ? DeactivatedButtonPosition(rowIndex) : ActivatedButtonPosition(columnIndex, rowIndex);
					Vector3 targetPosition = new Vector3(buttonPosition.x, buttonPosition.y, t.localPosition.z);
					GameObject inputButtonObject = button.gameObject;
					// A button shown for the first time starts below the screen at its column's x
					// and eases up into its row.
					if (!inputButtonObject.activeSelf) {
						t.localPosition = new Vector3(targetPosition.x, offBottomOfScreen.localPosition.y, targetPosition.z);
					}
					smoothDamp.enabled = true;
					smoothDamp.Target = targetPosition;
				}
				button.Text = input.Label;
			}
		}

		// Heading color priority: the current drag target, then the pool color, then the regular
		// color for remote or occupied slots, and the deactivated color for empty local slots.
		for (int columnIndex = 0; columnIndex < columnCountIncludingDeactivatedInputs; columnIndex++) {
			bool isDeactivatedInputsColumn = columnIndex == allPlayerInputs.Length;
			bool columnIsForPlayerWhoJoinedOverNetwork = !isDeactivatedInputsColumn && PlayerSlotAssignments.SlotAssignedToAnotherClient(columnIndex);
			List<LobbyInput> column = isDeactivatedInputsColumn ? deactivatedInputs : allPlayerInputs[columnIndex];
			tk2dTextMesh columnHeading = isDeactivatedInputsColumn ? deactivatedHeading : playerHeadings[columnIndex];
			Color targetColor;
			if (columnHeading == textMeshDragTarget) {
				targetColor = dragTargetHeadingColor;
			} else if (isDeactivatedInputsColumn) {
				targetColor = deactivatedPlayerHeadingColor;
			} else if (columnIsForPlayerWhoJoinedOverNetwork) {
				targetColor = regularPlayerHeadingColor;
			} else if (column.Count > 0) {
				targetColor = regularPlayerHeadingColor;
			} else {
				targetColor = deactivatedPlayerHeadingColor;
			}
			tk2dTextMesh textMesh = isDeactivatedInputsColumn ? deactivatedHeading : playerHeadings[columnIndex];
			if (textMesh.color != targetColor) {
				textMesh.color = targetColor;
			}
			if (!isDeactivatedInputsColumn) {
				// Each slot's heading shows the name of whichever player ID the server assigns to
				// that slot.
				string playerName = PlayerSlotAssignments.SlotPlayerID(columnIndex).GetName();
				if (textMesh.text != playerName) {
					textMesh.text = playerName;
				}
				assignedElsewhereLabels[columnIndex].SetActive(columnIsForPlayerWhoJoinedOverNetwork);
			}
		}

		// Hides any button whose input was not visited, including buttons in remotely held columns
		// and buttons for unavailable inputs.
		foreach (Draggable button in inputButtons.Values) {
			button.gameObject.SetActive(shouldBeActive.Contains(button));
		}

		return somethingChanged;
	}

	/// <summary>
	/// Looks at every input it is given, whether available or not. A keyboard sets both flags, so a
	/// keyboard alone yields "both". Xbox-style gamepads alone yield left-and-right, and touch
	/// alone yields drag-and-drop. With none of these, "both" is returned.
	/// </summary>
	public static GameObject GetApplicableInstructions(IEnumerable<LobbyInput> inputs, GameObject leftAndRight, GameObject dragAndDrop, GameObject both) {
		bool areKeyboardOrMouseOrXboxGamepadPlayers = false;
		bool areTouchOrKeyboardPlayers = false;
		foreach (LobbyInput input in inputs) {
			LobbyInput.Processor processor = input.CurrentProcessor;
			bool isKeyboard = processor is KeyboardAndMouseProcessor;
			if (processor is XboxishGamepadProcessor || isKeyboard) {
				areKeyboardOrMouseOrXboxGamepadPlayers = true;
			}
			if (processor is TouchProcessor || isKeyboard) {
				areTouchOrKeyboardPlayers = true;
			}
		}
		if (areKeyboardOrMouseOrXboxGamepadPlayers && areTouchOrKeyboardPlayers) {
			return both;
		}
		if (areKeyboardOrMouseOrXboxGamepadPlayers) {
			return leftAndRight;
		}
		if (areTouchOrKeyboardPlayers) {
			return dragAndDrop;
		}
		return both;
	}

	private Vector2 DeactivatedButtonPosition(int rowIndex) {
		return new Vector2(deactivatedHeading.transform.localPosition.x, ButtonY(rowIndex));
	}

	private Vector2 ActivatedButtonPosition(int columnIndex, int rowIndex) {
		return new Vector2(playerHeadings[columnIndex].transform.localPosition.x, ButtonY(rowIndex));
	}

	/// <summary>
	/// Rows go downward from the prototype's y. Example: a start of 2 and a distance of 0.6 put row
	/// 2 at 0.8.
	/// </summary>
	private float ButtonY(int rowIndex) {
		return buttonStartY - buttonDistanceY * rowIndex;
	}

}
