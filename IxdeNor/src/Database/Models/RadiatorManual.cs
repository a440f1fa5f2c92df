using Newtonsoft.Json;
using SQLite;

namespace IxdeNor.Database.Models
{
    public class RadiatorManual
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Where the file is downloaded from.
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// In bytes.
        /// </summary>
        [JsonProperty("fileSize")]
        public long FileSize { get; set; }

        /// <summary>
        /// Unix time in seconds of the file's last change on the website.
        /// </summary>
        [JsonProperty("updatedAt")]
        public long UpdatedAt { get; set; }

        /// <summary>
        /// Unix time in seconds of the download on this device; null until downloaded. A value
        /// below UpdatedAt means a newer file exists.
        /// </summary>
        [JsonIgnore]
        public long? DownloadedAt { get; set; }
    }
}
