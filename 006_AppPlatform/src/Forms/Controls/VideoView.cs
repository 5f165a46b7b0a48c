/*
 * A platform-neutral video view that hands playback to an IPlayback object supplied through
 * Playback. Every playback method first awaits WaitForPlayer, so calls made before
 * NotifyPlayerReady wait until the player is ready and then run. The playback's Loading, Playing
 * and Error events show or hide activityIndicator on the main thread.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
	public class VideoView : View
	{
		protected ActivityIndicator activityIndicator;
		protected TaskCompletionSource<bool> playerCompletionSource = new TaskCompletionSource<bool>();
		protected IPlayback playback;

		/// <summary>
		/// Enable playback controls.
		/// </summary>
		public bool ShowControls { get; set; }
	
		/// <summary>
		/// Play fullscreen.
		/// </summary>
		public bool PlayFullscreen { get; set; }
	
		/// <summary>
		/// Access to low-level audio player.
		/// </summary>
		public IPlayback Playback
		{
			get => playback;

			set
			{
				// Handlers are attached to the new instance only. They need activityIndicator to
				// be assigned before the playback raises events.
				playback = value;
				playback.Loading += () =>
				{
					Device.BeginInvokeOnMainThread(() => { activityIndicator.IsVisible = true; });
				};
				playback.Playing += () =>
				{
					Device.BeginInvokeOnMainThread(() => { activityIndicator.IsVisible = false; });
				};
				playback.Error += () =>
				{
					Device.BeginInvokeOnMainThread(() => { activityIndicator.IsVisible = false; });
				};
			}
		}
		public async Task ConfigureAsync(bool? loop = null, float? volume = null)
		{
			await WaitForPlayer();
			// A null argument keeps the current value, so ConfigureAsync(volume: 0.5f) changes the
			// volume and leaves Loop as it was.
			Playback.Volume = volume ?? Playback.Volume;
			Playback.Loop = loop ?? Playback.Loop;
		}

		public async Task WaitForPlayer()
		{
			await playerCompletionSource.Task;
		}

		public async Task PlayAsync(string url)
		{
			await WaitForPlayer();
			Playback.Play(url);
		}

		public async Task PlayFileAsync(string path)
		{
			await WaitForPlayer();
			Playback.PlayFile(path);
		}

		public async Task PlayResourceAsync(string resourceName, Assembly assembly)
		{
			await WaitForPlayer();
			Playback.PlayResource(resourceName, assembly);
		}

		public async Task PauseAsync()
		{
			await WaitForPlayer();
			Playback.Pause();
		}

		public async Task ResumeAsync()
		{
			await WaitForPlayer();
			Playback.Resume();
		}

		public async Task StopAsync()
		{
			await WaitForPlayer();
			Playback.Stop();
		}

		public void NotifyPlayerReady()
		{
			// Call this exactly once: it releases every waiting call, and setting the result a
			// second time throws InvalidOperationException.
			playerCompletionSource.SetResult(true);
		}
		
		public interface IPlayback
		{
			bool Loop { get; set; }
			float Volume { get; set; }
			bool Muted { get; set; }

			void Play(string url);
			void PlayFile(string path);
			void PlayResource(string resourceName, Assembly assembly);
			void Pause();
			void Resume();
			void Stop();

			event Action Loading;
			event Action Playing;
			event Action Error;
			double CurrentTime { get; }
			double Duration { get; }
		}
	}
}
