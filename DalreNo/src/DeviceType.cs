namespace AICCBusinessLogic
{
    /// <summary>
    /// Kind of device whose default colour profile the core component checks.
    /// </summary>
    public enum DeviceType
    {
        Display = 1
    }
}
