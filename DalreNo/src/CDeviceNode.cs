/*
 * Reports whether a present ACPI-enumerated device has a hardware ID containing a given substring.
 * IsPresent forwards to FindDevice. FindDevice builds a SetupAPI device information set, walks it
 * index by index reading each device's hardware-ID property, and stops at the first match. The set
 * is destroyed in a finally block. An invalid handle, an empty key or an exception yields false.
 */
using DalreNo;
using DalreNo.Common;
using System;
using System.Text;

namespace DalreNo
{
    /// <summary>
    /// A manager class to interact with Device Node.
    /// </summary>
    /// 
    public static class CDeviceNode
    {
        /// <summary>
        /// Function to find the whether the given Device is present in the device node registry.
        /// </summary>
        /// <param name="Key"> Device name </param>
        /// <returns> 
        /// True : Device present in Device Node. 
        /// False: Otherwise.
        /// </returns>
        public static bool IsPresent(string Key)
        {
            return FindDevice(Key);
        }

        private static bool FindDevice(string Key)
        {
            uint regProperty = 0;
            IntPtr deviceArray = NativeMethods.INVALID_HANDLE_VALUE;
            SP_DEVINFO_DATA deviceInfo;
            bool isMatchFound = false;
            string devicehardWareId = string.Empty;

            // An empty key would match every hardware ID through Contains, so it is rejected
            // before any native call.
            if (string.IsNullOrEmpty(Key))
            {
                return false;
            }

            try
            {
                Guid guid = new System.Guid(Constants.SystemDevicesClassGuid);
                // With DIGCF_ALLCLASSES the class GUID does not filter the set, so only the
                // enumerator and DIGCF_PRESENT narrow it.
                deviceArray = NativeMethods.SetupDiGetClassDevs(ref guid,
                    Constants.EnumeratorACPIDevice, IntPtr.Zero,
                    NativeMethods.DIGCF_ALLCLASSES | NativeMethods.DIGCF_PRESENT);

                if (deviceArray == NativeMethods.INVALID_HANDLE_VALUE)
                {
                    return false;
                }

                deviceInfo = new SP_DEVINFO_DATA();
                // SetupDiEnumDeviceInfo requires cbSize to equal the structure's marshalled size,
                // or it rejects the structure.
                deviceInfo.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(deviceInfo);

                // Enumerate through all devices in Set.
                for (uint i = 0; NativeMethods.SetupDiEnumDeviceInfo(deviceArray, i, ref deviceInfo) == true; i++)
                {
                    uint nRequiredSize = 0;
                    // A fresh zeroed buffer per device stops bytes from a longer earlier ID from
                    // trailing a shorter one.
                    byte[] regBuffer = new byte[NativeMethods.BUFFER_SIZE];

                    // If the property read fails, that device is skipped and isMatchFound keeps
                    // its false value.
                    if (NativeMethods.SetupDiGetDeviceRegistryProperty(
                        deviceArray, ref deviceInfo,
                        NativeMethods.SPDRP_HARDWAREID,
                        out regProperty, regBuffer,
                        NativeMethods.BUFFER_SIZE, out nRequiredSize))
                    {
                        // The buffer is decoded whole, so a multi-string such as "A\0B\0\0"
                        // becomes "A\0B". Contains then searches every ID of the device at once.
                        devicehardWareId = Encoding.Unicode.GetString(regBuffer).TrimEnd('\0');

                        // To vaidate the Key in Hardware Id.
                        isMatchFound = (!string.IsNullOrEmpty(devicehardWareId)) &&
                            devicehardWareId.Contains(Key);

                        // Breaking keeps the true result; continuing would let the next device
                        // reset it.
                        if (isMatchFound == true)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
            finally
            {
                // The set is released only if it was created, whether the code returns, breaks or
                // catches an exception.
                if (deviceArray != NativeMethods.INVALID_HANDLE_VALUE)
                    NativeMethods.SetupDiDestroyDeviceInfoList(deviceArray);
            }

            return isMatchFound;
        }
    }
}
