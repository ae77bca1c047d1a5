/*
 * Each adaptive profile, SDR then HDR, is asked to verify that it is the display's default and to
 * set it if not, and the per-type results are merged into one status. Handle wraps that check and
 * turns an AggregateException into Fail.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DalreNo.Common;

namespace DalreNo
{
    internal class AICCVerify
    {
        public async Task<ICCProfileUpdateStatus> Handle(CancellationToken cancelToken)
        {
            var status = ICCProfileUpdateStatus.Success;
            try
            {
               // Only an AggregateException becomes Fail here; any other exception from the check
               // reaches the caller.
               status = await VerifyDefaultProfileAndSetDefault(cancelToken);
            }
            catch(AggregateException ) 
            {
                status = ICCProfileUpdateStatus.Fail;
            }

            return status;
        }

        public async Task<ICCProfileUpdateStatus> VerifyDefaultProfileAndSetDefault(CancellationToken cancelToken)
        {
            var Status = ICCProfileUpdateStatus.Success;
            try
            {

                int iError = 0;
                List<ICCProfileType> modes = new List<ICCProfileType>();
                IAdaptiveICCProfileFactory factory = new AdaptiveICCProfileFactory();
                AbstractAdaptiveICCProfile current = null;
                modes.Add(ICCProfileType.SDR);
                modes.Add(ICCProfileType.HDR);
                foreach (ICCProfileType current_mode in modes)
                {
                    // A type for which the factory gives null is skipped and counts as neither
                    // success nor failure.
                    current = factory.Create(current_mode);
                    if (current != null)
                    {
                        // Status keeps the latest profile's result, so with no failure the HDR
                        // result is what gets returned.
                        Status = await current.VerifyDefaultProfileAndSetDefault();
                        if (Status == ICCProfileUpdateStatus.Fail)
                        {
                            iError++;
                        }
                    }
                }
                // One Fail in either type makes the whole check Fail even when the later type
                // succeeded: SDR Fail then HDR Success gives iError 1 and Fail.
                if (iError > 0)
                {
                    Status = ICCProfileUpdateStatus.Fail;
                }

            }
            catch (AggregateException)
            {
                Status = ICCProfileUpdateStatus.Fail;
            }

            return Status;
        }
    }
}
