namespace DalreNo
{
    using System.Management;
 
    #region Enums and Constants
    enum DisplyOutputTechnology : uint
    {
        Undefined = 0,
        D3DKMDT_VOT_DISPLAYPORT_EMBEDDED = 11,// Embedded displayport (notebook panel)
        D3DKMDT_VOT_UDI_EMBEDDED = 13,//Embedded Digital Flat-Panel (VESA) interface (notebook panel)
        /// <summary>
        /// This flag value needs the uint base type; on an int base it would not compile without
        /// unchecked.
        /// </summary>
        D3DKMDT_VOT_INTERNAL = 0x80000000, // All displays that appear as Internal but are not predefined by Direct3D, This value is used by many internal displays and projectors
    }
 
    #endregion
}
