/*
 * Decodes fields of a 128-byte EDID base block held in raw: the three-letter manufacturer ID, the
 * product code as hex, a 13-byte text field, the gamma byte, and eight 10-bit chromaticity
 * coordinates. Every getter checks raw for null and catches its own exceptions, so a null or
 * too-short array yields an empty string, a partial string or 0 instead of an error. check tests
 * the decoded coordinates against fixed inclusive windows.
 */
using System;

namespace DalreNo
{
    internal class EDID_TRAN
    {
        public byte[] raw { get; set; }

        public string ID_Manufacturer_Name()
        {
            string Manufacturer_Name = string.Empty;
            try
            {
                if (raw != null)
                {
                    // Bytes 8 and 9 pack three 5-bit letters, and adding 64 maps 1 to 'A'. The
                    // first letter is bits 6–2 of byte 8. The second joins bits 1–0 of byte 8 with
                    // bits 7–5 of byte 9. The third is bits 4–0 of byte 9. For example, 0x04 and
                    // 0x21 give 1, 1, 1, which is "AAA".
                    Manufacturer_Name += ((char)(((raw[8] % 128) / 4) + 64)).ToString();
                    Manufacturer_Name += ((char)(((raw[8] % 4) * 8) + ((raw[9] / 32) + 64))).ToString();
                    Manufacturer_Name += ((char)((raw[9] % 32) + 64)).ToString();
                }
            }
            catch (Exception e)
            { }

            return Manufacturer_Name;
        }

        public string ID_Product_Code()
        {
            string ProductCode = string.Empty;
            try
            {
                if (raw != null)
                {
                    // The code is stored low byte first at offset 10, so byte 11 is printed first:
                    // bytes 0x34, 0x12 give "1234".
                    ProductCode += raw[11].ToString("X2");
                    ProductCode += raw[10].ToString("X2");
                }
            }
            catch (Exception e)
            { }

            return ProductCode;
        }

        public string Model_Name()
        {
            string ModelName = string.Empty;
            try
            {
                if (raw != null)
                {
                    // Each byte is cast straight to a char and kept, padding or line feeds
                    // included. If raw ends before byte 125, the exception is caught and the
                    // characters read so far are returned.
                    for (int a = 113; a < 126; a++) //0x71~0x7e
                    {
                        ModelName += ((char)raw[a]).ToString();
                    }
                }
            }
            catch (Exception e)
            { }

            return ModelName;
        }

        public float Display_Gamma()
        {
            float _Display_Gamma = 0.00f;
            try
            {
                if (raw != null)
                {
                    // The byte stores gamma times 100 minus 100, so 120 decodes to 2.20.
                    _Display_Gamma = (raw[23] + 100) / 100.0f;
                }
            }
            catch (Exception e)
            { }

            return _Display_Gamma;
        }

        public float Red_x()
        {
            float _x = 0.00f;
            try
            {
                if (raw != null)
                {
                    // The high 8 bits come from the coordinate's own byte and the low 2 bits from
                    // a shared byte; red x uses bits 7–6 of byte 25. Dividing by 1024 gives a
                    // fraction, and adding 0.0005 before the int cast rounds it to three decimals.
                    // For example, 163 and 0x80 give 163*4+2 = 654, and 654/1024 = 0.63867 rounds
                    // to 0.639.
                    _x = raw[27] * 0b100 + raw[25] / 0b1_0000_00; //10 bit
                    _x = _x / 1024;
                    _x = (float)((int)(((double)_x + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _x;
        }

        public float Red_y()
        {
            float _y = 0.00f;
            try
            {
                if (raw != null)
                {
                    // Red y takes bits 5–4 of byte 25; green x below uses bits 3–2 and green y
                    // bits 1–0.
                    _y = raw[28] * 0b100 + (raw[25] % 0b1_0000_00) / 0b1_0000; //10 bit
                    _y = _y / 1024;
                    _y = (float)((int)(((double)_y + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _y;
        }

        public float Green_x()
        {
            float _x = 0.00f;
            try
            {
                if (raw != null)
                {
                    _x = raw[29] * 0b100 + (raw[25] % 0b1_0000) / 0b100; //10 bit
                    _x = _x / 1024;
                    _x = (float)((int)(((double)_x + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _x;
        }

        public float Green_y()
        {
            float _y = 0.00f;
            try
            {
                if (raw != null)
                {
                    _y = raw[30] * 0b100 + (raw[25] % 0b100); //10 bit
                    _y = _y / 1024;
                    _y = (float)((int)(((double)_y + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _y;
        }

        public float Blue_x()
        {
            float _x = 0.00f;
            try
            {
                if (raw != null)
                {
                    // Blue and white repeat the red and green bit layout, with byte 26 as the
                    // shared low-bit byte.
                    _x = raw[31] * 0b100 + raw[26] / 0b1_0000_00; //10 bit
                    _x = _x / 1024;
                    _x = (float)((int)(((double)_x + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _x;
        }

        public float Blue_y()
        {
            float _y = 0.00f;
            try
            {
                if (raw != null)
                {
                    _y = raw[32] * 0b100 + (raw[26] % 0b1_0000_00) / 0b1_0000; //10 bit
                    _y = _y / 1024;
                    _y = (float)((int)(((double)_y + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _y;
        }

        public float White_x()
        {
            float _x = 0.00f;
            try
            {
                if (raw != null)
                {
                    _x = raw[33] * 0b100 + (raw[26] % 0b1_0000) / 0b100; //10 bit
                    _x = _x / 1024;
                    _x = (float)((int)(((double)_x + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _x;
        }

        public float White_y()
        {
            float _y = 0.00f;
            try
            {
                if (raw != null)
                {
                    _y = raw[34] * 0b100 + (raw[26] % 0b100); //10 bit
                    _y = _y / 1024;
                    _y = (float)((int)(((double)_y + 0.0005) * 1000.0)) / 1000;
                }
            }
            catch (Exception e)
            { }

            return _y;
        }

        public bool check()
        {
            bool status = false;
            // Each getter is called twice and recomputed each time. A null raw makes every
            // coordinate 0, which fails the first bound, so the result is false. A true result
            // needs all eight values inside their windows, bounds included.
            if ((Red_x() >= 0.54f) && (Red_x() <= 0.74f) && (Red_y() >= 0.25f) && (Red_y() <= 0.37f) && (Green_x() >= 0.13f) && (Green_x() <= 0.37f) && (Green_y() >= 0.53f) && (Green_y() <= 0.84f) && (Blue_x() >= 0.1f) && (Blue_x() <= 0.19f) && (Blue_y() >= 0.03f) && (Blue_y() <= 0.16f) && (White_x() >= 0.283f) && (White_x() <= 0.38f) && (White_y() >= 0.299f) && (White_y() <= 0.39f))
            { status = true; }
            return status;
        }
    }
}
