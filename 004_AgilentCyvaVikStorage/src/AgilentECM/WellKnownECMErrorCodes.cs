/*
 * Named ECM error codes that the browser and executive compare with ECMException.ECMCode to choose
 * exceptions.
 */
namespace Agilent.CyvaVik.Storage.AgilentECM
{
    internal class WellKnownECMErrorCodes 
    {
        internal const int ECMMissingRequiredPrivilage = -5001;
        internal const int ECMDirectoryExist = 1;
        internal const int ECMInvalidPathSpecified = -2147221304;
    }

}
