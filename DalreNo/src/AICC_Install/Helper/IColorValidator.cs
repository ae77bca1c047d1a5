namespace DalreNo.AICC_Install.Helper
{
    /// <summary>
    /// Validates that the color values contained within <see cref="IEDIDColorValue"/>
    /// are within specified range 
    /// </summary>
    public interface IColorValidator
    {
        /// <summary>
        /// Returns true only when every coordinate in colorValues lies within the range the
        /// implementation checks; the contract does not define that range.
        /// </summary>
        bool Validate(IEDIDColorValue colorValues);
    }


    
    /// <summary>
    /// Color characteristics of the display devices as EDID colour values
    /// </summary>
    public interface IEDIDColorValue
    {
        /// <summary>
        /// Each colour is a chromaticity pair of x and y coordinates as read from EDID.
        /// </summary>
        double Red_x();
        double Red_y();


        double Green_x();
        double Green_y();


        double Blue_x();
        double Blue_y();


        double White_x();
        double White_y();
    }

}
