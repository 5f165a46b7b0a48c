/*
 * Renders the Forms VideoView as an Android VideoView inside a RelativeLayout, and acts as the
 * element's IPlayback, so the Forms control calls Play, Pause, Volume and the rest directly on
 * this renderer. Each play call raises Loading, clears the stored MediaPlayer, moves the video
 * into a fullscreen container if asked, and starts playback. OnPrepared then stores the prepared
 * MediaPlayer, applies the saved volume, mute and looping settings, and raises Playing. Volume,
 * Loop and Muted keep their values in fields and reach the player only once one is prepared. In
 * fullscreen, the main activity's back button returns the view to the inline layout.
 */
using System;
using Android.Content;
using Android.Media;
using Android.Net;
using App.Platform.Droid.Platform;
using App.Platform.Droid.Utils;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Platform.Ioc;
using Java.Interop;
using System.Reflection;
using Action = System.Action;
using Android.Graphics;
using Color = Android.Graphics.Color;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Object = Java.Lang.Object;

namespace App.Platform.Droid.CustomRenderers
{
    public class VideoViewRenderer : ViewRenderer<Forms.Controls.VideoView, ViewGroup>, MediaPlayer.IOnPreparedListener, Forms.Controls.VideoView.IPlayback
    {
        /// <summary>
        /// The unmuted level, 1 for full volume. It is kept while muted so unmuting can restore it.
        /// </summary>
        protected float currentVolume = 1f; 
        protected bool looping;
        /// <summary>
        /// Set only in OnPrepared, and cleared by each play call and by Stop. Null means no
        /// prepared player, and every accessor checks for that.
        /// </summary>
        protected MediaPlayer mediaPlayer;
        /// <summary>
        /// The inline parent of VideoView; DisableFullscreen puts the view back here.
        /// </summary>
        protected ViewGroup layout;
        protected Android.Widget.VideoView VideoView;

        // Full screen video
        FrameLayout.LayoutParams COVER_SCREEN_PARAMS = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        FrameLayout _mDecorView;
        /// <summary>
        /// Non-null exactly while fullscreen is active. GoFullscreen and DisableFullscreen both
        /// test it so neither does its work twice.
        /// </summary>
        FrameLayout _mFullscreenContainer;
        Activity _activity;
        StatusBarVisibility _normalSystemUiVisibility;
        // End of full screen video


        public void OnPrepared(MediaPlayer mp)
        {
            mediaPlayer = mp;
            mediaPlayer.SetVolume(currentVolume, currentVolume);
            mp.Error += (sender, e) => { Error();};
            mp.Looping = looping;
            // Applied after SetVolume, so a muted player ends at 0 while currentVolume keeps the
            // unmuted level.
            if (Muted)
            {
                mediaPlayer.SetVolume(0f, 0f);
            }
            Playing();
        }


        public void Play(string url)
        {
            Loading();
            // Until OnPrepared supplies the new player, CurrentTime and Duration read 0 and the
            // Volume, Loop and Muted setters only store their values.
            mediaPlayer = null;
            if (Element.PlayFullscreen)
            {
                GoFullscreen();
            }
            // The listener is set before the source, so preparing this source reports to
            // OnPrepared.
            VideoView.SetOnPreparedListener(this);
            VideoView.SetVideoURI(Android.Net.Uri.Parse(url));
            VideoView.Start();
        }


        public void PlayResource(string resourceName, Assembly assembly)
        {
            Loading();

            mediaPlayer = null;
            // The resource is cached to a file on a background task. Only a successful result is
            // played, and it is played on the main thread because PlayFile touches views; a failed
            // or cancelled task plays nothing.
            ResourceHelper.CachedFile(resourceName).ContinueWith((result) =>
            {
                if (result.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PlayFile(result.Result);
                    });
                }
            });
        }


        public void PlayFile(string path)
        {
            Loading();
            mediaPlayer = null;
            if (Element.PlayFullscreen)
                GoFullscreen();
            VideoView.SetOnPreparedListener(this);
            VideoView.SetVideoPath(path);
            VideoView.Start();
        }


        public void Pause()
        {
            VideoView.Pause();
        }


        public void Resume()
        {
            VideoView.Start();
        }


        public void Stop()
        {
            VideoView.StopPlayback();
            // From here on, CurrentTime and Duration read 0 until a new source is prepared.
            mediaPlayer = null;
        }


        public float Volume
        {
            get
            {
                return currentVolume;
            }
            set
            {
                currentVolume = value;
                // Without a prepared player only the field changes; OnPrepared applies it later.
                mediaPlayer?.SetVolume(currentVolume, currentVolume);
            }
        }


        public bool Loop
        {
            get
            {
                return looping;
            }
            set
            {
                looping = value;
                if (mediaPlayer != null)
                {
                    mediaPlayer.Looping = value;
                }
            }
        }


        /// <summary>
        /// 0 until OnPrepared has run for the current source, and after Stop.
        /// </summary>
        public double CurrentTime
        {
            get
            {
                // MediaPlayer reports milliseconds, so 2.5 s into the video this reads 2500.
                return mediaPlayer?.CurrentPosition ?? 0;
            }
        }


        public double Duration
        {
            get
            {
                return mediaPlayer?.Duration ?? 0;
            }
        }


        /// <summary>
        /// True to mute the video, false otherwise.
        /// </summary>
        public bool Muted
        {
            get
            {
                return muted;
            }
            set
            {
                muted = value;
                // Unmuting restores the stored level, so after Volume = 0.4 it sets 0.4 on both
                // channels.
                var volume = muted ? 0f : currentVolume;
                mediaPlayer?.SetVolume(volume, volume);
            }
        }

        private bool muted;


        /// <summary>
        /// Event fired when video is loading.
        /// </summary>
        public event Action Loading = delegate {};


        /// <summary>
        /// Event fired when video starts playing.
        /// </summary>
        public event Action Playing = delegate {};


        /// <summary>
        /// Event fired when there is an error.
        /// </summary>
        public event Action Error = delegate { };


        public VideoViewRenderer(Context context) : base(context)
        {
            // Captured once; fullscreen mode always works on this activity's window.
            _activity = global::Xamarin.Essentials.Platform.CurrentActivity;
        }


        #region Full screen mode
        private void GoFullscreen()
        {
            if (_mFullscreenContainer != null)
            {
                return;
            }

            var activity = _activity;

            if (activity is MainActivity mainActivity)
            {
                // Back first leaves fullscreen. The callback removes itself after one use, and
                // DisableFullscreen always returns true.
                mainActivity.BackButtonCallback = () =>
                {
                    var result = DisableFullscreen();
                    mainActivity.BackButtonCallback = null;
                    return result;
                };
            }

            try
            {
                _activity.RequestedOrientation = Ioc.Resolver.Resolve<Forms.Application>().InterfaceOrientationsForFullscreenVideoPlayback.ToNative();
                _mDecorView = _activity.Window?.DecorView as FrameLayout;
                _mFullscreenContainer = new FrameLayout(_activity)
                {
                    Clickable = true,
                };
                _mFullscreenContainer.SetBackgroundColor(Color.Black);
                // Detached from the inline layout first, because a view can have only one parent.
                VideoView.RemoveFromParent();
                FrameLayout.LayoutParams flayoutParams = new FrameLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
                {
                    Gravity = GravityFlags.Center
                };

                flayoutParams.Gravity = GravityFlags.Center;
                _mFullscreenContainer.AddView(VideoView, flayoutParams);
                // Covers the decor view, so the black container lies over all of the activity's
                // content.
                _mDecorView.AddView(_mFullscreenContainer, COVER_SCREEN_PARAMS);

                // These flags only lay the content out behind the system bars; unlike the web
                // client's fullscreen, they do not hide the bars.
                var FULLSCREEN_ANIMATION_FLAGS =
                    SystemUiFlags.LayoutStable
                    | SystemUiFlags.LayoutHideNavigation
                    | SystemUiFlags.LayoutFullscreen;

                // Saved before the overwrite, so DisableFullscreen can restore the bars.
                _normalSystemUiVisibility = _activity.Window.DecorView.SystemUiVisibility;
                _activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)FULLSCREEN_ANIMATION_FLAGS;
            }
            catch (Exception ex)
            {
                Console.WriteLine("error going full screen: " + ex.Message);
            }
        }

        private bool DisableFullscreen()
        {
            if (_mFullscreenContainer == null)
            {
                return true;
            }

            try
            {
                _activity.RequestedOrientation = Resolver.Resolve<Forms.Application>().SupportedIntefaceOrientations.ToNative();

                // The video view is put back into the inline layout.
                _mFullscreenContainer.RemoveAllViews();
                // Match-parent params make the video fill the inline layout again.
                layout.AddView(VideoView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

                _mDecorView.RemoveView(_mFullscreenContainer);
                _mDecorView.SystemUiVisibility = _normalSystemUiVisibility;
                _mFullscreenContainer = null;
                _activity.Window.DecorView.SystemUiVisibility = _normalSystemUiVisibility;

            }
            catch (Exception)
            {
            }

            return true;
        }
        #endregion

        protected override void OnElementChanged(ElementChangedEventArgs<Forms.Controls.VideoView> e)
        {
            base.OnElementChanged(e);

            // A new layout and VideoView are built on each element change, replacing any earlier
            // pair.
            layout = new Android.Widget.RelativeLayout(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,ViewGroup.LayoutParams.MatchParent)
            };
            VideoView = new Android.Widget.VideoView(Context);
            Android.Widget.RelativeLayout.LayoutParams param = new Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            param.AddRule(LayoutRules.AlignParentLeft);
            param.AddRule(LayoutRules.AlignParentRight);
            param.AddRule(LayoutRules.AlignParentTop);
            param.AddRule(LayoutRules.AlignParentBottom);
            layout.AddView(VideoView,param);
            // ShowControls attaches a platform MediaController that drives the VideoView, with a
            // minimum height of 200 px.
            if (Element.ShowControls)
            {
                MediaController media = new MediaController(Context);
                media.SetMinimumHeight(200);
                media.SetMediaPlayer(VideoView);
                VideoView.SetMediaController(media);
            }
            SetNativeControl(layout);
            // The element gets this renderer as Playback before NotifyPlayerReady, so it can call
            // the play methods as soon as it is notified.
            e.NewElement.Playback = this;
            e.NewElement.NotifyPlayerReady();
        }
    }
}
