using App.Platform.Ioc;
using App.Platform.Models.Settings;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.MobileApplications.Settings;
using Brasalia.Core.Api.Models.Serialize;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Brasalia.Core.Api.Models.Serialize.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Auth = Brasalia.Core.Api.Models.Serialize.Club.Auth;
using ContentProviderCategory = Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;

namespace App.Platform.Services.PreferenceService
{
	/// <summary>
	/// Application preferences keys.
	/// </summary>
	public class AppPrefs
	{
		public static readonly string LAST_CACHED_TIME = "last_cached_time";
		public static readonly string UNIQUE_DEVICE_ID = "unique_device_id";
		public static readonly string STOPWATCH_COUNTDOWN = "stopwatch_countdown";
		public static readonly string LAST_PUSH_NOTIFICATION = "last_push_notification";
		public static readonly string OFFLINE_ALLOWED = "offline_allowed";
		public static readonly string MOBILE_IDENTITY_TYPE = "mobile_identity_type";
		public static readonly string DEVICE_IDENTITY = "device_identity";
    }

	/// <summary>
	/// Implemented preferences service class.
	/// </summary>
	[Provides(typeof(IBasePreferences))]
	[Provides(typeof(IPreferencesService))]
	[Provides(typeof(ISecureStorageService))]
	public class PreferencesService : IBasePreferences, IPreferencesService, ISecureStorageService
	{
		public virtual void LogOut()
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user should be remembered.
		/// </summary>
		public RememberMe RememberMe
		{
			// Blocks on the async secure storage read; calling this on the UI thread waits for the
			// read to finish.
			get => Task.Run(() => GetSecure<RememberMe>("remember_me")).Result;
			// The save is started but not awaited, so a read right after the set may still see the
			// old value.
			set => SaveSecure("remember_me", value);
		}

		/// <summary>
		/// Set Stopwatch page simple countdown
		/// </summary>
		public bool StopwatchCountdown
		{
			get => Get(AppPrefs.STOPWATCH_COUNTDOWN, false);
			set => Save(AppPrefs.STOPWATCH_COUNTDOWN, value);
		}

		/// <summary>
		/// Gets or sets a value indicating rate me settings.
		/// </summary>
		public RateMeSettings RateMeSettings
		{
			get => Get("rate_me_settings", new RateMeSettings());
			set => Save("rate_me_settings", value);
		}

		/// <summary>
		/// Gets or sets a value indicating user selected locale.
		/// </summary>
		public string UserLocale
		{
			get => Get("user_locale", string.Empty);
			set => Save("user_locale", value);
		}

		/// <summary>
		/// Gets or sets a value indicating user auth request.
		/// </summary>
		public Brasalia.Core.Api.Models.Serialize.User.Auth UserAuth
		{
			get => Get<Brasalia.Core.Api.Models.Serialize.User.Auth>("user_auth");
			set => Save("user_auth", value);
		}

		/// <summary>
		/// Gets or sets a value indicating user profile.
		/// </summary>
		public Form UserProfile
		{
			get => Get<Form>("user_profile");
			set => Save("user_profile", value);
		}

		/// <summary>
		/// Gets or sets a value indicating club auth.
		/// </summary>
		public Auth ClubAuth
		{
			get => Get<Auth>("club_auth");
			set => Save("club_auth", value);
		}

		/// <summary>
		/// Gets or sets a value indicating club settings.
		/// </summary>
		public Brasalia.Core.Api.Models.Serialize.Club.Settings ClubSettings
		{
			get => Get<Brasalia.Core.Api.Models.Serialize.Club.Settings>("club_settings");
			set => Save("club_settings", value);
		}

		/// <summary>
		/// Gets or sets a value indicating product types.
		/// </summary>
		public List<ContentProviderCategory.TypeEnum> ProductTypes
		{
			get => Get<List<ContentProviderCategory.TypeEnum>>("product_types");
			set => Save("product_types", value);
		}

		/// <summary>
		/// Gets or sets a value indicating app settings.
		/// </summary>
		public Response AppSettings
		{
			get => Get<Response>("app_settings");
			set => Save("app_settings", value);
		}

		/// <summary>
		/// Gets or sets a value indicating content provider.
		/// </summary>
		public ContentProviders ContentProviders
		{
			get => Get<ContentProviders>("content_providers");
			set => Save("content_providers", value);
		}

		/// <summary>
		/// Gets or sets a value indicating user permissions.
		/// </summary>
		public Brasalia.Core.Api.Permissions Permissions
		{
			get => Get<Brasalia.Core.Api.Permissions>("permissions");
			set => Save("permissions", value);
		}

		/// <summary>
		/// Clear all persistent storage.
		/// </summary>
		public void Clear()
		{
			Preferences.Clear();
		}

		/// <summary>
		/// Get value from persistent storage.
		/// </summary>
		public T Get<T>(string key, T defaultValue = default(T)) where T : new()
		{
			// Complex values are stored as JSON strings; an empty or missing entry returns the
			// default value without deserializing.
			var val = Preferences.Get(key, string.Empty);
			if (!string.IsNullOrEmpty(val))
			{
				return JsonConvert.DeserializeObject<T>(val);
			}

			return defaultValue;
		}

		/// <summary>
		/// Get string value from persistent storage.
		/// </summary>
		public string Get(string key, string defaultValue = null)
		{
			return Preferences.Get(key, defaultValue);
		}

		/// <summary>
		/// Get boolean value from persistent storage.
		/// </summary>
		public bool Get(string key, bool defaultValue = false)
		{
			return Preferences.Get(key, defaultValue);
		}

		/// <summary>
		/// Save value into persistent storage.
		/// </summary>
		public void Save(string key, object value)
		{
			// Primitive types use the native preference types, so they must be read back with a
			// matching typed getter; all other types are stored as indented JSON.
			switch (value)
			{
				case bool boolValue:
				{
					Preferences.Set(key, boolValue);
					break;
				}

				case string stringValue:
				{
					Preferences.Set(key, stringValue);
					break;
				}

				case int intValue:
				{
					Preferences.Set(key, intValue);
					break;
				}

				case float floatValue:
				{
					Preferences.Set(key, floatValue);
					break;
				}

				case double doubleValue:
				{
					Preferences.Set(key, doubleValue);
					break;
				}

				default:
				{
					Preferences.Set(key, JsonConvert.SerializeObject(value, Formatting.Indented));
					break;
				}
			}
		}

		/// <summary>
		/// Remove value from persistent storage.
		/// </summary>
		public void Remove(string key)
		{
			Preferences.Remove(key);
		}

		/// <summary>
		/// Get task of value from persistent storage for security data.
		/// </summary>
		public Task<string> GetSecure(string key)
		{
			return SecureStorage.GetAsync(key);
		}

		public async Task<T> GetSecure<T>(string key) where T : new()
		{
			var json = await SecureStorage.GetAsync(key);
			// A missing key gives default(T), which is null for reference types even though T has
			// a parameterless constructor.
			return json == null ? default : JsonConvert.DeserializeObject<T>(json);
		}

		/// <summary>
		/// Task to save value into persistent storage for security data.
		/// </summary>
		public async Task SaveSecure(string key, string value)
		{
			await SecureStorage.SetAsync(key, value);
		}

		public async Task SaveSecure(string key, object value)
		{
			var json = JsonConvert.SerializeObject(value, Formatting.Indented);
			await SecureStorage.SetAsync(key, json);
		}

		/// <summary>
		/// Remove value from secure storage.
		/// </summary>
		public bool RemoveSecure(string key)
		{
			return SecureStorage.Remove(key);
		}
	}
}
