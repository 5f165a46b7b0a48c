namespace Brasalia.Core.Api.Models.Serialize.Error
{
    /// <summary>
    /// Why a request produced no reply: nothing went wrong, the reply could not be read, or
    /// something else failed.
    /// </summary>
    public enum ResponseErrorType
    {
        None,
        Exception,
        Unknown
    }
}
