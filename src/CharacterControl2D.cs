/*
 * Drives a two-dimensional character that walks, jumps, wall-jumps, ducks, aims, switches weapons
 * and picks vehicles, with a CharacterInput as its only source of intent. FixedUpdate turns input,
 * contact sets and extra velocities into the Rigidbody2D velocity, and the collision and trigger
 * callbacks refill those contact sets after each physics step. OnAnimatorMove replaces that
 * velocity with root motion while grounded and resizes the colliders to match the animation.
 * Update handles facing, aim, weapon choice and the nearest controllable slot. Weapon changes go
 * out by RPC, and OnSerializeNetworkView feeds a target position that FixedUpdate blends toward on
 * remote copies.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// Has logic that applies to all Human characters - Player, Enemy, and NPCs.
public class CharacterControl2D : MonoBehaviour
{
    private const float slopeLimit = 1.090831f; // radians; 62.5 degrees
    private const float movementSpeedMultiplier = 1.821491f;
    private const float movementAnimationSpeed = 1.4f;
    private const float maxHorizontalSpeed = 11.940628f; // units/s
    private const float airHorizontalAcceleration = 23.881256f; // units/s
    /// <summary>
    /// Compared both as an angle from vertical when aiming and as a raw normal.y threshold for
    /// walkable ground in OnCollisionStay2D.
    /// </summary>
    private const float aimingMinAngleToVertical = 0.2f; // radians; most inputs are snapped to 8ths of a circle, so 0.2 is a snapped input
    private const float aimingMinDistance = 0.71f; // units; 0.71 = max(abs(cos(0.2 rad) - sin(0.2 rad)), abs(cos(0.2 rad) + sin(0.2 rad)))
    private const float sqrAimingMinDistance = aimingMinDistance * aimingMinDistance;
    private const int controllerLayer = 0;
    public event WeaponChangedHandler WeaponChanged;
    public delegate void WeaponChangedHandler(string newWeapon);
    private const float duckSlideDeceleration = 10.4f;
    /// <summary>
    /// Forced onto the local position every Update and sent in OnSerializeNetworkView, so remote
    /// copies take the owner's depth.
    /// </summary>
    public float z = -0.1f;

    Rigidbody2D rigidbody2D;
    public Transform WeaponPivot { get; private set; }
    Transform weaponPivots;
    Vector2 velocity;
    /// <summary>
    /// Refilled by OnCollisionStay2D after each physics step and cleared at the end of FixedUpdate,
    /// so a non-empty set means contact during the last step.
    /// </summary>
    HashSet<GameObject> groundTouches = new HashSet<GameObject>();
    HashSet<GameObject> groundTriggerTouches = new HashSet<GameObject>();
    /// <summary>
    /// Lets OnTriggerEnter2D re-add a one-way platform without the downward-motion and raycast
    /// checks for a few frames after ExitTrigger drops it.
    /// </summary>
    GameObject recentlyExitedGroundTrigger;
    int recentlyExitedGroundTriggerExpiresOnFrame;
    int framesSinceJump;
    bool manuallyGroundedLastFrame;
    bool grounded;
    Vector2 colliderBottomOffset;
    private int groundLayerMask;
    GameObject previousPlatform;
    Vector2 previousPlatformPosition;
    /// <summary>
    /// Velocity borrowed from a moving platform. It is added just before it is applied and taken
    /// off again at the start of the next FixedUpdate, so it never builds up in the character's own
    /// velocity.
    /// </summary>
    Vector2 platformAddedVelocity;
    Vector3 lastSafePosition;
    Vector3 lastLastSafePosition;
    float jumpCancelTimeRemaining;
    /// <summary>
    /// Shared buffer for RaycastNonAlloc, which fills at most 10 hits per cast.
    /// </summary>
    RaycastHit2D[] hits = new RaycastHit2D[10];
    /// <summary>
    /// Static and recomputed in every Start from Physics2D.gravity, so all characters share the
    /// same jump tuning.
    /// </summary>
    static float jumpVelocity;
    static float jumpCancelTime;
    static float jumpCancelImpulse;
    bool wallHit;
    Vector2 wallHitNormal;
    public CharacterInput Input { get; set; }
    Animator animator;
    int velocityParam;
    int airborneParam;
    int jumpParam;
    int airborneTag;
    int duckParam;
    int colliderHeightFractionParam;
    int duckingState;
    Transform leftHand;
    Transform rightHand;
    Vector3 correctedAim = new Vector3(1, 0, 0);
    bool facingRight = true;
    List<string> weaponNames = new List<string>();
    int weaponIndex = -1;
    /// <summary>
    /// Assigning this wraps out-of-range values once in each direction. It only activates a weapon
    /// and sends it to other peers when the resulting index differs from the current one.
    /// </summary>
    int WeaponIndex
    {
        get { return weaponIndex; }
        set
        {
            /*
            Left inclusive: 0
            Right inclusive: weaponNames.Count - 1
            
            Left inclusive: 0
            Right exclusive: weaponNames.Count
            Length: weaponNames.Count - 0 = weaponNames.Count
            
            Negative indices/overflows = take the desired index, add the length, and clamp into left and right inclusive.
            */
            int libraryLength = weaponNames.Count;
            // Handle negative indices by wrapping them around to the end of the array.
            if (value < 0)
                value += libraryLength;
            // Handle overflows by wrapping them at the beginning of the array.
            if (value >= libraryLength)
                value -= libraryLength;
            // Clamp the libraryIndex into a valid range.
            value = Mathf.Clamp(value, 0, libraryLength - 1);
            // With 3 weapons, -1 becomes 2 and 3 becomes 0. Because the wrap is applied only once,
            // the clamp catches anything further out, so -5 becomes -2 and then 0.
            if (weaponIndex != value)
            {
                weaponIndex = value;
                string newWeaponName = weaponNames[value];

                if (NetworkUtility.Offline)
                    SetWeapon(newWeaponName);
                else
                {
                    // The RPC only reaches other peers, so the local copy is switched by the
                    // direct call that follows.
                    networkView.RPC("SetWeapon", RPCMode.Others, newWeaponName);
                    SetWeapon(newWeaponName);
                }
            }
        }
    }
    /// <summary>
    /// Unit vector 0.2 rad to the right of vertical, roughly (0.199, 0.980). CorrectAndSetAim
    /// substitutes it for near-vertical upward aims.
    /// </summary>
    static Vector3 aimingStraightUp = new Vector3(Mathf.Sin(aimingMinAngleToVertical), Mathf.Cos(aimingMinAngleToVertical), 0);

    float standingHeight, standingCenterY;
    float lastMovementDirection;
    BoxCollider2D boxCollider;
    CircleCollider2D topCircleCollider;
    CircleCollider2D bottomCircleCollider;

    private static Quaternion leftRotation = Quaternion.Euler(0, -90, 0);
    private static Quaternion rightRotation = Quaternion.Euler(0, 90, 0);

    /// <summary>
    /// Null except on copies that receive state in OnSerializeNetworkView, and set back to null by
    /// OnRespawned.
    /// </summary>
    Vector2? networkTargetPosition;
    Vector2 networkAddedVelocity;
    Vector2 lastColliderBottomPosition;
    Vector2 colliderBottomPosition;
    ProjectileLauncher[] projectileLaunchers;
    NetworkView networkView;
    bool readyForRPCs;

    GameObject player;
    ControlSlot[] controllables;

    /// <summary>
    /// Stores the controlling player, adopts its CharacterInput and marks it used. It also hands
    /// that input to the weapons, which only works once Start has collected them, so Start repeats
    /// that step.
    /// </summary>
    void SetController(GameObject player)
    {
        this.player = player;
        var input = Input = player.GetComponent<CharacterInput>();
        input.SetUsed(true);
        SetProjectileLauncherInputs();
    }
    void OnEnable()
    {
        var input = Input;
        if (input != null)
            input.SetUsed(true);
    }
    void OnDisable()
    {
        var input = Input;
        if (input != null)
            input.SetUsed(false);
    }
    void Start()
    {
        /*
        Two gameplay constants:
        1. jumpVelocity is the maximum initial velocity of a jump.
        2. jumpCancelTime is how long a jump can last. If the player cancels the
           jump, then the character can't continue upward for this amount of time.
        */
        jumpVelocity = -Physics2D.gravity.y;
        // With gravity y = -g, jumpVelocity is g and this gives -(g / -g) * 0.5 = 0.5 s, whatever
        // g is.
        jumpCancelTime = -(jumpVelocity / Physics2D.gravity.y) * 0.5f;
        // Negative, half of gravity's per-second pull. At g = 9.81, a jump released after 0.2 s
        // goes from about 7.85 to about 2.95 units/s upward.
        jumpCancelImpulse = Physics2D.gravity.y * 0.5f;

        rigidbody2D = GetComponent<Rigidbody2D>();
        weaponPivots = GetWeaponPivots(transform);
        boxCollider = GetComponentInChildren<BoxCollider2D>();
        // Point just under the box collider: half the box height below its centre, then one circle
        // radius further, then 0.005. FixedUpdate records this point each step for the one-way
        // platform raycast.
        colliderBottomOffset = boxCollider.offset - new Vector2(0, boxCollider.size.y * 0.5f) - new Vector2(0, GetComponent<CircleCollider2D>().radius) - new Vector2(0, 0.005f);
        groundLayerMask = 134217729;

        animator = GetComponent<Animator>();
        velocityParam = Animator.StringToHash("Forward Velocity");
        airborneParam = Animator.StringToHash("Airborne");
        jumpParam = Animator.StringToHash("Jump");
        airborneTag = Animator.StringToHash("Airborne");
        duckParam = Animator.StringToHash("Duck");
        colliderHeightFractionParam = Animator.StringToHash("Collider Height Fraction");
        duckingState = Animator.StringToHash("Base Layer.Ducking");

        // A character counts as AI when any direct child carries an EnemyCharacterInput, which
        // changes the weapon filter below.
        bool isAI = transform.Cast<Transform>().Any(child => child.GetComponent<EnemyCharacterInput>());
        for (int n = weaponPivots.childCount, i = 0; i < n; i++)
        {
            Transform weaponPivot = weaponPivots.GetChild(i);
            string weaponName = weaponPivot.name;
            if (AllowedWeapons.IsWeaponAllowed(weaponName, isAI))
                weaponNames.Add(weaponName);
            else
            {
                // Destroy takes effect later, so the pivot is also unparented right away. That
                // removes it from weaponPivots now, shifting later children down one index, which
                // is why n and i are both decremented.
                Destroy(weaponPivot.gameObject);
                weaponPivot.SetParent(null, false); // FindObjectsOfType can still include destroyed objects if they are children.
                n--;
                i--;
            }
        }
        // Stays -1 unless the setter already ran, so the first allowed weapon is equipped without
        // the setter's network RPC.
        if (weaponIndex == -1)
        {
            weaponIndex = 0;
            SetWeapon(weaponNames[weaponIndex]);
        }

        standingHeight = boxCollider.size.y;
        standingCenterY = boxCollider.offset.y;

        var circleColliders = GetComponents<CircleCollider2D>();
        // Works out which of the two circle colliders is on top by comparing their vertical
        // offsets. OnAnimatorMove moves the top one, and the slope probe uses the bottom one.
        if (circleColliders[0].offset.y > circleColliders[1].offset.y)
        {
            topCircleCollider = circleColliders[0];
            bottomCircleCollider = circleColliders[1];
        }
        else
        {
            topCircleCollider = circleColliders[1];
            bottomCircleCollider = circleColliders[0];
        }

        // Collected once. Slots on other characters are excluded, and slots destroyed later show
        // up as null and are skipped in Update.
        controllables = FindObjectsOfType<ControlSlot>().Where(i => i.GetComponent<CharacterControl2D>() == null).ToArray();
        projectileLaunchers = weaponPivots.GetComponentsInChildren<ProjectileLauncher>(true);
        SetProjectileLauncherInputs();
        networkView = GetComponent<NetworkView>();
    }
    /// <summary>
    /// Does nothing before Start has filled projectileLaunchers. Otherwise it points every
    /// launcher, including inactive ones, at the current input.
    /// </summary>
    void SetProjectileLauncherInputs()
    {
        if (projectileLaunchers == null)
            return;
        foreach (var projectileLauncher in projectileLaunchers)
            projectileLauncher.Input = Input;
    }
    void OnLoadedLevelEverywhere()
    {
        readyForRPCs = true;
    }
    [RPC]
    void SetWeapon(string weaponName, NetworkMessageInfo info)
    {
        // RPCs not sent by the view's owner are ignored.
        if (!NetworkUtility.IsFromOwner(info, networkView))
            return;
        SetWeapon(weaponName);
    }
    /// <summary>
    /// Hides the old weapon before activating the new one. Picking the same name again ends with it
    /// active, because the new pivot is turned on after the old one is turned off.
    /// </summary>
    void SetWeapon(string weaponName)
    {
        if (WeaponPivot != null)
            WeaponPivot.gameObject.SetActive(false); // Previous weapon renders otherwise on the first frame.
        WeaponPivot = SetUpNewWeapon(weaponPivots, weaponName, out leftHand, out rightHand);
        if (WeaponChanged != null)
            WeaponChanged(weaponName);
    }
    /// <summary>
    /// Static so other classes can equip a pivot and find its hands the same way. The hand
    /// transforms become OnAnimatorIK's targets.
    /// </summary>
    public static Transform SetUpNewWeapon(Transform weaponPivots, string weaponName, out Transform leftHand, out Transform rightHand)
    {
        var weaponPivot = weaponPivots.Find(weaponName);
        leftHand = weaponPivot.Find("Left Hand");
        rightHand = weaponPivot.Find("Right Hand");
        weaponPivot.gameObject.SetActive(true);
        return weaponPivot;
    }
    public static Transform GetWeaponPivots(Transform character)
    {
        return character.FindIncludingInChildren("Weapon Pivots");
    }
    /// <summary>
    /// Rebuilds velocity each physics step. It strips the platform and network shares added last
    /// step, decides grounding, applies jumps, slope following, air control and gravity, adds the
    /// extra shares back, then resets the contact sets for the callbacks.
    /// </summary>
    void FixedUpdate()
    {
        var input = Input;
        if (input == null)
            return;

        // Runs before the time-scale check so the idle state is applied even while paused.
        IdleInputIfAppropriate();

        if (Time.timeScale == 0)
            return;

        float dt = Time.deltaTime;

        { // Platform movement, etc.
            if (rigidbody2D.gravityScale != 1)
                rigidbody2D.gravityScale = 1;

            velocity -= platformAddedVelocity;
            platformAddedVelocity = Vector2.zero;
            if (networkTargetPosition != null)
            {
                velocity -= networkAddedVelocity;
                networkAddedVelocity = Vector2.zero;
            }

            // framesSinceJump must exceed 1. A jump leaves it at 1 after this step, so the
            // character stays airborne for the next step while its ground contacts are still
            // present.
            grounded = framesSinceJump > 1 && (manuallyGroundedLastFrame || groundTouches.Count > 0 || groundTriggerTouches.Count > 0);
            manuallyGroundedLastFrame = false;
            if (grounded || wallHit)
            {
                if (input.Jump)
                {
                    if (wallHit)
                        velocity.x = maxHorizontalSpeed * wallHitNormal.x;
                    velocity.y = jumpVelocity;
                    jumpCancelTimeRemaining = jumpCancelTime;
                    framesSinceJump = 0;
                    grounded = false;
                }
            }
        }
        wallHit = false;

        if (grounded && !input.Jump)
        {
            float vy = velocity.y;
            // On a one-way platform, gravity is turned off and vertical speed is zeroed so the
            // body stays on the thin trigger instead of sinking through it. On solid ground, the
            // physics engine's vertical speed is kept.
            if (groundTriggerTouches.Count > 0)
            {
                velocity.y = 0;
                rigidbody2D.gravityScale = 0;
            }
            else
                velocity.y = rigidbody2D.velocity.y;

            jumpCancelTimeRemaining = 0;
            var touchesIterator = groundTouches.GetEnumerator();
            touchesIterator.MoveNext();
            // An enumerator over an empty set yields null here, so the trigger set is only
            // consulted when there was no solid contact.
            GameObject platform = touchesIterator.Current;
            if (platform == null)
            {
                touchesIterator = groundTriggerTouches.GetEnumerator();
                touchesIterator.MoveNext();
                platform = touchesIterator.Current;
            }
            if (platform != null)
            {
                Vector2 platformPosition = platform.transform.position;
                // Platform velocity is the platform's displacement since the last step divided by
                // dt, and it is used only when the same platform carried the character both steps.
                // Switching platforms skips one step.
                if (platform == previousPlatform)
                    platformAddedVelocity += (platformPosition - previousPlatformPosition) / dt;
                previousPlatformPosition = platformPosition;
                previousPlatform = platform;
            }
            float maxDelta = Mathf.Abs(velocity.x * dt);
            if (maxDelta > 0)
            {
                // Probes 8 directions for the bottom circle, from +slopeLimit down in steps of
                // 2*slopeLimit/8, about 0.273 rad. That is roughly 62.5, 46.9, 31.3, 15.6, 0,
                // -15.6, -31.3 and -46.9 degrees, each moved maxDelta along the direction of
                // travel.
                int steps = 8;
                float step = slopeLimit * 2 / steps;
                var position = (Vector2)transform.position + bottomCircleCollider.offset;
                float radius = bottomCircleCollider.radius;
                bool updatedVelocity = false;
                Vector2 rayDestination = default(Vector2);
                for (float angle = slopeLimit, i = 0; i < steps; i++)
                {
                    rayDestination = position + new Vector2(Mathf.Cos(angle) * Mathf.Sign(velocity.x), Mathf.Sin(angle)) * maxDelta;
                    // The loop stops at the steepest upward direction whose circle still overlaps
                    // ground.
                    if (Physics2D.OverlapCircle(rayDestination, radius, groundLayerMask) != null)
                    {
                        // A hit on the very first, steepest probe means a slope steeper than the
                        // limit, so the velocity is left as it is. The exception is standing on a
                        // one-way platform, which has no physics contact to hold the character.
                        if (i != 0 || groundTriggerTouches.Count > 0)
                            updatedVelocity = true;
                        break;
                    }
                    angle -= step;
                }
                if (updatedVelocity)
                {
                    // Moves the character to the chosen probe point within this step, which lets
                    // it follow slopes up or down. It also keeps the character grounded next step
                    // without a contact.
                    velocity = (rayDestination - position) / dt;
                    manuallyGroundedLastFrame = true;
                }
                else if (groundTriggerTouches.Count > 0) // Force off of a slope.
                {
                    grounded = false;
                    velocity.y = vy;
                    rigidbody2D.gravityScale = 1;
                }
            }
        }

        // Air control and gravity apply only after at least one step has passed since a jump.
        if (!grounded)
        {
            if (framesSinceJump > 0)
            {
                jumpCancelTimeRemaining -= dt;
                // Releasing jump during the cancel window applies the downward impulse once.
                // Zeroing the remaining time prevents a repeat.
                if (jumpCancelTimeRemaining > 0 && !input.Jump)
                {
                    velocity.y += jumpCancelImpulse;
                    jumpCancelTimeRemaining = 0;
                }

                velocity += Physics2D.gravity * dt;

                // Moves horizontal speed toward the input's target by at most 23.88 * dt per step.
                // With dt = 0.02 that is about 0.478 units/s, so going from rest to full speed
                // takes about 25 steps (0.5 s).
                float target = MovementInputToFractionOfMaximumHorizontalSpeed(input.Movement) * maxHorizontalSpeed;
                float maxChange = airHorizontalAcceleration * dt;
                float delta = target - velocity.x;
                velocity.x += Mathf.Min(Mathf.Abs(delta), maxChange) * Mathf.Sign(delta);
            }
            previousPlatform = null;
        }

        velocity += platformAddedVelocity;
        if (networkTargetPosition != null)
        {
            Vector2 position = transform.position;
            Vector2 target = networkTargetPosition.Value;
            // Within 10 units, the character covers 10% of the gap to the network target each
            // step, through a velocity taken off again next step. For example, a 2-unit gap moves
            // it 0.2 units. Farther away, it snaps straight to the target.
            if ((position - target).sqrMagnitude <= 10 * 10)
            {
                var newPosition = position * 0.9f + target * 0.1f;
                networkAddedVelocity = (newPosition - position) / dt;
                velocity += networkAddedVelocity;
            }
            else
                transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
        rigidbody2D.velocity = velocity;

        groundTouches.Clear();
        // Each step drops one trigger contact through ExitTrigger. That marks it recently exited,
        // so OnTriggerStay2D re-adds it without the raycast while the overlap lasts.
        var triggerExit = groundTriggerTouches.FirstOrDefault();
        if (triggerExit != null)
            ExitTrigger(triggerExit);
        framesSinceJump++;

        // Keeps the previous step's bottom point. OnTriggerEnter2D casts from it to check that the
        // character came from above the platform.
        lastColliderBottomPosition = colliderBottomPosition;
        colliderBottomPosition = (Vector2)transform.position + colliderBottomOffset;
        if (recentlyExitedGroundTrigger != null && Time.frameCount >= recentlyExitedGroundTriggerExpiresOnFrame)
            recentlyExitedGroundTrigger = null;
    }
    /// <summary>
    /// Nonzero input maps to between half and full speed with the same sign. For example, 0.4 gives
    /// 0.7 and -1 gives -1.
    /// </summary>
    static float MovementInputToFractionOfMaximumHorizontalSpeed(float movement)
    {
        if (movement == 0)
            return 0;
        float frac = Mathf.Abs(movement) / 1 * 0.5f + 0.5f; // Movement == 0 -> 0.5; Movement == 1 -> 1.
        return frac * Mathf.Sign(movement);
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        OnCollisionStay2D(collision);
    }
    /// <summary>
    /// Contacts with the excluded layers count neither as ground nor as walls. Each contact is
    /// tested separately, so one object can be both.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.collider == null)
            return;
        var touchingGO = collision.gameObject;
        int touchingLayer = touchingGO.layer;
        if (touchingLayer == 28 || (touchingLayer >= 12 && touchingLayer < 16) || (touchingLayer >= 16 && touchingLayer < 20))
            return;
        foreach (var contact in collision.contacts)
        {
            Vector2 normal = contact.normal;
            if (normal.y > aimingMinAngleToVertical) // this is a rough threshold for whether the surface can be walked on
            {
                groundTouches.Add(touchingGO);
                if (touchingGO.GetComponent<HorizontalScroller2D>() == null && touchingGO.GetComponent<Projectile>() == null && !touchingGO.CompareTag("Unsafe Ground"))
                {
                    // The position before the latest safe one is kept too, and campaign respawns
                    // use that older one.
                    lastLastSafePosition = lastSafePosition;
                    lastSafePosition = transform.position;
                }
            }
            // A contact on a wall-jumpable object counts as a wall when its normal is within 0.1
            // of horizontal. FixedUpdate reads wallHit once and then clears it.
            if (touchingGO.CompareTag("Walljumpable") && Mathf.Abs(normal.y) < 0.1f)
            {
                wallHit = true;
                wallHitNormal = normal;
            }
        }
    }
    void OnCollisionExit2D(Collision2D collision)
    {
        groundTouches.Remove(collision.gameObject);
    }
    /// <summary>
    /// Only one-way platforms are tracked. OnTriggerStay2D calls this too, so the checks run every
    /// step the trigger overlaps.
    /// </summary>
    void OnTriggerEnter2D(Collider2D trigger)
    {
        GameObject triggerGO = trigger.gameObject;
        if (!triggerGO.CompareTag("One-way Platform"))
            return;
        if (recentlyExitedGroundTrigger == triggerGO)
        {
            groundTriggerTouches.Add(triggerGO);
            return;
        }
        // Moving up or standing still never lands on a one-way platform, so jumping up through it
        // stays possible.
        if (velocity.y >= 0) // Must be moving downward onto the platform.
            return;
        // Only the first 10 hits of the cast are checked for this trigger.
        int hitCount = Physics2D.RaycastNonAlloc(lastColliderBottomPosition, Vector2.down, hits, float.PositiveInfinity, groundLayerMask);
        bool wasAbove = false;
        for (int i = 0; i < hitCount; i++)
        {
            if (hits[i].collider == trigger)
            {
                wasAbove = true;
                break;
            }
        }
        if (!wasAbove) // The top of the one-way platform is skinny. We need to be sure the player started above that top surface.
            return;
        groundTriggerTouches.Add(triggerGO);
    }
    void OnTriggerStay2D(Collider2D trigger)
    {
        OnTriggerEnter2D(trigger);
    }
    void OnTriggerExit2D(Collider2D trigger)
    {
        ExitTrigger(trigger.gameObject);
    }
    /// <summary>
    /// Only a trigger that was actually in the set gets the grace window, which lasts until 5
    /// frames from now.
    /// </summary>
    void ExitTrigger(GameObject triggerGO)
    {
        if (groundTriggerTouches.Remove(triggerGO))
        {
            recentlyExitedGroundTrigger = triggerGO;
            recentlyExitedGroundTriggerExpiresOnFrame = Time.frameCount + 5; // Should take 3 frames to Raycast into the platform, but I don't want to ignore it in the cast.
        }
    }
    /// <summary>
    /// Per-frame handling of facing, depth, animator inputs, aim, weapon switching and vehicle
    /// choice. Everything after the pivot check needs an equipped weapon.
    /// </summary>
    void Update()
    {
        var input = Input;
        if (input == null)
            return;

        IdleInputIfAppropriate();

        if (Time.timeScale == 0)
            return;

        input.WeaponChangingEnabled = weaponNames.Count > 1;

        Transform weaponPivot = WeaponPivot;
        if (weaponPivot == null)
            return;

        Vector3 weaponPivotPosition = weaponPivot.position;
        Vector2 aim = input.RelativeAim(weaponPivotPosition);
        // Small horizontal aims keep the current facing, so aiming nearly straight up or down does
        // not flip the character.
        if (Mathf.Abs(aim.x) > 0.03f)
            facingRight = aim.x >= 0;
        bool faceRight = facingRight;
        var newRotation = faceRight ? rightRotation : leftRotation;
        if (transform.localRotation != newRotation)
            transform.localRotation = newRotation;
        Vector3 newPosition = transform.localPosition;
        if (newPosition.z != z)
        {
            newPosition.z = z;
            transform.localPosition = newPosition;
        }

        // Signed by facing, so moving against the facing direction gives a negative value.
        animator.SetFloat(velocityParam, (faceRight ? 1 : -1) * input.Movement);
        CorrectAndSetAim(aim, ref correctedAim, weaponPivot, weaponPivotPosition, faceRight, false);

        animator.SetBool(jumpParam, input.Jump);
        animator.SetBool(duckParam, input.Duck);

        if (input.NextWeapon)
            WeaponIndex++;
        if (input.PreviousWeapon)
            WeaponIndex--;
        // Selection by name waits until the level has loaded on all peers, because the setter may
        // send an RPC.
        if (readyForRPCs)
        {
            string weaponName = input.SelectedWeapon;
            if (weaponName != null)
            {
                var currentWeaponPivot = WeaponPivot;
                if (currentWeaponPivot != null && currentWeaponPivot.name != weaponName)
                {
                    for (int i = 0, n = weaponNames.Count; i < n; i++)
                    {
                        if (weaponNames[i] == weaponName)
                        {
                            WeaponIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        // Picks the nearest slot by squared x/y distance that this player may control and does not
        // already control. It is then offered through the input.
        ControlSlot newVehicle = null;
        var playerPosition = transform.position;
        float nearestSqrDistanceToControllable = float.MaxValue;
        foreach (var iter in controllables)
        {
            if (iter == null)
                continue; // in case it was destroyed
            if (!iter.gameObject.activeInHierarchy)
                continue; // one of a mech's slots for weapons won't be active by itself, for instance
            if (!iter.CanBeControlledBy(this.player))
                continue;
            if (iter.Controller == this.player)
                continue;
            Vector3 diff = iter.transform.position - playerPosition;
            float sqrDistanceToControllable = Vector2.SqrMagnitude(diff);
            if (sqrDistanceToControllable < nearestSqrDistanceToControllable)
            {
                newVehicle = iter;
                nearestSqrDistanceToControllable = sqrDistanceToControllable;
            }
        }
        input.EnterableVehicle = newVehicle;
        if (input.EnterVehicle && newVehicle != null)
            newVehicle.SendRequestForControlFrom(player);
    }
    /// <summary>
    /// Idles the input whenever this player also controls a non-exclusive slot that has an
    /// IdleControllingCharacter component.
    /// </summary>
    void IdleInputIfAppropriate()
    {
        if (!player)
            return;
        var others = ControlSlot.GetNonExclusiveControlSlotsControlledBy(player);
        for (int i = 0, iN = others.Count; i < iN; i++)
        {
            if (others[i].GetComponent<IdleControllingCharacter>())
            {
                Input.SetAsIdle();
                break;
            }
        }
    }
    /// <summary>
    /// Adjusts a raw aim in three steps: it snaps near-vertical upward aims, stretches short aims
    /// to at least 0.71 units, and mirrors backward aims to the facing side unless allowed. It then
    /// points the pivot and stores the result for the next call.
    /// </summary>
    public static void CorrectAndSetAim(Vector2 aim, ref Vector3 correctedAim, Transform weaponPivot, Vector3 weaponPivotPosition, bool faceRight, bool canAimBackwards)
    {
        if (aim.y > 0) // Trying to aim upwards.
        {
            float angle = Mathf.Atan2(aim.x, aim.y);
            if (Mathf.Abs(angle) < aimingMinAngleToVertical)
                aim = aimingStraightUp; // snap to 0 degrees
        }

        float sqrDistance = aim.sqrMagnitude;
        // A short aim keeps its direction and is stretched to 0.71. For example, (0.3, 0.4) with
        // length 0.5 becomes about (0.426, 0.568).
        if (sqrDistance < sqrAimingMinDistance)
        {
            float distance = Mathf.Sqrt(sqrDistance);
            if (distance == 0)
                aim = correctedAim; // Preserve aim (will look correct when using a joystick). Can't avoid issue with a Lefty W&SD mouse.
            else
                aim *= aimingMinDistance / distance;
        }

        if (!canAimBackwards)
            aim.x = Mathf.Abs(aim.x) * (faceRight ? 1 : -1);

        // The up hint flips with facing, matching the character's ±90 degree turn about Y.
        weaponPivot.LookAt(weaponPivotPosition + (Vector3)aim, faceRight ? Vector3.back : Vector3.forward);
        correctedAim = aim;
    }
    /// <summary>
    /// Points the head along the corrected aim and pins both hands to the current weapon's hand
    /// transforms.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        var animator = this.animator;
        var weaponPivot = WeaponPivot;
        if (animator == null || weaponPivot == null)
            return;
        animator.SetLookAtPosition(correctedAim + weaponPivot.position);
        animator.SetLookAtWeight(1);
        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
    }
    /// <summary>
    /// Uses the animation's root motion as velocity while grounded and not ducking or airborne,
    /// slows ducking slides, and resizes the colliders to the animation's height fraction.
    /// </summary>
    void OnAnimatorMove()
    {
        var input = Input;
        if (input == null)
            return;

        IdleInputIfAppropriate();

        if (Time.timeScale == 0)
            return;

        float dt = Time.deltaTime;

        { // Animation ground movement.
            float movement = input.Movement;
            if (movement != 0)
                lastMovementDirection = Mathf.Sign(movement);

            if (animator == null)
                return;
            var currentState = animator.GetCurrentAnimatorStateInfo(0);
            var nextState = animator.GetNextAnimatorStateInfo(0);
            bool ducking = currentState.fullPathHash == duckingState || nextState.fullPathHash == duckingState;
            if (!ducking && grounded && currentState.tagHash != airborneTag && nextState.tagHash != airborneTag)
            {
                // The platform and network shares are zeroed because FixedUpdate subtracts them
                // next step, and this velocity never included them. The horizontal direction comes
                // from the last nonzero input rather than from the root motion.
                velocity = animator.deltaPosition * 1.301065f / dt;
                platformAddedVelocity = networkAddedVelocity = Vector2.zero;
                velocity.x = Mathf.Abs(velocity.x) * lastMovementDirection;
            }
            if (ducking)
            {
                float vx = velocity.x;
                // Slides to a stop at 10.4 units/s². For example, 5 units/s with dt = 0.02 becomes
                // 4.792.
                velocity.x = Mathf.Sign(vx) * Mathf.MoveTowards(Mathf.Abs(vx), 0, duckSlideDeceleration * dt);
            }
        }

        { // Change collider size/position to match animation.
            float colliderHeight = animator.GetFloat(colliderHeightFractionParam) * standingHeight;
            var size = boxCollider.size;
            if (size.y != colliderHeight)
            {
                size.y = colliderHeight;
                boxCollider.size = size;
                // Shrinks the box downward only, keeping its bottom in place. With standing height
                // 2, centre 1 and fraction 0.5, the height becomes 1 and the centre 0.5, so the
                // bottom stays at 0.
                boxCollider.offset = new Vector2(0, standingCenterY - (standingHeight - colliderHeight) * 0.5f);
                topCircleCollider.offset = new Vector2(0, colliderHeight + topCircleCollider.radius);
            }
        }

        animator.SetBool(airborneParam, !grounded);
    }
    /// <summary>
    /// Clears the network target so the character isn't pulled back toward a position from before
    /// death.
    /// </summary>
    void OnRespawned()
    {
        // Only campaign play moves the character back to the older safe position.
        if (LevelLoader.Mode == GameMode.Campaign)
            transform.position = lastLastSafePosition; // The player probably died not on stable ground.
        networkTargetPosition = null;

        // Immediately make the player grounded (and on the ground) so they don't fall more or get constrained by the animation's movement.
        grounded = true;
        // Keeps the next FixedUpdate grounded even with no contacts yet.
        manuallyGroundedLastFrame = true;
        animator.SetBool(airborneParam, false);
    }
    /// <summary>
    /// Writes and reads position, z and layer in the same order, which both ends rely on. Received
    /// positions become a target for FixedUpdate to blend toward rather than being applied
    /// directly.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        bool writing = stream.isWriting;
        if (writing)
        {
            var position = (Vector2)transform.position;
            NetworkUtility.Serialize(stream, ref position);
        }
        else
        {
            Vector2 position = default(Vector2);
            NetworkUtility.Serialize(stream, ref position);
            networkTargetPosition = position;
        }
        stream.Serialize(ref z);
        var go = gameObject;
        int layer = go.layer;
        stream.Serialize(ref layer);
        if (!writing && go.layer != layer)
            Player.SetLayer(go, layer);
    }
}
