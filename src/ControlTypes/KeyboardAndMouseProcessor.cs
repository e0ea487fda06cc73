namespace ControlTypes
{
    /// <summary>
    /// Marks a processor that reads the keyboard and mouse.
    /// </summary>
    public interface KeyboardAndMouseProcessor
    {
    }
}
