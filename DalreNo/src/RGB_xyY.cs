/*
 * Converts an 8-bit RGB triple to CIE XYZ. Each channel is scaled to 0–1 and raised to gamma, and
 * the results are multiplied by the 3×3 matrix held in RX11 to RX33: row 1 gives X, row 2 Y and
 * row 3 Z.
 */
using System;

namespace DalreNo
{
    public class RGB_xyY
    {
        public Double iR {get; set; }
        public Double iG {get; set; }
        public Double iB {get; set; }

        public Double RX11 {get; set; }
        public Double RX12 { get; set; }
        public Double RX13 { get; set; }

        public Double RX21 { get; set; }
        public Double RX22 { get; set; }
        public Double RX23 { get; set; }
        public Double RX31 { get; set; }
        public Double RX32 { get; set; }
        public Double RX33 { get; set; }

        public Double gamma { get; set; }

        public Double R() 
        { 
            // iR is a double, so the division keeps its fraction; iR 128 with gamma 2.2 gives
            // about 0.2195.
            double ret = Math.Pow((iR/255), gamma);
            return ret; 
        }

        public Double G() 
        { 
            double ret = Math.Pow((iG/255), gamma);
            return ret; 
        }

        public Double B()
        {
            double ret = Math.Pow((iB / 255), gamma);
            return ret;
        }

        public Double X()
        {
            return ( RX11*R() + RX12*G() + RX13*B() );
        }

        public Double Y()
        {
            return (RX21 * R() + RX22 * G() + RX23 * B());
        }
        public Double Z()
        {
            return (RX31 * R() + RX32 * G() + RX33 * B());
        }
    }
}
