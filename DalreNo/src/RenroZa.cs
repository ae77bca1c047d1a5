/*
 * Decides whether the AICC profile still matches the attached display, and can ask a Windows
 * service to re-apply it. CDisplayEDID reads an EDID byte block through EDID_READ2, flattens it
 * for EDID_TRAN, and keeps six primary coordinates rounded to three decimals plus a product code.
 * CDisplay initializes that EDID reader first, then the profile using the product code, and
 * GetStatus compares the two sets of coordinates. CDisplayController wraps an IDisplay, forwards
 * initialization and status, and ReApply starts the loader service if it is not running and sends
 * it a custom command. Failures become false or GenericError rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceProcess;
using DalreNo.Common;


namespace DalreNo
{
    internal class CDisplayEDID : IDisplayEDID
    {
        private float m_Red_x; // Red color coordinate
        private float m_Red_y; // Red color coordinate
        private float m_Green_x; //Green color coordinate
        private float m_Green_y; //Green color coordinate
        private float m_Blue_x; // Blue color coordinate
        private float m_Blue_y; // Blue color coordinate
        /// <summary>
        /// This is set to true only after a successful transform, and CDisplay.GetStatus returns
        /// GenericError while it is false.
        /// </summary>
        private bool m_bInitilaized;
        private string m_productID = string.Empty;

        public CDisplayEDID()
        {
            m_productID = string.Empty;
        }

        public static async Task<Byte[,]> EDID_byte_bios()
        {
            EDID_READ2 instance = await EDID_READ2.Instance();
            Byte[,] edid_byte = instance.EdidBlock();
            return edid_byte;
        }

        public string GetProductID()
        {
            return m_productID;
        }

        private EDID_TRAN EDIDtransform(Byte[,] inputbytearr)
        {
            EDID_TRAN edidTran = null;
            try
            {
                edidTran = new EDID_TRAN();
                // Cast over a two-dimensional array enumerates in row-major order. A 2x128 block
                // therefore becomes 256 bytes, with row 1 starting at index 128.
                edidTran.raw = inputbytearr.Cast<Byte>().ToArray();
            }
            catch (Exception) { }

            return edidTran;
        }

        public async Task<bool> InitializeAsync()
        {
            bool status = true;
            try
            {
                Byte[,] Result_array = await EDID_byte_bios();
                EDID_TRAN edidTran = EDIDtransform(Result_array);
                if (edidTran != null)
                {
                    // Rounding to three decimals leaves the stored values with at most three
                    // decimals before CDisplay.IsReplaced compares them exactly; for example,
                    // 0.6396 is kept as 0.64.
                    m_Red_x = (float)Math.Round(edidTran.Red_x(), 3);
                    m_Red_y = (float)Math.Round(edidTran.Red_y(), 3);
                    m_Green_x = (float)Math.Round(edidTran.Green_x(), 3);
                    m_Green_y = (float)Math.Round(edidTran.Green_y(), 3);
                    m_Blue_x = (float)Math.Round(edidTran.Blue_x(), 3);
                    m_Blue_y = (float)Math.Round(edidTran.Blue_y(), 3);
                    m_productID = edidTran.ID_Product_Code();
                    m_bInitilaized = true;
                }
                
            }
            catch(AggregateException)
            {
                status = false;
            }
            catch (Exception ) 
            {
                status = false;
            }

            // This stays true when the transform returned null and nothing was stored, so callers
            // must also check IsInitialized.
            return status;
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
            return m_bInitilaized;
        }
    }

    internal class CDisplay : IDisplay
    {
        /// <summary>
        /// Both collaborators are required. If either is null, InitializeAsync returns false and
        /// GetStatus returns GenericError.
        /// </summary>
        private IDisplayEDID m_displayEDID;
        private RenroZa.Interface.IAICCDisplayProfile m_AICCProfile;
        private bool m_bInitialized;

        public CDisplay(IDisplayEDID displayEDID, RenroZa.Interface.IAICCDisplayProfile aiccProfile)
        {
            m_displayEDID = displayEDID;
            m_AICCProfile = aiccProfile;
            m_bInitialized = false;

        }

        public bool IsInitialized()
        {
            return m_bInitialized;
        }

        public async Task<bool> InitializeAsync()
        {
            bool Status = true;
            if(m_displayEDID == null || m_AICCProfile == null)
            {
                return false;
            }
            try
            {
                // The EDID side must initialize first, because its product code is the profile's
                // only input.
                Status = await m_displayEDID.InitializeAsync();
                if (Status)
                {
                    string productCode = m_displayEDID.GetProductID();
                    Status = await
                    m_AICCProfile.InitializeAsync(productCode);
                    // The flag reflects only the profile's result, and it changes only when the
                    // EDID step succeeded.
                    m_bInitialized = Status;
                }
                
            }
            catch(AggregateException)
            {
                Status = false;
            }
            catch (Exception )
            {
                Status = false;
            }
            return Status;
        }

        public async Task<bool> IsGfxDrvReInstalled()
        {
            bool Status = false;
            if(m_AICCProfile == null )
            {
                return false;
            }

           
            try
            {
                // This returns true when the profile reports that it is not the default one. An
                // exception yields false, so an error reads as not reinstalled.
                Status = !(await m_AICCProfile.IsAICCPDefaultProfile());
            }
            catch(AggregateException)
            {
                Status = false;
            }
            catch (Exception )
            {
                Status = false;
                
            }
            return Status;
        }

        /// <summary>
        /// The checks run in order: missing profile file, then coordinate mismatch, then
        /// non-default profile. For example, an existing file with matching coordinates and a
        /// non-default profile gives GfxDrvReInstalled.
        /// </summary>
        public async Task<ReApplyStatus> GetStatus()
        {
            ReApplyStatus Status = ReApplyStatus.None;
            try
            {
                if (m_displayEDID == null || m_AICCProfile == null)
                {
                    return ReApplyStatus.GenericError;
                }

                // CDisplayEDID reports uninitialized when its transform failed, so an unread EDID
                // ends here instead of being compared against zero coordinates.
                if(!m_displayEDID.IsInitialized() ||
                   !m_AICCProfile.IsInitialized())
                {
                    return ReApplyStatus.GenericError;
                }

                // The replacement check comes before the driver check, so changed coordinates give
                // DisplayReplaced even if the profile is also non-default.
                if (m_AICCProfile.IsProfileFileExist())
                {
                    if(await IsReplaced())
                    {
                        Status = ReApplyStatus.DisplayReplaced;
                    }
                    else
                    {
                        if(await IsGfxDrvReInstalled())
                        {
                            Status = ReApplyStatus.GfxDrvReInstalled;
                        }
                        else
                        {
                            Status = ReApplyStatus.DisplayNotReplaced;
                        }
                    }
                }
                else
                {
                    Status = ReApplyStatus.NotFoundAICCProfile;
                }
            }
            catch (Exception )
            {
                Status = ReApplyStatus.GenericError;
            }

            return Status;
        }

        public async Task<bool> IsReplaced()
        {
            bool Status = false;
            try
            {
                if(m_displayEDID == null || m_AICCProfile == null)
                {
                    return false;
                }
                // The comparison runs on the thread pool. Status is captured by the lambda and
                // written before the awaited task completes, so it is read safely afterward.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Exact float inequality on any one of the six values counts as a replacement;
                    // for example, 0.64 from EDID against 0.641 in the profile for red x returns
                    // true.
                    if (m_displayEDID.Red_x() != m_AICCProfile.Red_x() || m_displayEDID.Red_y() != m_AICCProfile.Red_y() || m_displayEDID.Green_x() != m_AICCProfile.Green_x() || m_displayEDID.Green_y() != m_AICCProfile.Green_y() || m_displayEDID.Blue_x() != m_AICCProfile.Blue_x() || m_displayEDID.Blue_y() != m_AICCProfile.Blue_y())
                    {
                        Status = true;
                    }

                });
                

            }
            catch (Exception)
            {
                Status = false;
            }
            return Status;
        }
    }


    internal class CDisplayController
    {
        private IDisplay m_display;
        private bool m_bInitialized;



        public CDisplayController(IDisplay display)
        {
            m_display = display;
            m_bInitialized = false;
           
        }

        /// <summary>
        /// The returned value only reports a null display or a thrown exception; the display's own
        /// result goes into m_bInitialized, while GetStatus asks m_display.IsInitialized directly.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            bool Status = true;
            try
            {
                if(m_display == null)
                {
                    return false;
                }
                m_bInitialized = await m_display.InitializeAsync();
                
            }
            catch(Exception)
            {
                Status = false;
            }

            return Status;
        }

        /// <summary>
        /// A null or uninitialized display returns None, which is distinct from the GenericError
        /// given when an exception is thrown.
        /// </summary>
        public async Task<ReApplyStatus> GetStatus()
        {
            ReApplyStatus Status = ReApplyStatus.None;
            try
            {
                if(m_display == null)
                {
                    return Status;
                }

                if(!m_display.IsInitialized())
                {
                    return Status;
                }

                Status = await m_display.GetStatus();
                
            }
            catch(Exception)
            {
                Status = ReApplyStatus.GenericError;
            }

            return Status;
        }

        public async Task<bool> ReApply()
        {
            bool bStatus = true;
            try
            {
                // The blocking ServiceController calls run off the caller's thread, and any
                // exception they throw surfaces at this await.
                await Task.Factory.StartNew(() =>
                {
                    using (var controller = new ServiceController(Constants.AICCPLoaderServiceName))
                    {
                        if (controller != null)
                        {
                            // The custom command needs a running service, so it is started first;
                            // Start returns before the service reaches Running, so that is waited for.
                            if (controller.Status != ServiceControllerStatus.Running)
                            {
                                controller.Start();
                                controller.WaitForStatus(ServiceControllerStatus.Running, Constants.AICCPLoaderServiceStartTimeout);
                            }
                            // ExecuteCommand requires a custom control code from 128 to 255, so
                            // Constants.ReApplyServiceCMD must lie in that range.
                            controller.ExecuteCommand(Constants.ReApplyServiceCMD);
                        }
                    }
                });
                
            }
            catch (System.ComponentModel.Win32Exception)
            {
                bStatus = false;
            }
            catch (InvalidOperationException)
            {
                bStatus = false;
            }
            catch (AggregateException)
            {
                bStatus = false;
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }
    }
}
