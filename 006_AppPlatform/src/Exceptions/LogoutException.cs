/*
 * Logout failure exception built only from a message and an attachment.
 */
namespace App.Platform.Exceptions
{
    public class LogoutException : BaseException
    {
        public LogoutException(string message, object attachment) : base(message, attachment)
        {
        }
    }
}
