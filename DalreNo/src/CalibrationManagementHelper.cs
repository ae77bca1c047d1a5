/*
 * Turns on Windows Color System calibration management through the native
 * WcsSetCalibrationManagementState call and returns its result, or false if the call throws.
 */
using System;

namespace DalreNo
{
    public static class CalibrationManagementHelper
    {
        //Set this to true for enabling windows coloe calibration.
        public static bool EnableWindowsDisplayCalibration()
        {
            bool bRetVal = false;
            try
            {
                bRetVal = NativeMethods.WcsSetCalibrationManagementState(true);
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }
    }
}
