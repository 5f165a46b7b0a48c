// Stands in for the phone's video surface (the VideoView renderer's native player): nothing is decoded or shown; it
// keeps what it was asked to play so the text screen can show it.
using System;
using System.Reflection;
using App.Platform.Forms.Controls;

namespace Stubs.Platform
{
    /// <summary>The playback a VideoView gets when it goes on screen, as the renderer hands it over.</summary>
    public class HeadlessVideo : VideoView.IPlayback
    {
        /// <summary>Gives the view its playback and says it is ready, as the renderer does when the view is created.</summary>
        public static void Attach(VideoView view)
        {
            view.Playback = new HeadlessVideo();
            view.NotifyPlayerReady();
        }

        /// <summary>The URL, file or resource last given; null before any.</summary>
        public string Source { get; private set; }

        /// <summary>playing, paused or stopped.</summary>
        public string State { get; private set; } = "stopped";

        public bool Loop { get; set; }
        public float Volume { get; set; } = 1;
        public bool Muted { get; set; }
        public double CurrentTime => 0;
        public double Duration => 0;

        public event Action Loading { add { } remove { } }
        public event Action Playing { add { } remove { } }
        public event Action Error { add { } remove { } }

        public void Play(string url) => Start(url);
        public void PlayFile(string path) => Start(path);
        public void PlayResource(string resourceName, Assembly assembly) => Start(resourceName);
        public void Pause() => State = Source == null ? State : "paused";
        public void Resume() => State = Source == null ? State : "playing";
        public void Stop() => State = "stopped";

        /// <summary>The player's own play/pause control (shown when the view asks for controls).</summary>
        public void PlayOrPause()
        {
            if (State == "playing")
                Pause();
            else
                Resume();
        }

        void Start(string source)
        {
            Source = source;
            State = "playing";
        }

        public override string ToString() => "(video " + State + (Source == null ? "" : ": " + Source) + (Loop ? ", looped" : "") + ")";
    }
}
