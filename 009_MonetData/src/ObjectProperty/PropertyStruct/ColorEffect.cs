namespace MonetData.ObjectProperty.PropertyStruct
{
    /// <summary>
    /// The colour effect of a text or graphic element; the engine reads and writes its settings.
    /// </summary>
    public class ColorEffect
    {
    }
}
