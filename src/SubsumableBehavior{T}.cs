/// <summary>
/// A <code>SubsumableBehavior</code> whose <code>Subsume</code> hands back the behavior itself, so the
/// subsumer can drive it directly.
/// </summary>
/// <typeparam name="T">The subclass itself.</typeparam>
public abstract class SubsumableBehavior<T> : SubsumableBehavior where T : SubsumableBehavior<T> {
  public T Subsume() {
    SubsumeGeneric();
    return (T)this;
  }
}
