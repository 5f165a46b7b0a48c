/*
 * Turns raw SkiaSharp touch events on a canvas into taps, a delayed long press and a leftward
 * swipe. Each event first updates the gesture state in OnTouchEffectAction, in view units scaled
 * from canvas pixels, then is re-raised through TouchAction with that state attached. A press
 * starts timers through Throttle that later run LongPressHandler and SwipeHandler. Moving past the
 * tap distance cancels the long press and arms the swipe. Releasing within that distance raises
 * Clicked, unless a long press has already fired.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
	public class TouchView : SKCanvasView
	{
		public event Action<object, TouchActionEventArgs> TouchAction;
		public event Action<object, LongPressEventArgs> LongPress;
		public Action Clicked;
		public Action Swiped;
		private const double TapDistance = 15;
		private const uint LongPressDelay = 600;
		private const float SwipeDistance = 30f;
		private bool _isTap;
		private bool _wasStarted;
		private bool _isLongPressEnabled;
		private bool _isSwipeEnabled;
		private long _touchId;
		private Point _startPoint;
		private Point _lastPoint;
		private CancellationTokenSource _longPressCts;
		private CancellationTokenSource _swipeCts;
		private bool _isLongPressable = false;
		private float _k;

		public bool IsLongPressInvoked { get; private set; }
		public bool IsSwipeInvoked { get; private set; }
		public bool LockParentScroll { get; set; }
		public bool IsLongPressable
		{
			get => _isLongPressable;
			set
			{
				_isLongPressable = value;
				if (_longPressCts == null)
				{
					_longPressCts = new CancellationTokenSource();
				}
			}
		}

		public TouchView()
		{
			EnableTouchEvents = true;
			Touch += SkViewOnTouch;
		}
		
		private void SkViewOnTouch(object sender, SKTouchEventArgs e)
		{
			// Marking the event handled keeps SkiaSharp delivering the move and release events for
			// this touch.
			e.Handled = true;
			OnTouchEffectAction(e);
			// These args are built after OnTouchEffectAction, so they carry the state just
			// updated. On Pressed the offset is zero because the start point was just set. The
			// sender raised is Parent.
			var args = new TouchActionEventArgs(e)
			{
				IsTap = _isTap,
				IsLongPressInvoked = IsLongPressInvoked,
				StartPoint = _startPoint,
				Location = new Point(e.Location.X * _k, e.Location.Y * _k),
				Offset = new Point(e.Location.X * _k - _startPoint.X, e.Location.Y * _k - _startPoint.Y)
			};
			TouchAction?.Invoke(Parent, args);
		}

		private void OnTouchEffectAction(SKTouchEventArgs args)
		{
			// This is the ratio of view width to canvas pixel width. A 360-unit view on a
			// 1080-pixel canvas gives 0.333, so a touch at pixel 540 maps to 180.
			_k = (float)(Width / CanvasSize.Width);
			
			var location = new Point(args.Location.X * _k, args.Location.Y * _k);
			var deltaPoint = new Point(location.X - _startPoint.X, location.Y - _startPoint.Y);
			// Both points are already scaled, and the threshold is scaled too. With _k at 0.333, a
			// tap must stay within 5 units of the start.
			_isTap = _startPoint.Distance(location) < TapDistance * _k;
			
			switch (args.ActionType)
			{
				case SKTouchAction.Pressed:
					// Only the first finger starts a gesture. Further presses are ignored until
					// release or exit.
					if (!_wasStarted)
					{
						_wasStarted = true;
						_touchId = args.Id;
						_startPoint = new Point(args.Location.X * _k, args.Location.Y * _k);
						_lastPoint = Point.Zero;
						_isLongPressEnabled = true;
						IsLongPressInvoked = false;
						IsSwipeInvoked = false;
						_isSwipeEnabled = false;

						if (IsLongPressable)
						{
							_longPressCts = new CancellationTokenSource();
							Throttle(LongPressDelay, ref _longPressCts, LongPressHandler);
						}

						_swipeCts = new CancellationTokenSource();
						Throttle(250, ref _swipeCts, SwipeHandler);
					}
					break;
				case SKTouchAction.Moved:
					if (_wasStarted && _touchId == args.Id)
					{
						// Returning here also skips the _lastPoint update at the end, so small
						// moves leave the last point unchanged.
						if (_isTap) return;
						_longPressCts?.Cancel();
						_isLongPressEnabled = false;
						_isSwipeEnabled = true;
					}
					break;
				case SKTouchAction.Exited:
				case SKTouchAction.Released:
					if (_wasStarted)
					{
						_wasStarted = false;
						_isLongPressEnabled = false;
						// Once a long press has fired, releasing does not count as a tap.
						if (IsLongPressInvoked) return;
						if (_isTap)
						{
							TapHandler();
						}
					}
					break;
			}
			_lastPoint = location;
		}

		private void TapHandler()
		{
			if (IsLongPressInvoked) return;
			Clicked?.Invoke();
		}

		private void LongPressHandler()
		{
			if (!IsLongPressable) return;
			if (!_isLongPressEnabled) return;
			IsLongPressInvoked = true;
			LongPress?.Invoke(this, new LongPressEventArgs(SKTouchAction.Pressed, _startPoint));
		}

		private void SwipeHandler()
		{
			if (!_isSwipeEnabled) return;
			// This is checked once, 250 ms after the press. The finger must have moved at least 30
			// units left, for example from x 200 to 160.
			if (_startPoint.X - _lastPoint.X < SwipeDistance) return;
			IsSwipeInvoked = true;
			Swiped?.Invoke();
		}

		private CustomScrollView _scroll;

		/// <summary>
		/// Walks up the parent chain and caches the first CustomScrollView found. A null result is
		/// not cached, so the next call searches again.
		/// </summary>
		private CustomScrollView GetScroll(Element view)
		{
			if (_scroll != null) return _scroll;
			if (view == null) return null;
			_scroll = view as CustomScrollView ?? GetScroll(view.Parent);
			return _scroll;
		}
		
		public static void Throttle(double delay, ref CancellationTokenSource cts, Action callback)
		{
			// Swaps in a new source and cancels the old one, so a callback still pending never
			// runs. The continuation runs only if the delay finishes, and it runs on the caller's
			// synchronization context, which must exist.
			Interlocked.Exchange(ref cts, new CancellationTokenSource()).Cancel();
			Task.Delay(TimeSpan.FromMilliseconds(delay), cts.Token).ContinueWith(a =>
			{
				callback?.Invoke();
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}

	public class TouchActionEventArgs : SKTouchEventArgs
	{
		public Point Location { get; set; }
		public Point Offset { get; set; }
		public Point Delta { get; set; }
		public Point StartPoint { get; set; }
		public bool IsTap { get; set; }
		public bool IsLongPressInvoked { get; set; }

		/// <summary>
		/// Copies id, action type, location and contact state from the SkiaSharp args. TouchView
		/// fills in the extra properties.
		/// </summary>
		public TouchActionEventArgs(SKTouchEventArgs e) : base(e.Id, e.ActionType, e.Location, e.InContact)
		{ }
	}

	public class LongPressEventArgs : EventArgs
	{
		public SKTouchAction Type { get; set; }
		public Point Location { get; set; }

		public LongPressEventArgs(SKTouchAction type, Point location)
		{
			Type = type;
			Location = location;
		}
	}
}
