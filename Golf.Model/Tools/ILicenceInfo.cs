/*
 * Provides a single identifier string through GetId.
 */
namespace Golf.Model.Tools
{
    public interface ILicenceInfo
    {
        string GetId();
    }
} 
