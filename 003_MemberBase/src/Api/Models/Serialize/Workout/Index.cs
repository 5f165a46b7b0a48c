using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Member.Base.Api.Models.Serialize.Workout
{
    /// <summary>
    /// A workout in a list; its timer sounds can be downloaded ahead.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("sub_title")]
        public string SubTitle { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("category_name")]
        public string CategoryName { get; set; }

        [JsonProperty("logo_url")]
        public string LogoUrl { get; set; }

        [JsonProperty("landing_image_url")]
        public string LandingImageUrl { get; set; }

        [JsonProperty("total_time")]
        public long? TotalTime { get; set; }

        [JsonProperty("starred")]
        public bool Starred { get; set; }

        [JsonProperty("item_type")]
        public ItemTypeEnum ItemType { get; set; }

        [JsonProperty("visibility")]
        public VisibilityEnum Visibility { get; set; }

        [JsonProperty("tags")]
        public List<Brasalia.Core.Api.Models.Serialize.Tag.Index> Tags { get; set; }

        /// <summary>
        /// Total time in whole minutes.
        /// </summary>
        [JsonIgnore]
        public long TotalTimeInMins => TotalTime.GetValueOrDefault() / 60;
        
        /// <summary>
        /// Total time in whole minutes, as display text.
        /// </summary>
        [JsonIgnore]
        public string TotalTimeInMinsTimeString => $"{TotalTimeInMins} min";
        
        /// <summary>
        /// True when every sound the workout's timer plays is in the file cache.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ContentDownloaded()
        {
            var downloader = App.Platform.Ioc.Resolver.Resolve<App.Platform.Utils.FileDownloader>();
            var urls = await GetContentUrls();
            return urls.All(url => !string.IsNullOrEmpty(downloader.CheckCachedVersionOfFile(url)));
        }
        
        /// <summary>
        /// Downloads the timer's sounds one by one; progress runs from 0 to 1 and ends at 1.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadContent(Action<double> progress)
        {
            var downloader = App.Platform.Ioc.Resolver.Resolve<App.Platform.Utils.FileDownloader>();
            var urls = await GetContentUrls();
            for (var i = 0; i < urls.Count; i++)
            {
                await downloader.DownloadFile(urls[i]);
                progress?.Invoke((double)(i + 1) / urls.Count);
            }
            if (urls.Count == 0) progress?.Invoke(1);
        }
        
        /// <summary>
        /// The exercises' audio cues, read from the workout's details.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> GetContentUrls()
        {
            var response = await new Member.Base.Api.Controllers.Media.WorkoutsController().ShowAsync(Id);
            return response?.Workout?.Excercises?
                .SelectMany(x => new[] { x.PrepareAudioFileUrl, x.WorkAudioFileUrl, x.RestAudioFileUrl })
                .Where(url => !string.IsNullOrEmpty(url)).Distinct().ToList() ?? new List<string>();
        }

        public enum ItemTypeEnum
        {
            [EnumMember(Value = "timer")]
            Timer,
            [EnumMember(Value = "video")]
            Video,
            [EnumMember(Value = "preview")]
            Preview,
        }

        public enum VisibilityEnum
        {
            [EnumMember(Value = "public")]
            Public,
            [EnumMember(Value = "private")]
            Private,
        }
    }
}
