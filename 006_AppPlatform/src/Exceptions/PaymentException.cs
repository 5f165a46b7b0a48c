/*
 * Payment failure exception, optionally with a message and an attachment object.
 */
namespace App.Platform.Exceptions
{
    public class PaymentException : BaseException
    {
        public PaymentException() { }

        public PaymentException(string message) : base(message) { }

        public PaymentException(string message, object attachment) : base(message, attachment) { }
    }
}
