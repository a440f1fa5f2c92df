// Stand-in server: the catalogue read from catalogue.json (website collections, models, manuals;
// CALVALIX option lists with the figures the heat loss needs, collections, product families with
// their articles, colours, connections and accessories).
using System.Text.Json;

namespace IxdeNor.StandInServer
{
    public class Catalogue
    {
        public WebsiteCatalogue Website { get; set; }
        public CalvalixCatalogue Calvalix { get; set; }

        public static Catalogue Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
            return JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(path), options);
        }
    }

    public class WebsiteCatalogue
    {
        public List<WebCategory> Categories { get; set; }
        public List<WebCollection> Collections { get; set; }
        public List<WebModel> Models { get; set; }
        public List<WebManual> Manuals { get; set; }
    }

    public class WebCategory
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class WebCollection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Subtitle { get; set; }
        public string Image { get; set; }
        public bool DarkImage { get; set; }
        public List<string> Categories { get; set; }
        public List<string> Models { get; set; }
    }

    public class WebModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Subtitle { get; set; }
        public string Image { get; set; }
        public List<WebDimension> Dimensions { get; set; }
        public List<int> Manuals { get; set; }
        public List<WebDiagram> ConnectionDiagrams { get; set; }
    }

    public class WebDimension
    {
        public string Id { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int? Depth { get; set; }
        public bool HasArModel { get; set; }
    }

    public class WebDiagram
    {
        public int Id { get; set; }
        public string Image { get; set; }
    }

    public class WebManual
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string File { get; set; }
        public long FileSize { get; set; }
        public long UpdatedAt { get; set; }
    }

    public class CalvalixCatalogue
    {
        public List<Option> Countries { get; set; }
        /// <summary>Thermal resistance (m²K/W) of each element without insulation, surfaces included.</summary>
        public Dictionary<string, double> BaseResistance { get; set; }
        public List<Option> Insulation { get; set; }
        /// <summary>Share of a window's area taken by its frame.</summary>
        public double FrameShare { get; set; }
        public List<Option> WindowsFrame { get; set; }
        public List<Option> WindowsGlass { get; set; }
        public List<Option> Ventilation { get; set; }
        public List<Option> HeatingRegime { get; set; }
        public List<Option> RoomType { get; set; }
        public List<Option> AboveRoom { get; set; }
        public List<Option> BelowRoom { get; set; }
        public List<ColourDef> Colors { get; set; }
        public List<ConnectionDef> Connections { get; set; }
        public List<CollectionDef> Collections { get; set; }
        public List<FamilyDef> Families { get; set; }
    }

    /// <summary>
    /// One entry of an option list ({key, value} to the app) with the figures behind it; each list
    /// uses only its own fields.
    /// </summary>
    public class Option
    {
        public int Key { get; set; }
        public string Value { get; set; }
        public List<Option> Regions { get; set; }
        public string Market { get; set; }
        public double DesignTemp { get; set; }
        /// <summary>Insulation presets: [thickness cm, lambda W/mK] per element.</summary>
        public double[] Wall { get; set; }
        public double[] Vbg { get; set; }
        public double[] Vbk { get; set; }
        public double[] Roof { get; set; }
        public double Uf { get; set; }
        public double Ug { get; set; }
        /// <summary>Air changes per hour.</summary>
        public double Ach { get; set; }
        public int Departure { get; set; }
        public int Return { get; set; }
        public double IndoorTemp { get; set; }
        /// <summary>Rooms above/below: the element between (roof, vbg, vbk or none) and its temperature factor.</summary>
        public string Element { get; set; }
        public double B { get; set; }
    }

    public class ColourDef
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }

    public class AccessoryDef
    {
        public string Description { get; set; }
        public string ArticleNumber { get; set; }
    }

    public class ConnectionDef
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public List<AccessoryDef> Accessories { get; set; }
    }

    public class CollectionDef
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }

    public class ArticleDef
    {
        public string Code { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        /// <summary>Nominal output in W at 75/65 °C and 20 °C (excess temperature 50 K).</summary>
        public int Power { get; set; }
        public string Ean { get; set; }
        public double Weight { get; set; }
    }

    public class FamilyDef
    {
        public int Id { get; set; }
        public int Collection { get; set; }
        public string FamilyCode { get; set; }
        public int Brand { get; set; }
        public string BrandCode { get; set; }
        public string Name { get; set; }
        /// <summary>h (horizontal) or v (vertical).</summary>
        public string Positioning { get; set; }
        /// <summary>w (water), e (electric) or m (mixed).</summary>
        public string Type { get; set; }
        /// <summary>Radiator exponent n: output = nominal x (excess temperature / 50)^n.</summary>
        public double Exponent { get; set; }
        public int Depth { get; set; }
        public int PackageMargin { get; set; }
        public List<string> Markets { get; set; }
        public string Image { get; set; }
        public List<string> Colors { get; set; }
        public List<string> Connections { get; set; }
        public List<AccessoryDef> Accessories { get; set; }
        public List<ArticleDef> Articles { get; set; }
    }
}
