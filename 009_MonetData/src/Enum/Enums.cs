// The design data's enumerations, under the names the structs and properties read; their values
// are the ones the design files and the engine store, none of which this code names.
namespace MonetData.Enum
{
    public enum QuotePositionType { }

    public enum VertAlignment { }

    public enum HorzAlignment { }

    public enum CustomSpecialEffectVarType { }

    public enum CalendarSubType { }

    public enum BodyTextLinkEventType { }
}

namespace MonetData.Enum.PrintingConfig
{
    public enum AnimationSceneType { }
}
