namespace Brasalia.Core.Api.Models.Serialize.Error
{
    /// <summary>
    /// Outcome of a reply as ResponseMessage.StatusCode reports it.
    /// </summary>
    public enum StatusCode
    {
        Completed,
        Failed
    }
}
