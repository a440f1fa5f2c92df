/*
 * Models a selectable collection with an id, a name, an image path, a family count and a selection
 * flag. It can be read from JSON or built directly through the constructor.
 */
using Newtonsoft.Json;

namespace IxdeNor.Models.CALVALIX
{
    public class Collection
    {
        public Collection()
        {
        }

        public Collection(int _id, string _name, string _imagePath, int _familyAmount, bool selected = false)
        {
            Id = _id;
            Name = _name;
            ImagePath = _imagePath;
            FamilyAmount = _familyAmount;
            Selected = selected;
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image_path")]
        public string ImagePath { get; set; }

        [JsonProperty("family_amount")]
        public int FamilyAmount { get; set; }

        [JsonProperty("selected")]
        public bool Selected { get; set; }

        /// <summary>
        /// Copies each field into a new instance, so toggling Selected on the copy leaves the
        /// original unchanged. The strings are shared, which is harmless because they are
        /// immutable.
        /// </summary>
        public Collection Clone()
        {
            return new Collection { Id = this.Id, Name = this.Name, ImagePath = this.ImagePath, FamilyAmount = this.FamilyAmount, Selected = this.Selected };
        }
    }
}
