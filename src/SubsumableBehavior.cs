using UnityEngine;

/// <summary>
/// A behavior that another one can take over ("subsume"): while subsumed, its own per-update work in
/// <code>UnsubsumedUpdate</code> is skipped.
/// </summary>
public abstract class SubsumableBehavior : MonoBehaviour {
  /// <summary>
  /// True between <code>SubsumeGeneric</code> and <code>Unsubsume</code>.
  /// </summary>
  private bool subsumed;

  public void SubsumeGeneric() {
    subsumed = true;
  }

  public void Unsubsume() {
    subsumed = false;
  }

  /// <summary>
  /// The behavior's work for each update while it is not subsumed.
  /// </summary>
  public abstract void UnsubsumedUpdate();

  private void Update() {
    if (!subsumed) {
      UnsubsumedUpdate();
    }
  }
}
