namespace ControlTypes
{
    /// <summary>
    /// Marks a processor that reads the shared touch controls.
    /// </summary>
    public interface TouchProcessor
    {
    }
}
