/*
 * Reads the system's raw EDID block, derives the red, green and blue chromaticity coordinates and
 * the product code, and can write the coordinates to the registry. InitializeAsync must run first,
 * because it fills the fields that the accessors and SaveColorValuesAsync read. Until then the
 * coordinates are 0 and the product ID is empty. Failures are reported as false rather than
 * thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenroZa.Interface;
using RenroZa;
using DalreNo.Common;

namespace DalreNo
{
    /// <summary>
    /// A class that maintains all the information about EDID details of the System.
    /// </summary>
    /// 
    class DisplayEDID : IDisplayEDID, IDisplayColor
    {
        /// <summary>
        /// Each coordinate holds the EDID value rounded to three decimals, or 0 until
        /// InitializeAsync succeeds.
        /// </summary>
        private float m_Red_x;
        private float m_Red_y;
        private float m_Green_x;
        private float m_Green_y;
        private float m_Blue_x;
        private float m_Blue_y;
        /// <summary>
        /// This is set only after every field is filled, so true means all values came from one
        /// successful read.
        /// </summary>
        private bool m_bInitilaized = false;
        private string m_productID = string.Empty;

        public DisplayEDID()
        {
            m_productID = string.Empty;
        }
        /// <summary>
        /// A function to retrieve Product ID.
        /// </summary>
        /// <returns> String </returns>
        public string GetProductID()
        {
            return this.m_productID;
        }

        /// <summary>
        /// Function to convert a raw EDID block into EDID details.
        /// </summary>
        /// <returns> 
        /// EDID details on success, null otherwise.
        /// </returns>
        /// 
        EDID_TRAN EDIDtransform(byte[,] edid_array)
        {
            EDID_TRAN edid = null;
            try
            {
                edid = new EDID_TRAN();
                // Cast<byte>() flattens the two-dimensional block in row-major order; for example,
                // a [2,128] block gives 256 bytes, row 0 first. A null block throws here, so null
                // is returned.
                edid.raw = edid_array.Cast<byte>().ToArray();
            }
            catch (Exception)
            {
                edid = null;
            }
            return edid;
        }

        public async Task<bool> InitializeAsync()
        {
            bool status = true;

            try
            {
                byte[,] edid_raw = (await EDID_READ2.Instance()).EdidBlock();
                // If the transform returns null, the next line throws NullReferenceException. The
                // catch below then gives false and leaves the object uninitialized.
                EDID_TRAN edid = EDIDtransform(edid_raw);

                // Rounding to three decimals turns, for example, 0.6404 into 0.64.
                m_Red_x = (float)(Math.Round(edid.Red_x(), 3));
                m_Red_y = (float)(Math.Round(edid.Red_y(), 3));
                m_Green_x = (float)(Math.Round(edid.Green_x(), 3));
                m_Green_y = (float)(Math.Round(edid.Green_y(), 3));
                m_Blue_x = (float)(Math.Round(edid.Blue_x(), 3));
                m_Blue_y = (float)(Math.Round(edid.Blue_y(), 3));
                // This is the value GetProductID returns afterwards.
                m_productID = edid.ID_Product_Code();

                m_bInitilaized = true;
            }
            catch (AggregateException)
            {
                // AggregateException gets the same result as any other exception.
                status = false;
            }
            catch (Exception)
            {
                status = false;
            }
            return status;

        }

        public async Task<bool> SaveColorValuesAsync()
        {
            bool bStatus = true;
            try
            {
                // The registry write runs as a StartNew task. Its exceptions surface at the await
                // and are caught below.
                await Task.Factory.StartNew(() =>
                {
                    // CreateSubKey opens the key under HKEY_LOCAL_MACHINE or creates it. Missing
                    // rights throw, and the method returns false.
                    using (Microsoft.Win32.RegistryKey aiccDisplayRegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Constants.RegAICCEDID))
                    {
                        if (aiccDisplayRegKey != null)
                        {
                            // With RegistryValueKind.String, each float is stored as its ToString
                            // text, so the current culture decides the decimal separator. Calling
                            // this before InitializeAsync writes zeros.
                            aiccDisplayRegKey.SetValue(Constants.RegKeyRedX, m_Red_x, Microsoft.Win32.RegistryValueKind.String);
                            aiccDisplayRegKey.SetValue(Constants.RegKeyRedY, m_Red_y, Microsoft.Win32.RegistryValueKind.String);
                            aiccDisplayRegKey.SetValue(Constants.RegKeyGreenX, m_Green_x, Microsoft.Win32.RegistryValueKind.String);
                            aiccDisplayRegKey.SetValue(Constants.RegKeyGreenY, m_Green_y, Microsoft.Win32.RegistryValueKind.String);
                            aiccDisplayRegKey.SetValue(Constants.RegKeyBlueX, m_Blue_x, Microsoft.Win32.RegistryValueKind.String);
                            aiccDisplayRegKey.SetValue(Constants.RegKeyBlueY, m_Blue_y, Microsoft.Win32.RegistryValueKind.String);
                        }
                    }
                });
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        public float Red_x()
        {
            return m_Red_x;
        }

        public float Red_y()
        {
            return m_Red_y;
        }

        public float Green_x()
        {
            return m_Green_x;
        }

        public float Green_y()
        {
            return m_Green_y;
        }

        public float Blue_x()
        {
            return m_Blue_x;
        }

        public float Blue_y()
        {
            return m_Blue_y;
        }

        public bool IsInitialized()
        {
            // This is true only after a successful InitializeAsync.
            return m_bInitilaized;
        }
    }
}
