namespace DalreNo
{
    /// <summary>
    /// CIE xy chromaticity of the red, green and blue primaries as saved in the registry.
    /// </summary>
    internal class ColorValue
    {
        public double R_X { get; set; }
        public double R_Y { get; set; }
        public double G_X { get; set; }
        public double G_Y { get; set; }
        public double B_X { get; set; }
        public double B_Y { get; set; }
    }
}
