/*
 * Declares the profile side: the six primary coordinates, initialization from a product code, a
 * profile-file check and a default-profile check.
 */
using System.Threading.Tasks;


namespace RenroZa
{
    namespace Interface
    {
        internal interface IAICCDisplayProfile : IDisplayColor
        {
            Task<bool>  InitializeAsync(string productCode);
            bool IsInitialized();
            bool IsProfileFileExist();
            Task<bool> IsAICCPDefaultProfile();
        }
    }
    
}
