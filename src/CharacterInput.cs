using System;
using UnityEngine;

/// <summary>
/// CharacterInput has lots of processors, which process input into <c>Movement</c>, <c>Jump</c>, <c>Duck</c> and <c>Fire</c>.
/// CharacterInput is an "RoleInput", meaning that only the container object "owned" by the local player reads input,
/// and the outcome of the chosen processor will be replicated to other players.
/// </summary>
public class CharacterInput : RoleInput<CharacterInput.Processor>, ProjectileLauncherInput
{
    public float Movement { get; private set; }
    public bool Jump { get; private set; }
    public bool Duck { get; private set; }
    public bool Fire { get; private set; }

    /// <summary>
    /// Whether the player can cycle through weapons. Defaults to false.
    /// </summary>
    public bool WeaponChangingEnabled { private get; set; } // This is a bit of a hack, character controllers probably shouldn't be able to set this.

    /// <summary>
    /// Whether the player is pressing the "next weapon" button.
    /// </summary>
    public bool NextWeapon { get; private set; }


    /// <summary>
    /// Whether the player is pressing the "previous weapon" button.
    /// </summary>
    public bool PreviousWeapon { get; private set; }


    public string SelectedWeapon { get; private set; }


    /// <summary>
    /// A control the player can control, if any. This must always be set, even if it is null.
    /// </summary>
    public ControlSlot EnterableVehicle { private get; set; }


    /// <summary>
    /// Whether the player wants to enter or exit the nearby vehicle, if any.
    /// </summary>
    public bool EnterVehicle { get; private set; }

    /// <summary>
    /// Aim direction relative to the character. When set, it takes priority over absoluteAim.
    /// </summary>
    Vector2? relativeAim = null;

    /// <summary>
    /// Aim as a world point. It is converted to a direction by subtracting the origin.
    /// </summary>
    Vector2? absoluteAim = null;

    /// <summary>
    /// These delegates are built once in Awake so that serialization can read and write the
    /// private-setter properties without allocating every frame.
    /// </summary>
    Func<float> getMovement;
    Action<float> setMovement;
    Func<bool> getJump;
    Action<bool> setJump;
    Func<bool> getDuck;
    Action<bool> setDuck;
    Func<bool> getFire;
    Action<bool> setFire;

    public Vector2 RelativeAim(Vector2 origin)
    {
        return RelativeAim(relativeAim, absoluteAim, origin);
    }

    /// <summary>
    /// Priority is relative aim, then absolute aim minus origin, then DefaultAim. For example,
    /// absolute (5,3) from origin (2,1) gives (3,2).
    /// </summary>
    public static Vector2 RelativeAim(Vector2? relativeAim, Vector2? absoluteAim, Vector2 origin)
    {
        if (relativeAim != null)
            return relativeAim.Value;

        if (absoluteAim != null)
            return absoluteAim.Value - origin;

        return DefaultAim;
    }

    public static Vector2 DefaultAim { get { return Vector2.right; } }

    protected override void OwnerOnlyUpdate()
    {
        if (currentProcessor != null)
        {
            // Process input
            Movement = currentProcessor.Movement;
            Jump = currentProcessor.Jump;
            Duck = currentProcessor.Duck;
            Fire = currentProcessor.Fire;

            // Settings are pushed into the processor before its outputs are read. The processor
            // may use them during its next ProcessInput.
            currentProcessor.WeaponChangingEnabled = WeaponChangingEnabled;

            NextWeapon = currentProcessor.NextWeapon;
            PreviousWeapon = currentProcessor.PreviousWeapon;
            // SelectedWeapon is not cleared when no processor is active, so it keeps its last
            // value.
            SelectedWeapon = currentProcessor.SelectedWeapon;

            currentProcessor.EnterableVehicle = EnterableVehicle;
            EnterVehicle = currentProcessor.EnterVehicle;

            relativeAim = currentProcessor.RelativeAim;
            absoluteAim = currentProcessor.AbsoluteAim;
        }
        else // Clear input; nobody is driving
        {
            Movement = 0;
            Jump = false;
            Duck = false;
            Fire = false;

            NextWeapon = false;
            PreviousWeapon = false;

            EnterVehicle = false;

            relativeAim = null;
            absoluteAim = null;
        }
    }

    void Awake()
    {
        getMovement = () => Movement;
        setMovement = delegate(float x) { Movement = x; };

        getJump = () => Jump;
        setJump = delegate(bool x) { Jump = x; };

        getDuck = () => Duck;
        setDuck = delegate(bool x) { Duck = x; };

        getFire = () => Fire;
        setFire = delegate(bool x) { Fire = x; };
    }

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // A disabled component neither sends nor receives. The same stream must be read in the
        // same field order it was written, so these six calls must keep this order on both ends.
        if (!enabled)
            return;

        NetworkUtility.Serialize(stream, getMovement, setMovement);
        NetworkUtility.Serialize(stream, getJump, setJump);
        NetworkUtility.Serialize(stream, getDuck, setDuck);
        NetworkUtility.Serialize(stream, getFire, setFire);
        NetworkUtility.Serialize(stream, ref relativeAim);
        NetworkUtility.Serialize(stream, ref absoluteAim);
    }

    const float idleAimAngleAboveHorizontal = 15;
    /// <summary>
    /// A unit vector 15 degrees above horizontal, roughly (0.966, 0.259).
    /// </summary>
    static Vector2 idleAim = new Vector2(Mathf.Cos(Mathf.Deg2Rad * idleAimAngleAboveHorizontal), Mathf.Sin(Mathf.Deg2Rad * idleAimAngleAboveHorizontal));

    /// <summary>
    /// Idle pose: crouched, not moving, aiming slightly upward. Aim is relative, so it does not
    /// depend on position.
    /// </summary>
    public void SetAsIdle()
    {
        Movement = 0;
        Jump = false;
        Duck = true;
        Fire = false;
        NextWeapon = false;
        PreviousWeapon = false;
        EnterVehicle = false;
        relativeAim = idleAim;
        absoluteAim = null;
    }

    public Type GetCurrentProcessorType()
    {
        CharacterInput.Processor p = currentProcessor;
        return p == null ? null : p.GetType();
    }

    public interface Processor
    {
        float Movement { get; }
        Vector2? RelativeAim { get; }
        Vector2? AbsoluteAim { get; }
        bool Jump { get; }
        bool Duck { get; }
        bool Fire { get; }

        bool WeaponChangingEnabled { set; }
        bool NextWeapon { get; }
        bool PreviousWeapon { get; }
        string SelectedWeapon { get; }

        ControlSlot EnterableVehicle { set; }
        bool EnterVehicle { get; }
    }
}
