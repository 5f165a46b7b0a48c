// Stand-in for Xamarin.Essentials (its netstandard build throws here): the mail composer; the message is
// recorded in Launcher.Opened as a mailto: target.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Launcher.Open("email", "mailto:" + string.Join(",", message?.To ?? new List<string>()));
            return Task.CompletedTask;
        }
    }
}
