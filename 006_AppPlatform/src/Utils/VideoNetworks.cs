using System.Linq;
using System.Text.RegularExpressions;

namespace App.Platform.Utils
{
	public class VideoNetworks
    {
		public const string AutoplayJS = @"
//                var video = document.getElementsByTagName('video')[0];
//                if (video) {
//                  video.play();
//                } else {
//                  var d = document;
//                  setTimeout(function() {
//                      if (d.getElementsByTagName('video').length == 0) {
//                          var b = d.getElementsByTagName('button')[2];
//                          if (b) { b.click() };
//                      }
//                  }, 1000);
//                }
        ";

		/// <summary>
		/// Full-view YouTube page: html, body and the iframe fill the whole area with no padding or
		/// margin, zooming is turned off, and fullscreen is allowed.
		/// </summary>
		public const string YoutubeEmbedTemplate = @"
            <!DOCTYPE html>
            <html>
                <head>
                    <style type=""text/css"">
                        html { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                        body { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                        iframe { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                    </style>
                    <meta name=""viewport"" content=""user-scalable=no"" />
                </head>

                <body>
                    <iframe src=""https://www.youtube.com/embed/___VIDEO_ID___"" class=""youtube-player"" type=""text/html"" frameborder=""0"" webkitAllowFullScreen mozallowfullscreen allowFullScreen>
                    </iframe>
                </body>
            </html>
        ";

        /// <summary>
        /// Vimeo page with autoplay on and ___LOOP___ set to true or false. It navigates to loaded
        /// on load, start on the first play and play after that, then pause and ended. While
        /// playing it also sends the current time every second, and the play and pause events carry
        /// duration, percent and seconds.
        /// </summary>
        public const string VimeoEmbedTemplate = @"
            <!DOCTYPE html>
            <html>
                <head>
                    <style type=""text/css"">
                        html { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                        body { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                        iframe { position: relative; width: 100%; height: 100%; padding: 0; margin: 0; }
                    }
                    </style>
                    <meta name=""viewport"" content=""width=device-width, user-scalable=no"">
                </head>

                <body>
                    <iframe src=""https://player.vimeo.com/video/___VIDEO_ID___?autoplay=1&loop=___LOOP___&quality=720p"" class=""vimeo-player"" type=""text/html"" frameborder=""0"" webkitAllowFullScreen mozallowfullscreen allowFullScreen>
                    </iframe>

                    <script src=""https://player.vimeo.com/api/player.js""></script>
                        <script>
                            var iframe = document.querySelector('iframe');
                            var player = new Vimeo.Player(iframe);
                            var firstStart = false;
                            var isPause = true;

                            setInterval(function()
                            {
                                if(!isPause)
                                {
                                    getCurrentTime();
                                }
                            }, 1000);

                            player.on('loaded', function(id) {
                                firstStart = false;

                                window.location.href = 'player://loaded/?id=' + id;
                            });

                            player.on('play', function(data) {
                                isPause = false;
                                if(!firstStart)
                                {
                                    firstStart = true;
                                    window.location.href = 'player://start?duration=' + data.duration + '&percent=' + data.percent + '&seconds=' + data.seconds;
                                }
                                else
                                {
                                    window.location.href = 'player://play?duration=' + data.duration + '&percent=' + data.percent + '&seconds=' + data.seconds;
                                }
                            });

                            player.on('pause', function(data) {
                            isPause = true;
                                window.location.href = 'player://pause?duration=' + data.duration + '&percent=' + data.percent + '&seconds=' + data.seconds;
                            });
                            
                            player.on('ended', function(data) {
                                window.location.href = 'player://ended?data=' + data;
                            });

                            function getCurrentTime()
                            {
                                player.getCurrentTime().then(function(seconds) {
                                    window.location.href = 'player://getcurrenttime?time='+ seconds;
                                });
                            }

                            function getDuration()
                            {
                                player.getDuration().then(function(duration) {
                                    window.location.href = 'player://duration?time='+ duration;
                                });
                            }
                        </script>
                </body>
            </html>
        ";

        /// <summary>
        /// Rewrites a page URL into a player URL with autoplay=0; other URLs come back unchanged.
        /// For Vimeo the id is the text after the last '/', e.g. a URL ending in /12345 gives the
        /// player.vimeo.com video URL for 12345.
        /// </summary>
        public static string ConvertVideoUrlToPlayer(string url)
        {
            if (url.Contains("vimeo.com/"))
            {
                url = $"http://player.vimeo.com/video/{url.Split('/').Last()}?autoplay=0";
            }

            // The Vimeo result contains no youtube.com/, so at most one branch applies. The id is
            // the text after the last '=', e.g. a watch URL ending in v=abc gives the embed URL
            // for abc.
            if (url.Contains("youtube.com/"))
            {
                url = $"http://www.youtube.com/embed/{url.Split('=').Last()}?autoplay=0";
            }

            return url;
        }

        /// <summary>
        /// Builds the HTML page for a URL, or returns an empty string for any other site; width and
        /// height affect the iframe only when both are given.
        /// </summary>
        public static string EmbedVideoCode(string url, float? width = null, float? height = null, bool isLoop = false)
        {
            var html = "";

            if (url.Contains("vimeo.com/"))
            {
                long videoId;
                // Group 3 is the digit run after vimeo.com/ or vimeo.com/video/, e.g. a path of
                // video/12345 yields 12345; with no match, TryParse leaves videoId at 0.
                const string PATTERN = @".*(player\.|)vimeo.com\/(video\/|)([0-9]+)";
                var matches = Regex.Match(url, PATTERN);
                long.TryParse(matches.Groups[3].Value, out videoId);

                // ToLower turns the bool's True or False into lowercase true or false for the loop
                // parameter.
                html = VimeoEmbedTemplate
                    .Replace("___VIDEO_ID___", videoId.ToString())
                    .Replace("___LOOP___", isLoop.ToString().ToLower());
            }

            if (url.Contains("youtube.com/"))
            {
                // As in ConvertVideoUrlToPlayer, the id is the text after the last '='; a URL
                // without '=' puts the whole URL in the id slot.
                html = YoutubeEmbedTemplate
                    .Replace("___VIDEO_ID___", url.Split('=').Last());
            }

            if (width != null && height != null)
            {
                // When both values are negative, the iframe is set to fill its container at 100%;
                // any other pair is written as given, e.g. 320 and 180 give width="320"
                // height="180".
                if (width.Value < 0 && height.Value < 0)
                    html = html.Replace("<iframe", $"<iframe width=\"100%\" height=\"100%\"");
                else
                    html = html.Replace("<iframe", $"<iframe width=\"{width}\" height=\"{height}\"");
            }

            return html;
        }
    }
}
