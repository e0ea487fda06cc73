/*
 * Lets other code drive a character by writing Movement, Jump, Duck, Fire, RelativeAim and
 * SelectedWeapon directly. On Awake it registers with the sibling CharacterInput, marks that input
 * used and hands it to the root's CharacterControl2D.
 */
using UnityEngine;


public class EnemyCharacterInput : RoleInputProcessor, CharacterInput.Processor
{
    public float Movement { get; set; }
    public bool Jump { get; set; }
    public bool Duck { get; set; }
    public bool Fire { get; set; }

    public Vector2? RelativeAim { get; set; }
    public Vector2? AbsoluteAim { get { return null; } }

    public bool WeaponChangingEnabled { set { } }
    public bool NextWeapon { get { return false; } }
    public bool PreviousWeapon { get { return false; } }
    public string SelectedWeapon { get; set; }

    public ControlSlot EnterableVehicle { private get; set; }
    public bool EnterVehicle { get; private set; }

    void Awake()
	{
		CharacterInput input = GetComponent<CharacterInput>();
		input.AddProcessor(this);
		input.SetUsed(true);

		transform.root.GetComponent<CharacterControl2D>().Input = input;
	}

    /// <summary>
    /// Reads no devices; its status is ACTIVE on every call.
    /// </summary>
    public override ProcessorStatus ProcessInput()
	{
		return ProcessorStatus.ACTIVE;
	}
}
