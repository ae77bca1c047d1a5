namespace RenroZa
{
    /// <summary>
    /// Same primaries as the DalreNo interface, in this namespace for the profile side.
    /// </summary>
    interface IDisplayColor
    {
        float Red_x();
        float Red_y();
        float Green_x();
        float Green_y();
        float Blue_x();
        float Blue_y();
    }
}
