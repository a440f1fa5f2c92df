namespace IxdeNor.Helpers
{
    /// <summary>
    /// A platform locale name taken apart, e.g. "de-CH" gives language code "de".
    /// </summary>
    public class PlatformCulture
    {
        public string LanguageCode { get; }

        public PlatformCulture(string platformCultureString)
        {
            // Android writes "de_CH", .NET "de-CH"; the language is the part before either.
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }
    }
}
