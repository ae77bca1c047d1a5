using DalreNo.AICCPCommon;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DalreNo
{
    internal class EDID_READ2
    {
        // Default byte array as NIL
        private byte[,] m_EDIDBytes;
        // SINGLE TONE IMPLEMENTATION
        // Make defv volatile as per Double Ckecking Singleton Logic
        private static volatile EDID_READ2 instance;
        // Mutex object
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Returns the shared array itself, not a copy.
        /// </summary>
        public byte[,] EdidBlock()
        {
            return m_EDIDBytes;
        }

        /// <summary>
        /// Get EDID information
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Initialize()
        {
            bool bStatus = true;

            try
            {
                // The table is allocated before the read, so a failed or null read leaves a
                // zero-filled 2x128 table. Only row 0 is ever filled.
                m_EDIDBytes = new byte[2, 128];

                /**************** EDID RAW Data Implementation *******************/
                byte[] EDID_EDID128_RAW_Block0 = await InternalMonitor.GetEDIDBaseBlock();

                if (EDID_EDID128_RAW_Block0 != null)
                {
                    // Copies exactly 128 bytes. A shorter returned array throws partway and ends
                    // in the catch.
                    for (int index = 0; index < 128; index++)
                    {
                        m_EDIDBytes[0, index] = EDID_EDID128_RAW_Block0[index];
                    }
                }
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        private EDID_READ2() { }

        /// <summary>
        /// Returns null when the EDID could not be read; a failed read is not cached, so the next
        /// call reads again.
        /// </summary>
        public static async Task<EDID_READ2> Instance()
        {

            if (instance == null)
            {
                // SemaphoreSlim is used because a lock cannot be held across await. The second
                // null check stops two waiting callers from each building an instance.
                await semaphoreSlim.WaitAsync();
                try
                {
                    if (instance == null)
                    {
                        // Published only once Initialize has filled it, so a caller passing the
                        // outer check never gets a half-built instance.
                        EDID_READ2 edidRead = new EDID_READ2();
                        if (await edidRead.Initialize())
                        {
                            instance = edidRead;
                        }
                    }
                }
                finally
                {
                    semaphoreSlim.Release(); // Release the semaphore
                }
            }
            return instance;
        }
    }
}
