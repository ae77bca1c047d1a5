/*
 * Reads display facts out of a raw EDID block: the product code as hex text, the gamma byte, and
 * the 10-bit chromaticity coordinates of the three primaries and the white point, each scaled to
 * 0–1 and rounded to three decimals. Every reader returns 0, or an empty string, when raw is null
 * or too short, because the index error is caught before anything is assigned. check hands the
 * whole object to an injected validator.
 */
using System;
using DalreNo.AICC_Install.Helper;

namespace DalreNo
{
    public class EDID_TRAN : IEDIDColorValue
    {
        /// <summary>
        /// Half of the 0.001 step. Adding it before truncating to thousandths makes the cut round
        /// to the nearest thousandth.
        /// </summary>
        private const Double delta = 0.0005;

        /// <summary>
        /// Set only by the one-argument constructor; it stays null after the parameterless one.
        /// </summary>
        IColorValidator _validator;

        public EDID_TRAN() { }
        public EDID_TRAN(IColorValidator validator) {
            _validator = validator; 
        }
        public Byte[] raw { get; set; }
        public String ID_Product_Code()
        {
            String r = String.Empty;
            try
            {
                if (raw != null)
                {
                    // Byte 0x0B is written before 0x0A, so the product code, stored low byte
                    // first, reads as four hex digits with its high byte leading; 0x34 at 0x0A and
                    // 0x12 at 0x0B give "1234".
                    r += raw[0x0B].ToString("X2");
                    r += raw[0x0A].ToString("X2");
                }
            }
            catch (Exception)
            {
                ///Leave  blank.
            }
            return r;
        }

        //2 3
        //values should be 10 bits.
        public Double Display_Gamma()
        {
            Double ret = 0;
            try
            {
                if (raw != null)
                {
                    // The gamma byte at 0x17 holds gamma × 100 − 100, so a value of 120 gives 2.2.
                    ret = (raw[23] + 100) / 100.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 2 7
        //values should be 10 bits.
        public Double Red_x()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    // The high eight bits come from 0x1B and the low two from bits 7–6 of 0x19,
                    // taken by integer division by 64. For 0x1B = 163 and 0x19 = 0x40 that gives
                    // 653, and 653/1024 is 0.6377.
                    ret = raw[0x1B] * 4 + raw[0x19] / 64;
                    ret = ret / 1024.0;
                    // With delta added and the result truncated, 0.6377 + 0.0005 = 0.6382, times
                    // 1000 cast to int is 638, giving 0.638.
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 2 8
        //values should be 10 bits.
        public Double Red_y()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    // Bits 5–4 of 0x19 are isolated by taking the remainder by 64 and then
                    // dividing by 16. Green_x and Green_y take bits 3–2 and 1–0 the same way.
                    ret = raw[0x1C] * 4 + (raw[0x19] % 64) / 16;
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 2 9
        //values should be 10 bits.
        public Double Green_x()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    ret = raw[0x1D] * 4 + (raw[0x19] % 16) / 4;
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 3 0
        //values should be 10 bits.
        public Double Green_y()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    ret = raw[0x1E] * 4 + (raw[0x19]) % 4;
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 3 1
        //values should be 10 bits.
        public Double Blue_x()
        {
            Double ret = 0;
            try
            {
                if (raw != null)
                {
                    // Blue and white take their low bits from 0x1A, in the same bit pairs that red
                    // and green take from 0x19.
                    ret = (raw[0x1F] * 4) + ((raw[0x1a] ) / 64);
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 3 2
        //values should be 10 bits.
        public Double Blue_y()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    ret = (raw[0x20] * 4) + ((raw[0x1A] % 64) / 16);
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 3 3
        //values should be 10 bits.
        public Double White_x()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    ret = (raw[0x21] * 4) + ((raw[0x1A] % 16) / 4);
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        //2 5
        // 2 6
        // 3 4
        //values should be 10 bits.
        public Double White_y()
        {
            double ret = 0;
            try
            {
                if (raw != null)
                {
                    ret = (raw[0x22] * 4) + ((raw[0x1A]) % 4);
                    ret = ret / 1024;
                    ret = (int)(((ret) + delta) * 1000) / 1000.0;
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        // Method call for color value validation
        public Boolean check() {

            // Without a validator, check reports failure instead of passing the values unchecked.
            if (_validator == null)
            {
                return false;
            }
            else {
                return _validator.Validate(this); 
            }
            
        }
    }
}
