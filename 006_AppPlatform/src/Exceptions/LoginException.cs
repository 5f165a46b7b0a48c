/*
 * Login failure exception; the attachment-only constructor supplies a fixed default message.
 */
namespace App.Platform.Exceptions
{
    public class LoginException : BaseException
    {
        public LoginException(string message) : base(message)
        {
        }

        public LoginException(object attachment) : base("Log in - unsuccessful.", attachment)
        {
        }

        public LoginException(string message, object attachment) : base(message, attachment)
        {
        }
    }
}
