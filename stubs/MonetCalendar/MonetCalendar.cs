// Stand-in for the Monet rendering engine's calendar types, which are part of the renderer that
// is not rebuilt: the names that the calendar cell's properties hold.
namespace MonetCalendar
{
    public class TextStyle
    {
    }

    public enum TblHorizontalAlignment { }

    public enum TblVerticalAlignment { }
}
