using ValroNix.Api.ServiceContract.Portable.Common.Info;

namespace ValroNix.Core.Data.Common
{
    /// <summary>
    /// The service's error codes (ErrorInformation.Code) as an enum.
    /// </summary>
    public enum ErrorCode
    {
        NoError = ErrorInformation.ErrorCodes.NoError
    }
}
