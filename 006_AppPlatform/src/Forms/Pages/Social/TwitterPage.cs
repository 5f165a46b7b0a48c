/*
 * Twitter version of the social page. When it appears, it builds an inline HTML document that
 * embeds a timeline widget for the club's account instead of loading the URL directly. The account
 * name is cut out of the configured Twitter URL, and the web view's width becomes the viewport
 * width.
 */
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Social
{
    [Provides(typeof(TwitterPage))]
    public class TwitterPage : SocialPage
    {
        protected override void SetupBottomBar()
        {
            SocialName = Resolver.Resolve<ILocalization>().TwitterTitle;
            base.SetupBottomBar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The size is read after base.OnAppearing and the cast truncates it. Before layout the
            // size can still be the unset value -1, which then goes into the viewport tag.
            var width = (int) WebView.Width;
            var height = (int) WebView.Height;
            try
            {
                var name = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.TwitterUrl.Substring("http://twitter.com/".Length);
                WebView.Source = new HtmlWebViewSource
                {
                    Html =
                            "<html>" +
                            "<head>" +
                            "<style type=\"text/css\">body, iframe { padding: 0; margin: 0; }</style>" +
                            "<meta name=\"viewport\" content=\"width="+width +"\"/>"
                            +"</head>" +
                            "<body>" +
                            "<a class=\"twitter-timeline\" data-chrome=\"nofooter\" href=\"https://twitter.com/"+name+"\" data-widget-id=\"YOUR_TWITTER_WIDGET_ID\" data-screen-name=\""+name+"\"></a>" +
                            "<script>" +
                            "!function(d,s,id){var js,fjs=d.getElementsByTagName(s)[0],p=/^http:/.test(d.location)?'http':'https';if(!d.getElementById(id)){js=d.createElement(s);js.id=id;js.src=p+\"://platform.twitter.com/widgets.js\";fjs.parentNode.insertBefore(js,fjs);}}(document,\"script\",\"twitter-wjs\");" +
                            "</script>" +
                            "</body>" +
                            "</html>"
                };
            }
            catch
            {
                // ignored
            }
        }
    }
}
