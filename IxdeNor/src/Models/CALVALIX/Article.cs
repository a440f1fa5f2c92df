/*
 * Represents one row of an article list: either a real article read from JSON, or a header row
 * built with useAsHeader, where -1 in Height, Width and Power marks the header. The display
 * properties switch on Height. A header gets column titles and bold fonts, and an article gets
 * values with units and regular fonts. Tapping runs TappedCommand, which raises OnSelectedArticle
 * only for article rows.
 */
using Newtonsoft.Json;
using System.Windows.Input;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Resources.CALVALIX;

namespace IxdeNor.Models.CALVALIX
{
    public class Article
    {
        public delegate void SelectedArticleHandler(Article article);

        public event SelectedArticleHandler OnSelectedArticle;

        private Command tappedCommand;

        public Article()
        {
            tappedCommand = new Command(TappedCell);
        }

        public Article(bool useAsHeader)
        {
            tappedCommand = new Command(TappedCell);

            if (useAsHeader)
            {
                this.Height = -1;
                this.Width = -1;
                this.Power = -1;
            }
        }

        public void SetArticleHandler(SelectedArticleHandler _onSelectedArticle)
        {
            if (_onSelectedArticle != null)
            {
                // Removing the handler before adding it keeps it from being subscribed twice when
                // this is called repeatedly. A null handler is ignored.
                this.OnSelectedArticle -= _onSelectedArticle;
                this.OnSelectedArticle += _onSelectedArticle;
            }
        }

        [JsonProperty("brand")]
        public int Brand { get; set; }

        [JsonProperty("product_family")]
        public int ProductFamily { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("power")]
        public int Power { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonIgnore]
        public ICommand TappedCommand { get => tappedCommand; }

        [JsonIgnore]
        public string HeightValue { get => (this.Height == -1) ? CALVALIXResources.DimensionsHeight : $"{this.Height} {CALVALIXResources.MM}"; }

        /// <summary>
        /// Every display property tests Height to detect a header, so an article read with a height
        /// of -1 would also render as a header.
        /// </summary>
        [JsonIgnore]
        public string WidthValue { get => (this.Height == -1) ? CALVALIXResources.DimensionsWidth : $"{this.Width} {CALVALIXResources.MM}"; }

        [JsonIgnore]
        public string PowerValue { get => (this.Height == -1) ? CALVALIXResources.DimensionsPower : $"{this.Power} {CALVALIXResources.Watt}"; }

        [JsonIgnore]
        public Color ContentBackgroundColor { get => Colors.ContentBackgroundColor; }

        [JsonIgnore]
        public bool ArrowIsVisible { get => (this.Height != -1); }

        /// <summary>
        /// The font depends on both row kind and platform. For example, a header on Android gets
        /// BoldFontAndroid, and an article row on iOS gets RegularFontiOS.
        /// </summary>
        [JsonIgnore]
        public string ContentValueFontFamily { get => (this.Height == -1) ? (Device.RuntimePlatform == Device.Android ? Constants.BoldFontAndroid : Constants.BoldFontiOS) : (Device.RuntimePlatform == Device.Android ? Constants.RegularFontAndroid : Constants.RegularFontiOS); }

        public void TappedCell()
        {
            if (this.Height != -1)
            {
                OnSelectedArticle?.Invoke(this);
            }
        }

        public Color UpperLineColor { get => Colors.LightLineColor; }
    }
}
