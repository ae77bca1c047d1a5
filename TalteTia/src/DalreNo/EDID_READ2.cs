using System;
using System.Threading;
using System.Threading.Tasks;

namespace DalreNo
{
    /// <summary>
    /// Lazily built singleton holding up to two 128-byte EDID blocks; only block 0 is filled here.
    /// </summary>
    class EDID_READ2
    {
        private EDID_READ2() { }
        private const int EDIDNumOfBlocks = 2;
        private const int EDIDBlockSize = 128;
        private byte[,] m_EDIDBytes;

        /// <summary>
        /// volatile keeps the unlocked null check in Instance from seeing a half-published
        /// reference.
        /// </summary>
        private static volatile EDID_READ2 instance;
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        
        public byte[,] EdidBlock()
        {
            return m_EDIDBytes;
        }



        /// <summary>
        /// Returns false only when the worker task throws. A missing core object or base block
        /// still returns true, leaving the array all zeros.
        /// </summary>
        private async Task<bool> Initialize()
        {
            bool bStatus = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    m_EDIDBytes = new byte[EDIDNumOfBlocks, EDIDBlockSize];
                    AICCCoreComponent.AICCCore aICCCore = new AICCCoreComponent.AICCCore();

                    if (aICCCore != null)
                    {
                        if (aICCCore.EDIDBaseBlock != null)
                        {
                            //base EDID
                            for (int index = 0; index < EDIDBlockSize; index++)
                            {
                                m_EDIDBytes[0, index] = aICCCore.EDIDBaseBlock[index];
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Double-checked lock: the semaphore lets only one caller create and initialise the
        /// instance, and later callers skip the wait. Returns null when the EDID could not be read.
        /// </summary>
        public static async Task<EDID_READ2> Instance()
        {
            if (instance == null)
            {
                await semaphoreSlim.WaitAsync();
                try
                {
                    if (instance == null)
                    {
                        // The instance is published only once Initialize has filled it, so a
                        // caller passing the outer check never gets it half-built. A failed read
                        // is not cached: this call returns null and the next one reads again.
                        EDID_READ2 edidRead = new EDID_READ2();
                        if (await edidRead.Initialize())
                        {
                            instance = edidRead;
                        }
                    }
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }
            return instance;
        }
    }
}
