/*
 * Models a radiator catalog read from JSON. Collections and models each extend a basics type
 * carrying id, name and image. A collection adds a subtitle, a dark image flag and model
 * summaries, and a full model adds a subtitle, a dealer locator link and a list of dimensions.
 * Filters and categories carry an id, a name and a Current flag that is kept out of JSON. Every
 * type here except Manuals compares and hashes by Id alone, so items with equal Ids but different
 * names count as equal in lists and sets. ToString returns the name, or the size for a dimension.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using IxdeNor.Database.Models;

namespace IxdeNor.Models
{
    public class Manuals
    {
        [JsonProperty("radiators")]
        public List<IxdeNor.Database.Models.RadiatorCollection> RadiatorCollections
        {
            get;
            set;
        }
    }

    public class RadiatorCollection : RadiatorCollectionBasics
    {
        [JsonProperty("darkImage")]
        public bool DarkImage
        {
            get;
            private set;
        }

        [JsonProperty("subtitle")]
        public string SubTitle
        {
            get;
            private set;
        }

        [JsonProperty("models")]
        public List<RadiatorModelBasics> Models
        {
            get;
            private set;
        }

        /// <summary>
        /// Passes id, name and imageUrl to the base and stores the rest. The models list is kept by
        /// reference, not copied.
        /// </summary>
        public RadiatorCollection(string id, string name, string imageUrl, bool darkImage, string subTitle, List<RadiatorModelBasics> models) : base(id, name, imageUrl)
        {
            DarkImage = darkImage;
            SubTitle = subTitle;
            Models = models;
        }
    }

    public class RadiatorCollectionBasics
    {
        [JsonProperty("id")]
        public string Id
        {
            get;
            private set;
        }

        [JsonProperty("name")]
        public string Name
        {
            get;
            private set;
        }

        [JsonProperty("image")]
        public string ImageUrl
        {
            get;
            private set;
        }

        public RadiatorCollectionBasics(string id, string name, string imageUrl)
        {
            Id = id;
            Name = name;
            ImageUrl = imageUrl;
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var collectionBasics = obj as RadiatorCollectionBasics;

            // Equality rests only on Id. The as cast gives null for null or for other types, so
            // those compare unequal. Subclasses inherit this, so a RadiatorCollection equals a
            // plain RadiatorCollectionBasics with the same Id.
            return (collectionBasics != null) && (this.Id == collectionBasics.Id);
        }

        public override int GetHashCode()
        {
            // Hashes the Id with the default string comparer plus a fixed offset. A null Id hashes
            // to 0 plus that offset, which keeps the hash in step with the Id-only Equals.
            return 2108858624 + EqualityComparer<string>.Default.GetHashCode(Id);
        }
    }

    public class RadiatorCollectionCategory : RadiatorCollectionFilter
    {
        /// <summary>
        /// A category is a filter whose Current flag always starts as false.
        /// </summary>
        public RadiatorCollectionCategory(string id, string name) : base(id, name, false)
        {
        }
    }

    public class RadiatorCollectionFilter
    {
        [JsonProperty("id")]
        public string Id
        {
            get;
            private set;
        }

        [JsonProperty("name")]
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Current is a view-side flag excluded from JSON. It is the only public property here with
        /// a public setter, and it plays no part in equality.
        /// </summary>
        [JsonIgnore]
        public bool Current
        {
            get;
            set;
        }

        public RadiatorCollectionFilter(string id, string name, bool current)
        {
            Id = id;
            Name = name;
            Current = current;
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var collectionFilter = obj as RadiatorCollectionFilter;

            return (collectionFilter != null) && (this.Id == collectionFilter.Id);
        }

        public override int GetHashCode()
        {
            return 2108858624 + EqualityComparer<string>.Default.GetHashCode(Id);
        }
    }

    public class RadiatorModel : RadiatorModelBasics
    {
        [JsonProperty("subtitle")]
        public string SubTitle
        {
            get;
            private set;
        }

        [JsonProperty("dealerLocatorLink")]
        public string DealerLocatorUrl
        {
            get;
            private set;
        }

        [JsonProperty("dimensions")]
        public List<RadiatorModelDimension> Dimensions
        {
            get;
            private set;
        }

        /// <summary>
        /// Equality is inherited from RadiatorModelBasics, so a full model and a summary with the
        /// same Id compare equal.
        /// </summary>
        public RadiatorModel(string id, string name, string imageUrl, string subTitle, string dealerLocatorUrl, List<RadiatorModelDimension> dimensions) : base(id, name, imageUrl)
        {
            SubTitle = subTitle;
            DealerLocatorUrl = dealerLocatorUrl;
            Dimensions = dimensions;
        }
    }

    public class RadiatorModelBasics
    {
        [JsonProperty("id")]
        public string Id
        {
            get;
            private set;
        }

        [JsonProperty("name")]
        public string Name
        {
            get;
            private set;
        }

        [JsonProperty("image")]
        public string ImageUrl
        {
            get;
            private set;
        }

        public RadiatorModelBasics(string id, string name, string imageUrl)
        {
            Id = id;
            Name = name;
            ImageUrl = imageUrl;
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var modelBasics = obj as RadiatorModelBasics;

            return (modelBasics != null) && (this.Id == modelBasics.Id);
        }

        public override int GetHashCode()
        {
            return 2108858624 + EqualityComparer<string>.Default.GetHashCode(Id);
        }
    }

    public class RadiatorModelDimension
    {
        [JsonProperty("id")]
        public string Id
        {
            get;
            private set;
        }

        [JsonProperty("width")]
        public int Width
        {
            get;
            private set;
        }

        [JsonProperty("height")]
        public int Height
        {
            get;
            private set;
        }

        /// <summary>
        /// Depth is nullable. When it is null, ToString prints an empty third part: width 600,
        /// height 1800 and no depth give "600 x 1800 x ".
        /// </summary>
        [JsonProperty("depth")]
        public int? Depth
        {
            get;
            private set;
        }

        [JsonProperty("hasArModel")]
        public bool AvailableInAr
        {
            get;
            private set;
        }

        public RadiatorModelDimension(string id, int width, int height, int? depth, bool availableInAr)
        {
            Id = id;
            Width = width;
            Height = height;
            Depth = depth;
            AvailableInAr = availableInAr;
        }

        public override string ToString()
        {
            return string.Format("{0} x {1} x {2}", Width, Height, Depth);
        }

        public override bool Equals(object obj)
        {
            var modelDimension = obj as RadiatorModelDimension;

            // Two dimensions with the same Id are equal even if their sizes or AR availability
            // differ.
            return (modelDimension != null) && (this.Id == modelDimension.Id);
        }

        public override int GetHashCode()
        {
            return 2108858624 + EqualityComparer<string>.Default.GetHashCode(Id);
        }
    }
}
