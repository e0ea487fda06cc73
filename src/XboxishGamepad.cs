/*
 * Defines the common gamepad layout and builds the fixed table of 11 slots, each holding three
 * gamepad objects, in a static constructor. Processors get the shared objects through Get, call
 * Update once per frame to turn held buttons into PressedThisFrame flags, and use IsActive to
 * decide whether the pad is in use. Concrete classes supply raw readings, availability and a
 * display name.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using InControl;

/// <summary>
/// A gamepad with some assumed layout following the Xbox gamepad style of an
/// abxy set of buttons, LT/RT/LB/RB buttons, start/back buttons, 2 continuous
/// stick sets and sometimes a DPad. PLEASE NOTE: I could name this BaseGamepad,
/// or StartBackGamepad, but I'm naming it after an actual console for ease of
/// describing the button layout.
/// </summary>
public abstract class XboxishGamepad
{
    /// <summary>
    /// Applied to each stick axis on its own rather than to the stick's length.
    /// </summary>
    public const float StickDeadzone = 0.2f;

    public abstract Vector2 LeftStick { get; }
    public abstract Vector2 RightStick { get; }
    public abstract bool A { get; }
    public abstract bool B { get; }
    public abstract bool X { get; }
    public abstract bool Y { get; }
    public abstract bool Start { get; }
    public abstract bool Back { get; }
    public abstract bool LB { get; }
    public abstract bool RB { get; }
    public abstract float LT { get; }
    public abstract float RT { get; }
    public abstract bool DPadUp { get; }
    public abstract bool DPadDown { get; }
    public abstract bool DPadLeft { get; }
    public abstract bool DPadRight { get; }
    public abstract bool LeftStickClick { get; }
    public abstract bool RightStickClick { get; }
    public abstract bool IsAvailable();
    public abstract string Name { get; }

    protected XboxishGamepad() { }

    /// <summary>
    /// Runs before the first use of any static member, such as Get, so the InControl manager is
    /// enabled before any controller object is created.
    /// </summary>
    static XboxishGamepad()
    {
        Utility.PermanentSystem.GetComponentInChildren<InControlManager>().enabled = true;

        // Make a ReadOnlyCollection of ReadOnlyCollections of Gamepads so nobody
        // can do something horrid to it.
        var list = new System.Collections.Generic.List<ReadOnlyCollection<XboxishGamepad>>();
        // Each slot lists InControlController first, then the two index-based controllers.
        // Processors receive the slot's objects in this order.
        for (int i = 0; i < 11; ++i)
        {
            var innerList = new System.Collections.Generic.List<XboxishGamepad>();
            innerList.Add(new InControlController());
            innerList.Add(new AndroidXboxController(i));
            innerList.Add(new PreconfiguredController(i));
            list.Add(innerList.AsReadOnly());
        }
        gamepads = list.AsReadOnly();
    }

    /// <summary>
    /// Sticks are tested per axis. For example, a stick at (0.15, 0.15) counts as idle even though
    /// its length is about 0.21, while triggers need 0.1 or more.
    /// </summary>
    public virtual bool IsActive()
    {
        Vector2 left = LeftStick;
        Vector2 right = RightStick;
        
        return A || B || X || Y || Start || Back || LB || RB ||
            LT >= 0.1f || RT >= 0.1f ||
            DPadUp || DPadDown || DPadLeft || DPadRight ||
            LeftStickClick || RightStickClick ||
            Mathf.Abs(left.x) >= StickDeadzone || Mathf.Abs(left.y) >= StickDeadzone ||
            Mathf.Abs(right.x) >= StickDeadzone || Mathf.Abs(right.y) >= StickDeadzone;
    }

    /// <summary>
    /// Returns null unless a subclass links the gamepad to a player.
    /// </summary>
    public virtual PlayerID? PlayerID { get { return null; } }

    private static ReadOnlyCollection<ReadOnlyCollection<XboxishGamepad>> gamepads;

    /// <summary>
    /// Index must be 0 to 10; larger values throw from the collection indexer.
    /// </summary>
    public static ReadOnlyCollection<XboxishGamepad> Get(int index) { return gamepads[index]; }

    public bool APressedThisFrame { get; private set; }
    public bool BPressedThisFrame { get; private set; }
    public bool XPressedThisFrame { get; private set; }
    public bool YPressedThisFrame { get; private set; }
    public bool StartPressedThisFrame { get; private set; }
    public bool BackPressedThisFrame { get; private set; }
    public bool LBPressedThisFrame { get; private set; }
    public bool RBPressedThisFrame { get; private set; }
    public bool DPadUpPressedThisFrame { get; private set; }
    public bool DPadDownPressedThisFrame { get; private set; }
    public bool DPadLeftPressedThisFrame { get; private set; }
    public bool DPadRightPressedThisFrame { get; private set; }
    public bool LeftStickClickPressedThisFrame { get; private set; }
    public bool RightStickClickPressedThisFrame { get; private set; }

    /// <summary>
    /// Starts at -1 so the first Update call always runs.
    /// </summary>
    private int updatedForFrame = -1;

    public void Update()
    {
        int frame = Time.frameCount;
        // Later calls in the same frame return early, so the edge flags are not cleared by a
        // second caller.
        if (frame == updatedForFrame)
            return;
        updatedForFrame = frame;

        APressedThisFrame = ThisFrame(A, ref lastFrameA);
        BPressedThisFrame = ThisFrame(B, ref lastFrameB);
        XPressedThisFrame = ThisFrame(X, ref lastFrameX);
        YPressedThisFrame = ThisFrame(Y, ref lastFrameY);
        StartPressedThisFrame = ThisFrame(Start, ref lastFrameStart);
        BackPressedThisFrame = ThisFrame(Back, ref lastFrameBack);
        LBPressedThisFrame = ThisFrame(LB, ref lastFrameLB);
        RBPressedThisFrame = ThisFrame(RB, ref lastFrameRB);
        DPadUpPressedThisFrame = ThisFrame(DPadUp, ref lastFrameDPadUp);
        DPadDownPressedThisFrame = ThisFrame(DPadDown, ref lastFrameDPadDown);
        DPadLeftPressedThisFrame = ThisFrame(DPadLeft, ref lastFrameDPadLeft);
        DPadRightPressedThisFrame = ThisFrame(DPadRight, ref lastFrameDPadRight);
        LeftStickClickPressedThisFrame = ThisFrame(LeftStickClick, ref lastFrameLeftStickClick);
        RightStickClickPressedThisFrame = ThisFrame(RightStickClick, ref lastFrameRightStickClick);
    }

    private bool lastFrameA, lastFrameB, lastFrameX, lastFrameY;
    private bool lastFrameStart, lastFrameBack, lastFrameLB, lastFrameRB;
    private bool lastFrameDPadUp, lastFrameDPadDown, lastFrameDPadLeft, lastFrameDPadRight;
    private bool lastFrameLeftStickClick, lastFrameRightStickClick;

    /// <summary>
    /// Rising-edge test that also stores the state for the next frame. For a button held over
    /// frames reading true, true, false, true, it returns true, false, false, true.
    /// </summary>
    private bool ThisFrame(bool down, ref bool lastFrame)
    {
        bool result = down && !lastFrame;
        lastFrame = down;
        return result;
    }
}
