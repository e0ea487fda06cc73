using System.Collections;
using NeverDontPlay.TinyTargeter;
using UnityEngine;

/// <summary>
/// Causes the owner GameObject to rise from the ground or descend from the sky at the start of a level.
/// </summary>
public class Emerge : MonoBehaviour, OwnerOnly {

  /// <summary>
  /// The z-height the owner should be at when they start emerging from the ground.
  /// </summary>
  private const float startingZ = 0;

  /// <summary>
  /// The z-height after the owner has completed emerging from the ground.
  /// </summary>
  private const float emergedZ = -0.1f;

  /// <summary>
  /// The amount of time to wait in seconds after completing the emerge before re-enabling behaviors, etc.
  /// </summary>
  private const float postEmergeWaitTime = 0.4f;
  
  /// <summary>
  /// Used to determine when the emergence should begin. If null, an instance of <code>TriggeredByAnyPlayer</code>
  /// will be fetched from children of this GameObject.
  /// </summary>
  public TriggeredByAnyPlayer activationTrigger;

  /// <summary>
  /// A list of Subsumables to subsume while emerging and unsubsume after completing the emerge.
  /// </summary>
  public SubsumableBehavior[] unsubsumeOnCompletion;

  /// <summary>
  /// A list of behaviors to disable while emerging and enable after completing the emerge.
  /// </summary>
  public MonoBehaviour[] enableOnCompletion;

  /// <summary>
  /// The point to emerge to. Assumes positive direction is toward the default player starting point (i.e. to the right).
  /// </summary>
  public float emergePointX = -3f;

  /// <summary>
  /// The amount of time to wait after finishing the emerge before resuming normal behavior.
  /// </summary>
  private readonly WaitForSeconds postEmergeWait = new WaitForSeconds(postEmergeWaitTime);
  
  /// <summary>
  /// Runs this coroutine instance when Start is invoked.
  /// </summary>
  /// <returns>An iterator to allow this coroutine to run.</returns>
  private IEnumerator Run() {
    // With no trigger assigned, the first one under this object is used. One must exist, because
    // the wait loop below reads it on every frame.
    if (activationTrigger == null) {
      activationTrigger = GetComponentInChildren<TriggeredByAnyPlayer>();
    }
    var ownerTransform = transform;
    var classRoot = ownerTransform.root;

    var characterControl = classRoot.GetComponent<CharacterControl2D>();

    // Put the character underground with respect to the foreground.
    characterControl.z = startingZ;

    // Subsuming stops the firing behaviour's own per-update firing, so during the emerge it fires
    // only through the explicit calls in the loop. It is released after the post-emerge wait.
    var firingBehavior = GetComponent<FireAtFirstTarget>().Subsume();
    foreach (var behavior in unsubsumeOnCompletion) {
      behavior.SubsumeGeneric();
    }
    foreach (var behavior in enableOnCompletion) {
      behavior.enabled = false;
    }

    // Temporarily change to an on-screen adversary layer so that the character
    // is ignored by the background colliders.
    var rootGo = classRoot.gameObject;
    // Saved here so the root can go back to its own layer once it has emerged.
    var originalLayer = rootGo.layer;
    Player.SetLayer(rootGo, 25);
    
    // Once started, wait for a specified trigger to actually get the character to emerge from the ground.
    while (!activationTrigger.Triggered) {
      yield return null;
    }

    var input = GetComponent<EnemyCharacterInput>();
    // The "+" is intentional as it effectively increases our magnitude in the correct direction.
    var targetPositionX = ownerTransform.position.x + emergePointX;

    // Movement is -1 or +1. Example: starting at x = 10 with emergePointX = -3, the target is 7
    // and Movement is -1.
    input.Movement = Mathf.Sign(emergePointX);

    // True if we're moving right, false otherwise
    bool goingRight = input.Movement >= 0f;
    while (true) {
      float delta = targetPositionX - ownerTransform.position.x;
      // Going left, the loop stops once x <= target. Going right, it stops only once x has moved
      // past the target.
      if (goingRight ^ delta >= 0) {
        break;
      }
      // Aims and fires at the first target on each step of the move, even while the behaviour is
      // subsumed.
      firingBehavior.Fire();
      input.Fire = false;
      yield return true;
    }
    input.Movement = 0; // Stop moving.

    // At this point our character has emerged from the ground.
    characterControl.z = emergedZ;

    // Restored only after the move ends, so the background colliders apply to the character again
    // from here.
    Player.SetLayer(rootGo, originalLayer);

    yield return postEmergeWait;

    // Normal behaviours resume postEmergeWaitTime (0.4 s) after the character stops.
    firingBehavior.Unsubsume();
    foreach (var behavior in unsubsumeOnCompletion) {
      behavior.Unsubsume();
    }
    foreach (var behavior in enableOnCompletion) {
      behavior.enabled = true;
    }
  }

  private void Start() {
    // Start the pausable coroutine as usual.
    PausableCoroutineRunner.StartPausableCoroutine(this, Run());
  }
  private void OnDrawGizmos() {
    if (Application.isPlaying) {
      return;  // Just in case.
    }
    Gizmos.color = Color.yellow;
    // Marks the emerge destination relative to the current position. The radius reuses
    // postEmergeWaitTime.
    Gizmos.DrawSphere(transform.position + new Vector3(emergePointX, 0f, 0f), postEmergeWaitTime);
  }
}
