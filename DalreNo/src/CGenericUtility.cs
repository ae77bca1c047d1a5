using Microsoft.Win32;

namespace DalreNo
{
    /// <summary>
    /// A generic utility class with all generic reusable functions.
    /// </summary>
    /// 
    public static class CGenericUtility
    {
        static readonly string RegServicePath = @"SYSTEM\CurrentControlSet\Services\EvritraAICCLoader";
        static readonly string RegKeyImagePath = "ImagePath";
        /// <summary>
        /// 60 seconds, in milliseconds.
        /// </summary>
        static readonly int WaitTimeOutToFinish = 60 * 1000;
        public static readonly int InvalidExitCode = -1;
    }
}
