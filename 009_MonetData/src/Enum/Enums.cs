// The design data's enumerations, under the names the structs and properties read; their values
// are the ones the design files and the engine store, none of which this code names.
namespace MonetData.Enum
{
    public enum QuotePositionType { }

    public enum VertAlignment { Top, Middle, Bottom }

    public enum HorzAlignment { Left, Center, Right, Justify }

    public enum CustomSpecialEffectVarType { }

    public enum CalendarSubType { }

    public enum BodyTextLinkEventType { }

    /// <summary>
    /// What is selected in a view. The shell's toolbars read the first set and the context menus
    /// the second; both stand here.
    /// </summary>
    public enum SelectionType
    {
        None, BODY_TEXT, PHOTOFRAME, SHAPE, TITLE_TEXT, CALENDAR, IMAGE, VECTOR, FOLIO, COLLAGE,
        TitleText, BodyText, Shape, Graphic, Photo, PlaceHolder, EditImageButton, PhotoFrame, Digit,
        Multiple, Group
    }
}

namespace MonetData.Enum.PrintingConfig
{
    public enum AnimationSceneType { }
}
