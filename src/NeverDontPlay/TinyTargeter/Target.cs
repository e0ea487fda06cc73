using UnityEngine;

namespace NeverDontPlay.TinyTargeter {
  /// <summary>
  /// One of a <code>Targeter</code>'s targets: the targeted object and where it was when listed.
  /// </summary>
  public struct Target {
    public Transform targetable;
    public Vector3 position;
  }
}
