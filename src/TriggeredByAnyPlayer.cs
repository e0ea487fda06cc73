using UnityEngine;

/// <summary>
/// A trigger that becomes (and stays) <code>Triggered</code> once anything a player controls enters it.
/// </summary>
public class TriggeredByAnyPlayer : MonoBehaviour {
  public bool Triggered { get; private set; }

  private void OnTriggerEnter2D(Collider2D other) {
    var slot = other.transform.root.GetComponent<ControlSlot>();
    if (slot != null && slot.Controller != null) {
      Triggered = true;
    }
  }
}
