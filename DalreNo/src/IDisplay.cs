/*
 * Declares the display contracts: six primary coordinates, an EDID source that adds async
 * initialization and a product ID, and a display that reports a ReApplyStatus.
 */
using System.Threading.Tasks;
using DalreNo.Common;
namespace DalreNo
{
    internal interface IDisplayColor
    {
        float Red_x();
        float Red_y();
        float Green_x();
        float Green_y();
        float Blue_x();
        float Blue_y();
    }

    internal interface IDisplayEDID : IDisplayColor
    {
        bool IsInitialized();
        string GetProductID();
        Task<bool> InitializeAsync();
    }

    internal interface IDisplay
    {
        bool IsInitialized();
        Task<bool> InitializeAsync();
        Task<ReApplyStatus> GetStatus();
    }
}
