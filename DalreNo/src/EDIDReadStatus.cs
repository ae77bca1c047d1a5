/*
 * Integer status codes for reading EDID blocks and for uninstalling ICC profiles.
 */
namespace DalreNo
{
    internal enum EDIDReadStatus : int
    {
        Success = 0x0,
        NoMoreEDIDBlocks = 0x1,
        Fail = 0x2,
        Undefined = 0x3
    }
public enum ICCProfileUninstallStatus : int
    {
        Success = 0x0,
        Fail = 0x1
    }
}
