namespace Brasalia.Core.Api
{
    /// <summary>
    /// Marks a request that sends no body.
    /// </summary>
    public interface IVoidMessage
    {
    }
}
