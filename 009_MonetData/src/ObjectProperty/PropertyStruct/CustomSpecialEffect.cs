namespace MonetData.ObjectProperty.PropertyStruct
{
    /// <summary>
    /// The special effect of a title text, whose variables the special-effect panels map through
    /// the engine's controller.
    /// </summary>
    public class CustomSpecialEffect
    {
    }
}
