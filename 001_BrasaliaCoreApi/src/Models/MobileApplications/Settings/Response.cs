namespace Brasalia.Core.Api.Models.MobileApplications.Settings
{
    /// <summary>
    /// The club's settings for the mobile app's home page and menu.
    /// </summary>
    public class Response : ResponseMessage
    {
    }
}
