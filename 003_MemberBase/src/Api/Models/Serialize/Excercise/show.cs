/*
 * Maps one exercise from JSON, including nested loop and preview video objects and a kind enum,
 * and adds a computed Duration that SQLite does not store. Duration uses the full set of timing
 * fields only when the kind is Tabata, and reports Work alone for every other kind. Kind values
 * carry the EnumMember strings as their wire names whenever enums are serialized as strings.
 */
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Serialize.Excercise
{
    public class Show
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Deserialized from the kind key; the Duration getter branches on this value.
        /// </summary>
        [JsonProperty("kind")]
        public KindEnum Kind { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        /// <summary>
        /// Binds the singular "note" key, separate from Notes on "notes", so the two keys fill
        /// independent properties.
        /// </summary>
        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Cycles, Sessions, Prepare, Work and Rest are non-nullable and feed Duration, so a key
        /// missing from the JSON reads as zero and shrinks the computed Tabata total.
        /// </summary>
        [JsonProperty("cycles")]
        public long Cycles { get; set; }

        [JsonProperty("sessions")]
        public long Sessions { get; set; }

        [JsonProperty("prepare")]
        public long Prepare { get; set; }

        [JsonProperty("work")]
        public long Work { get; set; }

        [JsonProperty("kcals")]
        public long? Kcals { get; set; }

        [JsonProperty("rest")]
        public long Rest { get; set; }

        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// Taken as sent; the Duration getter below neither reads nor updates it.
        /// </summary>
        [JsonProperty("total_time")]
        public long TotalTime { get; set; }

        [JsonProperty("section_title")]
        public string SectionTitle { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("sub_title")]
        public string SubTitle { get; set; }

        [JsonProperty("loop_video")]
        public LoopVideoHash LoopVideo { get; set; }

        [JsonProperty("preview_video")]
        public PreviewVideoHash PreviewVideo { get; set; }

        [JsonProperty("prepare_audio_file_url")]
        public string PrepareAudioFileUrl { get; set; }

        [JsonProperty("work_audio_file_url")]
        public string WorkAudioFileUrl { get; set; }

        [JsonProperty("rest_audio_file_url")]
        public string RestAudioFileUrl { get; set; }


        /// <summary>
        /// SQLite ignores this property, so a table stores only the raw timing fields and the value
        /// is recomputed on every read. It has no JsonIgnore, so Newtonsoft.Json still writes it on
        /// output.
        /// </summary>
        [SQLite.Ignore]
        public long Duration
        {
            get
            {
                if(Kind == KindEnum.Tabata)
                {
                    // Each cycle is one work phase plus one rest phase, and preparation happens
                    // once per session: Prepare 10, Work 20, Rest 10, Cycles 8 and Sessions 2 give
                    // (10 + 30 * 8) * 2 = 500.
                    return (Prepare + (Work + Rest) * Cycles) * Sessions;
                }

                // Time, Sets/Reps and None fall through here and ignore cycles, sessions,
                // preparation and rest.
                return Work;
            }
        }

        /// <summary>
        /// LoopVideoHash and PreviewVideoHash declare the same fields but are separate types, so
        /// changing one does not change the other.
        /// </summary>
        public class LoopVideoHash
        {
            [JsonProperty("player_url")]
            public string PlayerUrl { get; set; }
            [JsonProperty("file_url")]
            public string FileUrl { get; set; }
            [JsonProperty("sub_title")]
            public string SubTitle { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("kind")]
            public string Kind { get; set; }
            [JsonProperty("url")]
            public string Url { get; set; }
        }

        public class PreviewVideoHash
        {
            [JsonProperty("player_url")]
            public string PlayerUrl { get; set; }
            [JsonProperty("file_url")]
            public string FileUrl { get; set; }
            [JsonProperty("sub_title")]
            public string SubTitle { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("kind")]
            public string Kind { get; set; }
            [JsonProperty("url")]
            public string Url { get; set; }
        }

        /// <summary>
        /// The EnumMember values are the wire strings with their case as written: "none" is lower
        /// case while the others are capitalized, and Sets_Reps stands for "Sets/Reps".
        /// </summary>
        public enum KindEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "none")]
            None,
            [System.Runtime.Serialization.EnumMember(Value = "Tabata")]
            Tabata, 
            [System.Runtime.Serialization.EnumMember(Value = "Time")]
            Time, 
            [System.Runtime.Serialization.EnumMember(Value = "Sets/Reps")]
            Sets_Reps, 
        }
    }
}
