// Stand-in for the Windows Runtime's Windows.Globalization.NumberFormatting, handing on to
// System.Globalization.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Windows.Globalization.NumberFormatting
{
    public sealed class CurrencyFormatter
    {
        private readonly NumberFormatInfo numberFormat;

        /// <summary>
        /// Reads prices under the first language's number format, with the currency's symbol as
        /// the geographic region writes it when it pays in that currency, else as the first region
        /// that does, else the currency code itself.
        /// </summary>
        public CurrencyFormatter(string currencyCode, IEnumerable<string> languages, string geographicRegion)
        {
            CultureInfo culture = new CultureInfo(languages.First());
            RegionInfo currencyRegion = new[] { geographicRegion }
                .Concat(CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(specificCulture => specificCulture.Name))
                .Select(regionName => new RegionInfo(regionName))
                .FirstOrDefault(region => region.ISOCurrencySymbol == currencyCode);

            numberFormat = (NumberFormatInfo)culture.NumberFormat.Clone();
            numberFormat.CurrencySymbol = currencyRegion != null ? currencyRegion.CurrencySymbol : currencyCode;
        }

        public double? ParseDouble(string text)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Currency, numberFormat, out value))
            {
                return value;
            }

            return null;
        }
    }
}
