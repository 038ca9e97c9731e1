namespace MonetData.Struct
{
    /// <summary>
    /// One choice of a special effect's variable (a zoom type, a segment count, a direction...);
    /// IdentifyID is its position among the variable's choices.
    /// </summary>
    public class CustomSpecialEffectVarDesc
    {
        public int IdentifyID { get; set; }
    }
}
