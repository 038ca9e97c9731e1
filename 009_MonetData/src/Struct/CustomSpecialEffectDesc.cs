/*
 * Describes a custom special effect by numeric ID, GUID string, name and variant type. The
 * parameterless constructor leaves every member at its default, while the other sets all four.
 */
using System;
using MonetData;
using MonetData.Enum;

namespace MonetData.Struct
{
    public class CustomSpecialEffectDesc
    {
        public CustomSpecialEffectDesc()
        {

        }

        public CustomSpecialEffectDesc(Int32 ID, string guid, string name, CustomSpecialEffectVarType varType)
        {
            IdentifyID = ID;
            GUID = guid;
            Name = name;
            VariantType = varType;
        }

        public int IdentifyID { get; set; }

        public System.String GUID { get; set; }

        public System.String Name { get; set; }

        public CustomSpecialEffectVarType VariantType { get; set; }
    }
}
