using System.Collections;
using NeverDontPlay.TinyTargeter;
using UnityEngine;

/// <summary>
/// Causes the owner GameObject to fire its weapon at the first target in its list, aiming so that the
/// projectile reaches the target even when it is affected by gravity.
/// </summary>
public class FireAtFirstTarget : SubsumableBehavior<FireAtFirstTarget>, OwnerOnly {
  /// <summary>
  /// Value returned by Fire. FIRED means only that input.Fire was set. UnsubsumedUpdate ignores the
  /// result.
  /// </summary>
  public enum Status {
    /// <summary>
    /// There was no target to fire at.
    /// </summary>
    NO_TARGET,

    /// <summary>
    /// There was no firing solution for launching the projectile at the target given the current projectile.
    /// </summary>
    NO_FIRING_SOLUTION,

    /// <summary>
    /// The owner fired at the target.
    /// </summary>
    FIRED
  }

  /// <summary>
  /// Targeter used to determine where to fire.
  /// </summary>
  private Targeter targeter;
  
  /// <summary>
  /// Character input used to generate movement commands.
  /// </summary>
  private EnemyCharacterInput input;

  /// <summary>
  /// Shortcut to the first weapon's projectile prefab.
  /// </summary>
  private Projectile projectilePrefab;

  /// <summary>
  /// Sets up references to other components owned by the owner GameObject.
  /// </summary>
  /// <returns>An iterator for running this coroutine</returns>
  private IEnumerator Run() {
    targeter = GetComponent<Targeter>();
    input = GetComponent<EnemyCharacterInput>();
    var cc = transform.root.GetComponent<CharacterControl2D>();
    // Polls once per frame until a weapon pivot exists. Until then projectilePrefab stays null and
    // Fire reports NO_FIRING_SOLUTION.
    while (cc.WeaponPivot == null) {
      yield return null;
    }
    projectilePrefab = cc.WeaponPivot.GetComponentInChildren<ProjectileLauncher>().prefab.GetComponent<Projectile>();
  }

  /// <summary>
  /// When Start is invoked, run this coroutine.
  /// </summary>  
  private void Start()
  {
    PausableCoroutineRunner.StartPausableCoroutine(this, Run());
  }

  /// <summary>
  /// Fires at the first target while this behavior is not subsumed.
  /// </summary>
  public override void UnsubsumedUpdate() {
    Fire();
  }

  /// <summary>
  /// Causes the Character controlled by the owner GameObject to fire its weapon.
  /// </summary>    
  public Status Fire() {
    // Covers calls made before Run has found the prefab, including the ones Emerge makes while
    // emerging.
    if (!projectilePrefab) {
      input.Fire = false;
      return Status.NO_FIRING_SOLUTION;
    }
    var maybeTarget = targeter.FirstTargetOrNull;
    if (!maybeTarget.HasValue) {
      input.Fire = false;
      return Status.NO_TARGET;
    }
    Vector3 delta = maybeTarget.Value.position - transform.position;
    // Propelled projectiles are treated as unaffected by gravity and aimed straight at the target.
    float gravityScale = projectilePrefab.propelled
        ? 0
        : projectilePrefab.GetComponent<Rigidbody2D>().gravityScale;
    if (gravityScale == 0) { // Simplified algorithm for no gravity.
      input.RelativeAim = delta;
      input.Fire = true;
    } else {
      // Formulas for this are on wikipedia: https://en.wikipedia.org/wiki/Trajectory_of_a_projectile
      // The goal is to figure out what angle to rotate the cannon in order to fire a projectile such that
      // it will impact the target.

      float speed = projectilePrefab.speed;
      // With t = tan(angle), the trajectory y = x t + k x^2 (1 + t^2) rearranges to A t^2 + B t +
      // C = 0. Because gravity is negative, k is negative. Example: g = -9.81, scale 1, speed 10
      // gives k = -0.04905.
      float k = Physics2D.gravity.y * gravityScale / (2f * speed * speed);
      float A = k * delta.x * delta.x;
      float B = delta.x;
      float C = -delta.y + k * delta.x * delta.x;

      // A negative discriminant means no launch angle reaches the target at this speed, so no aim
      // is set.
      float discriminant = B * B - 4 * A * C;
      if (discriminant >= 0) {
        float sqrtDiscriminant = Mathf.Sqrt(discriminant);

        float denominator = 2f * A;
        float theta1 = Mathf.Atan((-B + sqrtDiscriminant) / denominator);
        float theta2 = Mathf.Atan((-B - sqrtDiscriminant) / denominator);

        // Need to invert the sine function result because our cannon is pointing left.
        if (delta.x < 0) {
          // Atan returns only rightward angles in (-pi/2, pi/2). Adding pi flips the direction
          // vector to point left with the same slope.
          theta1 += Mathf.PI;
          theta2 += Mathf.PI;
        }

        var solution1 = new Vector2(Mathf.Cos(theta1), Mathf.Sin(theta1));
        var solution2 = new Vector2(Mathf.Cos(theta2), Mathf.Sin(theta2));

        var bottomLeft = new Vector2(-1, -1);
        var topRight = new Vector2(1, 1);
        
        // If solution 2 is outside the unit square but not solution 1, use solution one.
        var solution2Gt1 = solution2.x < bottomLeft.x || solution2.x > topRight.x || solution2.y < bottomLeft.y ||
                           solution2.y > topRight.y;
        var solution1Gt1 = solution1.x < bottomLeft.x || solution1.x > topRight.x || solution1.y < bottomLeft.y ||
                          solution1.y > topRight.y;

        Vector2 bestSolution;
        if (solution2Gt1 && !solution1Gt1) {
          bestSolution = solution1;
        }
        else if (solution1Gt1 && !solution2Gt1) {
          bestSolution = solution2;
        }
        else {
          var normalizedDelta = delta.normalized;
          
          // Picks the root whose direction lies closest to the straight line toward the target.
          float angularDistance1 = Mathf.Abs(Mathf.Acos(Vector2.Dot(solution1, normalizedDelta)));
          float angularDistance2 = Mathf.Abs(Mathf.Acos(Vector2.Dot(solution2, normalizedDelta)));

          if (angularDistance1 < angularDistance2) {
            bestSolution = solution1;
          } else {
            bestSolution = solution2;
          }
        }
        // Here the aim is a unit vector, whereas the no-gravity branch uses the raw offset.
        input.RelativeAim = bestSolution;
        input.Fire = true;
      }
      else {
        input.Fire = false;
        return Status.NO_FIRING_SOLUTION;
      }
    }
    return Status.FIRED;
  }
}
