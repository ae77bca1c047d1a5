using DalreNo.Common;

namespace DalreNo
{
    /// <summary>
    /// Maps a profile type to a fresh adaptive profile object; any unlisted type yields null, so
    /// callers must check the result before use.
    /// </summary>
    class AdaptiveICCProfileFactory : IAdaptiveICCProfileFactory
    {
        public AbstractAdaptiveICCProfile Create(ICCProfileType x)
        {
            AbstractAdaptiveICCProfile y = null;
            switch (x)
            {
                case ICCProfileType.SDR:
                    y = new SDRAdaptiveICCProfile();
                    break;
                case ICCProfileType.HDR:
                    y = new HDRAdaptiveICCProfile();
                    break;
                default:
                    y = null;
                    break;
            }
            return y;
        }
    }
}
