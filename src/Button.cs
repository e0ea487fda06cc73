/*
 * Drives a menu button that can be pressed with the mouse, through a tk2dUIItem, or with gamepad
 * navigation. All buttons share one static highlighted button. Each Update, the highlighted button
 * moves the highlight to a neighbour on move input, a default button claims it when none is held,
 * and the highlighted button raises Pressed on select input. Pressing tweens the button's z toward
 * an offset computed in Awake, and the text colour shows the highlight.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;

public class Button : MonoBehaviour
{
	public event Action Pressed;

	[SerializeField]
	private Button up, down, left, right;

	public string Text
	{
		get
		{
			return textMesh.text;
		}
		set
		{
			if(textMesh.text != value)
			{
				textMesh.text = value;
			}
		}
	}

	public Button Up
	{
		get
		{
			// If the linked neighbour is inactive or disabled, the getter follows that neighbour's
			// own Up link, so navigation jumps over switched-off buttons; a chain that ends in
			// null yields null.
			if(up != null && !up.SwitchedOn)
			{
				// Skip unavailable buttons.
				return up.Up;
			}

			return up;
		}
		set
		{
			up = value;
		}
	}

	public Button Down
	{
		get
		{
			if(down != null && !down.SwitchedOn)
			{
				// Skip unavailable buttons.
				return down.Down;
			}

			return down;
		}
		set
		{
			down = value;
		}
	}

	public Button Left
	{
		get
		{
			if(left != null && !left.SwitchedOn)
			{
				// Skip unavailable buttons.
				return left.Left;
			}

			return left;
		}
		set
		{
			left = value;
		}
	}

	public Button Right
	{
		get
		{
			if(right != null && !right.SwitchedOn)
			{
				// Skip unavailable buttons.
				return right.Right;
			}

			return right;
		}
		set
		{
			right = value;
		}
	}

	public bool isDefault;
	public bool returnToLastSelected;

	/// <summary>
	/// Shared by every Button, so at most one button is highlighted at a time; null means none is.
	/// </summary>
	private static Button highlighted = null;
	private static Color highlightedTextColor = new Color32(255, 143, 56, 255);
	private bool wasHighlighted;
	private bool useMouseEvents = true;

	private bool mouseDown, mouseEntered;

	private Transform background;
	private tk2dTextMesh textMesh;
	private TextShadower textShadower;
	private Renderer visibilityTestRenderer;
	private float pressedBackgroundZOffset;
	private float tweenVelocity;

	public bool IsDownNow
	{
		get
		{
			return mouseDown && mouseEntered;
		}
	}

	public Color UnhighlightedTextColor
	{
		get;
		set;
	}

	public static Color NormalTextColor
	{
		get
		{
			return Color.white;
		}
	}

	public static Color UnavailableTextColor
	{
		get
		{
			return new Color(156f/255f, 156f/255f, 156f/255f);
		}
	}

	void Awake()
	{
		var thisTransform = transform;

		background = thisTransform.Find("Background");
		if(background == null)
		{
			background = thisTransform;
		}

		var textMeshTransform = thisTransform.Find("Text");
		if(textMeshTransform != null)
		{
			textMesh = textMeshTransform.GetComponent<tk2dTextMesh>();
			textShadower = textMeshTransform.GetComponent<TextShadower>();

			UnhighlightedTextColor = textMesh.color;
		}

		visibilityTestRenderer = (textMesh != null ? (Component)textMesh : (Component)background).GetComponent<Renderer>();

		// A Background child at local z 0.01 gives an offset of -0.05, so a pressed button moves
		// back by 0.05 and the background lands at -0.04 relative to the button's parent.
		float releasedZ = -0.04f;
		pressedBackgroundZOffset = releasedZ - background.localPosition.z;

		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if(uiItem != null)
		{
			uiItem.OnDown += () =>
			{
				mouseEntered = true;
				mouseDown = true;
			};
			uiItem.OnUp += () =>
			{
				mouseDown = false;
				mouseEntered = false;
			};
			uiItem.OnClick += () =>
			{
				SimulatePress();
			};

			// With a tk2dUIItem present, its callbacks replace Unity's OnMouse messages, which
			// then return early.
			useMouseEvents = false;
		}
	}

	void OnMouseDown()
	{
		if(!useMouseEvents)
		{
			return;
		}

		mouseDown = true;
	}

	void OnMouseUp()
	{
		if(!useMouseEvents)
		{
			return;
		}

		mouseDown = false;
	}

	void OnMouseEnter()
	{
		if(!useMouseEvents)
		{
			return;
		}

		mouseEntered = true;
	}

	void OnMouseExit()
	{
		if(!useMouseEvents)
		{
			return;
		}

		mouseEntered = false;
	}

	void Update()
	{
		Vector3 buttonPosition = transform.localPosition;

		// Unscaled time keeps the press animation running while the game is paused at time scale
		// 0.
		float desiredButtonZ = Mathf.SmoothDamp(buttonPosition.z, IsDownNow ? pressedBackgroundZOffset : 0f, ref tweenVelocity, 0.025f, float.PositiveInfinity, Time.unscaledDeltaTime);
		if(buttonPosition.z != desiredButtonZ)
		{
			buttonPosition.z = desiredButtonZ;
			transform.localPosition = buttonPosition;
		}

		if(textShadower != null)
		{
			textShadower.shadowPlaneZ = background.position.z;
		}

		if(wasHighlighted)
		{
			// If the text is hidden or there is no controller, we can no longer be highlighted.
			if(!IsVisible() || !GamepadAvailable())
			{
				// Dropping the highlight lets a default button claim it later; with
				// returnToLastSelected, this button becomes that default.
				highlighted = null;
				if(returnToLastSelected)
				{
					isDefault = true;
				}
			}
			else
			{
				// Is there anything that indicates we should navigate?
				ReadOnlyCollection<LobbyInput> all = LobbyInput.All;
				// Directions are tried in the order up, down, left, right, and input from any
				// lobby player counts; a direction with no usable neighbour leaves highlighted
				// null.
				if(all.Any(input => input.MoveUp))
				{
					highlighted = Up;
				}
				else if(all.Any(input => input.MoveDown))
				{
					highlighted = Down;
				}
				else if(all.Any(input => input.MoveLeft))
				{
					highlighted = Left;
				}
				else if(all.Any(input => input.MoveRight))
				{
					highlighted = Right;
				}

				if(highlighted == null)
				{
					// Highlight self to indicate we're actually highlighted.
					highlighted = this;
				}
			}
		}
		else if(isDefault && highlighted == null && IsVisible() && GamepadAvailable())
		{
			// We're a default and nothing else is highlighted: it's highlight time!
			highlighted = this;
			// With returnToLastSelected, default status comes back only through the branch above,
			// so the button that last lost the highlight gets it again.
			if(returnToLastSelected)
			{
				isDefault = false;
			}
		}

		// Read after navigation, so a button that just passed the highlight on is drawn
		// unhighlighted this frame.
		bool isHighlighted = (highlighted == this);

		if(isHighlighted)
		{
			if(LobbyInput.All.Any(input => input.Select) && Pressed != null)
			{
				Pressed();
			}
		}

		if(isHighlighted)
		{
			HighlightVisually();
		}
		else
		{
			UnhighlightVisually();
		}

		wasHighlighted = isHighlighted;
	}

	bool GamepadAvailable()
	{
		return LobbyInput.AvailableGamepadCount() > 0;
	}

	void HighlightVisually()
	{
		SetTextMeshColor(highlightedTextColor);
	}

	void UnhighlightVisually()
	{
		SetTextMeshColor(UnhighlightedTextColor);
	}

	void SetTextMeshColor(Color color)
	{
		if(textMesh == null)
		{
			// No text for this button: can't visually unhighlight it.
			return;
		}

		if(textMesh.color == color)
		{
			// No need to set.
			return;
		}

		textMesh.color = color;
	}

	public bool IsVisible()
	{
		return visibilityTestRenderer.isVisible;
	}

	private bool SwitchedOn
	{
		get
		{
			return (gameObject.activeInHierarchy && enabled);
		}
	}

	public void SimulatePress()
	{
		if(Pressed != null)
		{
			Pressed();
		}
	}

	void OnMouseUpAsButton()
	{
		if(!useMouseEvents)
		{
			return;
		}

		SimulatePress();
	}

	void OnDisable()
	{
		if(highlighted == this)
		{
			highlighted = null;
			// A disabled button gets no more Update calls, so its colour is reset here.
			UnhighlightVisually();

			// The highlight passes to the first neighbour found in the order up, down, left,
			// right.
			highlighted = Up;
			if(highlighted == null)
			{
				highlighted = Down;
			}
			if(highlighted == null)
			{
				highlighted = Left;
			}
			if(highlighted == null)
			{
				highlighted = Right;
			}
		}

		// Clears press state so a re-enabled button does not start pressed.
		mouseEntered = false;
		mouseDown = false;
	}
}
