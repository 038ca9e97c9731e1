/*
 * Empty base class shared by the element property types; it declares no members.
 */
namespace MonetData.ObjectProperty.Base
{
    public class ObjectPropertyBase
    {
    }
}
