using System;
using System.Threading.Tasks;

namespace DalreNo.AICCPCommon
{
    /// <summary>
    /// The internal panel as the core component reports it.
    /// </summary>
    internal static class InternalMonitor
    {
        /// <summary>
        /// The panel's 128-byte EDID base block, or null when the component has none or fails.
        /// </summary>
        public static async Task<byte[]> GetEDIDBaseBlock()
        {
            byte[] returnValue = null;
            try
            {
                returnValue = await Task.Factory.StartNew(() => new AICCCoreComponent.AICCCore().EDIDBaseBlock);
            }
            catch (Exception)
            {
                returnValue = null;
            }
            return returnValue;
        }
    }
}
