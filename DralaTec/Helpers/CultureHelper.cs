namespace DralaTec.Helpers
{
    /// <summary>
    /// Splits a culture name such as "en-ES"; LanguageCode is the part before the first '-'
    /// ("en").
    /// </summary>
    public class CultureHelper
    {
        public CultureHelper(string cultureName)
        {
            LanguageCode = cultureName.Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
