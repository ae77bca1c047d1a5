/*
 * Maps a profile type to a new adaptive profile object, giving SDR and HDR their own subclasses;
 * any other value returns null, so callers must check the result.
 */
using DalreNo.Common;

namespace DalreNo
{
    class AdaptiveICCProfileFactory : IAdaptiveICCProfileFactory
    {
        public AbstractAdaptiveICCProfile Create(ICCProfileType profileType)
        {
            AbstractAdaptiveICCProfile profile = null;
            switch (profileType)
            {
                case ICCProfileType.SDR:
                    profile = new SDRAdaptiveICCProfile();
                    break;
                case ICCProfileType.HDR:
                    profile = new HDRAdaptiveICCProfile();
                    break;
                default:
                    profile = null;
                    break;
            }
            return profile;
        }
    }
}
