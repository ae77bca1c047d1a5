/*
 * Checks whether a display's red, green, blue and white chromaticities fall inside ranges kept in
 * the registry. One shared instance is created lazily under a lock. CreateAsync loads the ranges
 * into it the first time, when its dictionary is still empty. Loading reads one binary value per
 * coordinate under Constants.RegColorValidation, such as "RxMinMax", decodes it as UTF-8 "min:max"
 * text, and stores the two numbers under separate keys such as "RxMin" and "RxMax". Validate then
 * compares the eight EDID coordinates against these sixteen bounds.
 */
using AICCCoreComponent;
using DalreNo.AICC_Install.Helper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DalreNo.AICC_Install.Helper
{
    internal class ColorValidator : IColorValidator
    {

        /// <summary>
        /// The single shared instance, created in GetInstance while holding _lock.
        /// </summary>
        private static ColorValidator _instance;
        private readonly String RxMinKey = "RxMin";
        private readonly String RxMaxKey = "RxMax";
        private readonly String RyMinKey = "RyMin";
        private readonly String RyMaxKey = "RyMax";
        private readonly String GxMinKey = "GxMin";
        private readonly String GxMaxKey = "GxMax";
        private readonly String GyMinKey = "GyMin";
        private readonly String GyMaxKey = "GyMax";
        private readonly String BxMinKey = "BxMin";
        private readonly String BxMaxKey = "BxMax";
        private readonly String ByMinKey = "ByMin";
        private readonly String ByMaxKey = "ByMax";
        private readonly String WxMinKey = "WxMin";
        private readonly String WxMaxKey = "WxMax";
        private readonly String WyMinKey = "WyMin";
        private readonly String WyMaxKey = "WyMax";
        private readonly String BxMinMaxKey = "BxMinMax";
        private readonly String ByMinMaxKey = "ByMinMax";
        private readonly String RxMinMaxKey = "RxMinMax";
        private readonly String RyMinMaxKey = "RyMinMax";
        private readonly String GxMinMaxKey = "GxMinMax";
        private readonly String GyMinMaxKey = "GyMinMax";
        private readonly String WxMinMaxKey = "WxMinMax";
        private readonly String WyMinMaxKey = "WyMinMax";
        /// <summary>
        /// Keyed by the *Min and *Max names and filled only by InitPresetColorValues. A bound that
        /// was never loaded makes Validate return false.
        /// </summary>
        private ConcurrentDictionary<String, double> _colorValues = new ConcurrentDictionary<string, double>();

        // locking object
        private static readonly Object _lock = new Object();

        public ColorValidator()
        {
        }

        /// <summary>
        /// Loading runs only when IsInitialized is false, and that is true once any single entry
        /// exists. A partial load, for example one where only RxMin parsed, is never retried.
        /// </summary>
        public static async Task<ColorValidator> CreateAsync()
        {
            ColorValidator validator = null;
            try
            {
                validator = GetInstance();
                if (validator != null && !validator.IsInitialized())
                {
                    await validator.InitPresetColorValues();
                }
            }
            catch (Exception ex)
            {
            }
            return validator;

        }

        /// <summary>
        /// If anything in the locked block throws, the current _instance, possibly null, is
        /// returned.
        /// </summary>
        private static ColorValidator GetInstance()
        {
            // locking while creating validator
            try
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new ColorValidator();
                    }
                    return _instance;
                }
            }
            catch (Exception)
            {
            }
            return _instance;
        }

        /// <summary>
        /// Every bound is inclusive, and all four colours must pass. For example, Red_x 0.64 passes
        /// RxMin 0.63 and RxMax 0.65. A missing key makes the indexer throw KeyNotFoundException,
        /// which is caught; the flags not yet set stay false, so the result is false.
        /// </summary>
        public bool Validate(IEDIDColorValue e)
        {
            bool bRangeValidRed = false;
            bool bRangeValidGreen = false;
            bool bRangeValidBlue = false;
            bool bRangeValidWhite = false;

            try
            {
                bRangeValidRed = (((e.Red_x() >= _colorValues[RxMinKey])
                    && (e.Red_x() <= _colorValues[RxMaxKey]))
                    && ((e.Red_y() >= _colorValues[RyMinKey])
                    && (e.Red_y() <= _colorValues[RyMaxKey])));
                bRangeValidGreen = (((e.Green_x() >= _colorValues[GxMinKey])
                    && (e.Green_x() <= _colorValues[GxMaxKey]))
                    && ((e.Green_y() >= _colorValues[GyMinKey])
                    && (e.Green_y() <= _colorValues[GyMaxKey])));
                bRangeValidBlue = (((e.Blue_x() >= _colorValues[BxMinKey])
                    && (e.Blue_x() <= _colorValues[BxMaxKey]))
                    && ((e.Blue_y() >= _colorValues[ByMinKey])
                    && (e.Blue_y() <= _colorValues[ByMaxKey])));
                bRangeValidWhite = (((e.White_x() >= _colorValues[WxMinKey])
                    && (e.White_x() <= _colorValues[WxMaxKey]))
                    && ((e.White_y() >= _colorValues[WyMinKey])
                    && (e.White_y() <= _colorValues[WyMaxKey])));
            }
            catch (Exception ex)
            {
            }

            return ((bRangeValidRed) && (bRangeValidGreen)
                && (bRangeValidBlue) && (bRangeValidWhite));
        }

        /// <summary>
        /// Counts as initialized as soon as the dictionary holds at least one entry.
        /// </summary>
        private bool IsInitialized()
        {
            bool bStatus = false;
            if (this._colorValues == null)
            {
                return false;
            }
            try
            {
                bStatus = this._colorValues.Count > 0;
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Each registry value is split on ':' and its first and last parts are taken as min and
        /// max. For example, "0.63:0.65" gives 0.63 and 0.65. A value with no colon gives the same
        /// text for both, so min equals max. Each bound is parsed with the invariant culture on its
        /// own, and a bound that fails to parse is left unset. Returns false only when an exception
        /// escapes; it returns true even if nothing was stored.
        /// </summary>
        private async Task<bool> InitPresetColorValues()
        {
            bool bStatus = true;
            double minVal = 0.0;
            double maxVal = 0.0;
            String strMinMaxValue = String.Empty;
            String strMinValue = String.Empty;
            String strMaxValue = String.Empty;
            // Add a new color key-value pair here to validate new color
            Dictionary<String, Tuple<String, String>> strColorKeys = new Dictionary<string, Tuple<String, String>>()
            {
                { BxMinMaxKey, Tuple.Create(BxMinKey, BxMaxKey)},
                { ByMinMaxKey, Tuple.Create(ByMinKey, ByMaxKey)},
                { RxMinMaxKey, Tuple.Create(RxMinKey, RxMaxKey)},
                { RyMinMaxKey, Tuple.Create(RyMinKey ,RyMaxKey)},
                { GxMinMaxKey, Tuple.Create(GxMinKey, GxMaxKey)},
                { GyMinMaxKey, Tuple.Create(GyMinKey, GyMaxKey)},
                { WxMinMaxKey, Tuple.Create(WxMinKey, WxMaxKey)},
                { WyMinMaxKey, Tuple.Create(WyMinKey, WyMaxKey)}
            };

            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // To validate a new coordinate, add its pair of keys to strColorKeys and a
                    // matching check to Validate.
                    foreach (var strValue in strColorKeys) 
                    {
                        if (ColorValidator.GetMinMaxColorValue(strValue.Key, out strMinMaxValue) && !String.IsNullOrEmpty(strMinMaxValue))
                        {
                            String[] strArr = strMinMaxValue.Split(new char[] { ':' });
                            if (strArr != null )
                            {
                                var strMin = strArr.FirstOrDefault();
                                var strMax = strArr.LastOrDefault();
                                strMinValue = (!String.IsNullOrEmpty(strMin)) ? strMin : String.Empty;
                                strMaxValue = (!String.IsNullOrEmpty(strMax)) ? strMax : String.Empty;
                                if (!String.IsNullOrEmpty(strMinValue) && !String.IsNullOrEmpty(strMaxValue))
                                {
                                    if (double.TryParse(strMinValue, NumberStyles.Float,
                                        CultureInfo.InvariantCulture, out minVal))
                                    {
                                        _colorValues[strValue.Value.Item1] = minVal;
                                    }

                                    if (double.TryParse(strMaxValue, NumberStyles.Float,
                                        CultureInfo.InvariantCulture, out maxVal))
                                    {
                                        _colorValues[strValue.Value.Item2] = maxVal;
                                    }
                                }
                            }
                        }
                    }
                });
            }
            catch(Exception ex)
            {
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Opens the key under HKEY_LOCAL_MACHINE. It returns true with an empty string when the
        /// key is absent or the value is not REG_BINARY, and returns false only when the lookup
        /// throws. Callers therefore check both the result and the string.
        /// </summary>
        public static bool GetMinMaxColorValue(String strKey, out String strReturnValue)
        {
            bool bReturn = true;
            byte[] numBytes = null;
            strReturnValue = String.Empty;
            try
            {
                using (var colorValidationKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    DalreNo.Common.Constants.RegColorValidation))
                {
                    if ((colorValidationKey != null) && (colorValidationKey.GetValueKind(strKey) ==
                        Microsoft.Win32.RegistryValueKind.Binary))
                    {
                        numBytes = (byte[])colorValidationKey.GetValue(strKey);
                        if (numBytes != null && numBytes.Length > 0)
                        {
                            // The bytes are read as UTF-8 text in the "min:max" form that
                            // InitPresetColorValues expects.
                            String newString = Encoding.UTF8.GetString(numBytes);
                            strReturnValue = newString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
            }

            return bReturn;
        }
    }
}
