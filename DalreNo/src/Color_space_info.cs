/*
 * Builds the 3×3 matrix that turns linear RGB into CIE XYZ, and its inverse, from the
 * chromaticities of three primaries and a white point. Each primary's z is taken as 1 − x − y. The
 * matrix A of primary (x, y, z) columns is inverted into M. M is applied to the white point scaled
 * to Y = 1 (N), giving one scale factor per primary (T). Each column of A is scaled by its factor
 * to give RX, and XR is the inverse of RX. Nothing is cached: every getter recomputes the whole
 * chain from the current properties, so all eight chromaticities must be set before any result is
 * read.
 */
using System;

namespace DalreNo
{
    public class Color_space_info
    {
        public Double Wx { get; set; }
        public Double Wy { get; set; }

        public  Double Rx { get; set;}
        public Double Ry { get; set; }

        public Double Gx { get; set; }
        public Double Gy { get; set; }

        public Double Bx { get; set;}
        public Double By { get; set;}
        public Double gamma { get; set; }

        /// <summary>
        /// Chromaticities sum to 1, so z follows from x and y; for example, Rx 0.64 and Ry 0.33
        /// give Rz 0.03.
        /// </summary>
        private Double Wz() { return (1 - Wx - Wy); }
        private Double Rz() { return (1 - Rx - Ry); }
        private Double Gz() { return (1 - Gx - Gy); }
        private Double Bz() { return (1 - Bx - By); }

        /// <summary>
        /// Determinant of A by the rule of Sarrus. It is zero when the three primaries lie on one
        /// line in the xy plane, and positive when red, green and blue run counterclockwise there,
        /// as the sRGB primaries do.
        /// </summary>
        private Double detA()
        {
            return (
                (Rx * Gy * Bz()) +
                (Gx * By * Rz()) +
                (Bx * Ry * Gz()) -
                (Bx * Rz() * Gy) -
                (Gx * Bz() * Ry) -
                (Rx * Gz() * By));
        }

        /// <summary>
        /// M11 to M33 are the elements of A's inverse, each a 2×2 cofactor divided by detA. They
        /// are computed only when detA is above double.Epsilon, the smallest positive double; for a
        /// zero or negative determinant every element returns 0, and then T, RX and XR all come out
        /// 0 as well.
        /// </summary>
        private Double M11()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Gy * Bz()) - (By * Gz())) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// M12 uses only green and blue entries from the x and z rows, because the inverse takes
        /// the cofactor of the transposed position (2,1), which omits the red column and the y row.
        /// </summary>
        private Double M12()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Gz() * Bx) - (Bz() * Gx)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M13()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Gx * By) - (Bx * Gy)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M21()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((By * Rz()) - (Ry * Bz())) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M22()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Bz() * Rx) - (Rz() * Bx)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M23()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Bx * Ry) - (Rx * By)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M31()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Ry * Gz()) - (Gy * Rz())) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M32()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Rz() * Gx) - (Gz() * Rx)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        private Double M33()
        {
            Double ret = 0;
            try
            {
                if (detA() > double.Epsilon)
                {
                    ret = ((Rx * Gy) - (Gx * Ry)) / detA();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// N1, N2 and N3 are the white point's XYZ with Y fixed at 1: X = x/y and Z = z/y. For the
        /// D65 point (0.3127, 0.3290) they are about 0.9505, 1 and 1.0891. A Wy not above
        /// double.Epsilon leaves N1 and N3 at 0.
        /// </summary>
        private Double N1()
        {
            Double ret = 0;
            if (Wy > double.Epsilon)
            {

                ret = Wx / Wy;
            }
            return ret;
        }
        private Double N2() { return 1; }
        private Double N3()
        {
            Double ret = 0;
            if (Wy > double.Epsilon)
            {
                ret = Wz() / Wy;
            }
            return ret;
        }

        /// <summary>
        /// TR, TG and TB solve A·T = N, giving how strongly each primary must be weighted so that
        /// full red, green and blue together reproduce the white point.
        /// </summary>
        private Double TR() 
        {
            double ret = ((M11() * N1()) + (M12() * N2()) + (M13() * N3()));
            return ret;
        }
        private Double TG() 
        {
            double ret = ((M21() * N1()) + (M22() * N2()) + (M23() * N3()));
            return ret; }
        private Double TB() 
        {
            double ret = ((M31() * N1()) + (M32() * N2()) + (M33() * N3()));
            return ret;
        }

        /// <summary>
        /// RX is A with column 1 scaled by TR, column 2 by TG and column 3 by TB. Each row
        /// therefore sums to the matching N value: RX21 + RX22 + RX23 = 1, and RX times (1, 1, 1)
        /// gives the white point's XYZ.
        /// </summary>
        public Double RX11() { return (Rx * TR()); }
        public Double RX12() { return (Gx * TG()); }
        public Double RX13() { return (Bx * TB()); }
        
        public Double RX21() { return (Ry * TR()); }
        public Double RX22() { return (Gy * TG()); }
        public Double RX23() { return (By * TB()); }
        public Double RX31() { return (Rz() * TR()); }
        public Double RX32() { return (Gz() * TG()); }
        public Double RX33() { return (Bz() * TB()); }

        /// <summary>
        /// Determinant of RX by the rule of Sarrus. It equals detA·TR·TG·TB, and the XR elements
        /// below are 0 unless it is above double.Epsilon.
        /// </summary>
        private Double detRX()
        {
            return (
                (RX11() * RX22() * RX33()) +
                (RX12() * RX23() * RX31()) +
                (RX13() * RX21() * RX32()) -
                (RX11() * RX32() * RX23()) -
                (RX12() * RX33() * RX21()) -
                (RX13() * RX31() * RX22())
                );
        }

        /// <summary>
        /// XR11 to XR33 invert RX the same way M inverts A, giving the XYZ-to-linear-RGB matrix.
        /// Each call recomputes detRX and every RX element it uses, and those in turn recompute T,
        /// M and N.
        /// </summary>
        public Double XR11()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX22() * RX33()) - (RX23() * RX32())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR12()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX13() * RX32()) - (RX12() * RX33())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR13()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX12() * RX23()) - (RX13() * RX22())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Row 2 of XR maps X, Y and Z to the linear green component.
        /// </summary>
        public Double XR21()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX23() * RX31()) - (RX21() * RX33())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR22()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX11() * RX33()) - (RX13() * RX31())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR23()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX13() * RX21()) - (RX23() * RX11())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR31()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX21() * RX32()) - (RX22() * RX31())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        public Double XR32()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX12() * RX31()) - (RX32() * RX11())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// Since RX maps (1, 1, 1) to the white point, XR maps the white point's XYZ (N1, 1, N3)
        /// back to (1, 1, 1).
        /// </summary>
        public Double XR33()
        {
            Double ret = 0;
            try
            {
                if (detRX() > double.Epsilon)
                {
                    ret = ((RX11() * RX22()) - (RX12() * RX21())) / detRX();
                }
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }
    }
}
