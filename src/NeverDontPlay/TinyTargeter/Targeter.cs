using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NeverDontPlay.TinyTargeter {
  /// <summary>
  /// Lists the objects that players control within range of the owner GameObject, nearest first.
  /// </summary>
  public class Targeter : MonoBehaviour {
    /// <summary>
    /// How far away, in units on the plane, a target may be.
    /// </summary>
    public float range = 20f;

    /// <summary>
    /// The players' controlled objects within range, nearest first.
    /// </summary>
    public IEnumerable<Target> Targets {
      get {
        Vector2 origin = transform.position;
        float sqrRange = range * range;
        return Player.ActivePlayers
          .Select(player => player.Controlling)
          .Where(slot => slot != null && slot.gameObject.activeInHierarchy)
          .Select(slot => new Target { targetable = slot.transform, position = slot.transform.position })
          .Where(target => ((Vector2)target.position - origin).sqrMagnitude <= sqrRange)
          .OrderBy(target => ((Vector2)target.position - origin).sqrMagnitude);
      }
    }

    /// <summary>
    /// The nearest target, or null when none is in range.
    /// </summary>
    public Target? FirstTargetOrNull {
      get {
        foreach (var target in Targets) {
          return target;
        }
        return null;
      }
    }
  }
}
