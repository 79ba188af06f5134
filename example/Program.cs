using System;
using System.Collections.Generic;
using System.Reflection;
using sollatix.cslib;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Services.Store;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Maps;

namespace sollatix.cslib.Example
{
    /// <summary>
    /// Does the host app's part and runs every job of the library, printing what comes back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The Windows host answers "..., Windows, ContentType=WindowsRuntime"; here the stand-in does.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                return new AssemblyName(args.Name).Name == "Windows" ? typeof(Point).Assembly : null;
            };

            string date = "2026-12-13 14:30";
            Console.WriteLine("ParseDateToFileTime(\"" + date + "\"): " + AdditionalFunctions.ParseDateToFileTime(date));
            Console.WriteLine("ParseDateToHour(\"" + date + "\"): " + AdditionalFunctions.ParseDateToHour(date));

            LocationTools.CreateMapControl("example-map-token");
            // The tests show each icon inserted at the index given, so Zurich is listed before
            // Geneva.
            LocationTools.AppendMapIcon(0, new Geopoint(new BasicGeoposition { Latitude = 47.3769, Longitude = 8.5417 }), "Zurich");
            LocationTools.AppendMapIcon(1, new Geopoint(new BasicGeoposition { Latitude = 46.2044, Longitude = 6.1432 }), "Geneva");
            LocationTools.SetMapHorizontalAlignment(HorizontalAlignment.Center);
            // The property is named by a string; the tests show that an unknown name is ignored.
            LocationTools.SetMapSize("Width", 640);
            LocationTools.SetMapSize("Height", 480);

            MapControl map = (MapControl)LocationTools.GetMapControl();
            Console.WriteLine("map token: " + map.MapServiceToken);
            foreach (MapIcon icon in map.MapElements)
            {
                Console.WriteLine("map icon: " + icon.Title + " at " + icon.Location.Position.Latitude + ", " + icon.Location.Position.Longitude);
            }
            Console.WriteLine("map alignment: " + map.HorizontalAlignment + ", size: " + map.Width + " x " + map.Height);

            StoreContext store = StoreContext.GetDefault();
            store.Catalog.Add(Subscription("premium.monthly", "Premium monthly", "en-US", "USD", "$4.99"));
            store.Catalog.Add(Subscription("premium.yearly", "Premium jährlich", "de-DE", "EUR", "39,99 €"));
            InAppPurchaseManager.CreateStoreContext();

            InAppPurchaseManager.SyncSubscriptionsInfo();
            foreach (KeyValuePair<string, object> entry in ApplicationData.Current.LocalSettings.Values)
            {
                Console.WriteLine("LocalSettings[" + entry.Key + "]: " + entry.Value);
            }

            IAsyncInfo purchase = InAppPurchaseManager.BuySubscriptionAsync("premium.monthly");
            while (purchase.Status == AsyncStatus.Started)
            {
            }
            Console.WriteLine("GetStorePurchaseResult: " + InAppPurchaseManager.GetStorePurchaseResult(purchase));

            // Nothing in this run adds a licence, so the tests expect an empty string here.
            string licence = InAppPurchaseManager.GetSubscriptionLicence("premium.monthly");
            Console.WriteLine("GetSubscriptionLicence: \"" + licence + "\"");
            Console.WriteLine("ValidateSubscriptionLicence: " + InAppPurchaseManager.ValidateSubscriptionLicence(licence));
        }

        /// <summary>
        /// Durable with one subscription SKU, which the tests show is what SyncSubscriptionsInfo
        /// needs before it writes an entry for a product.
        /// </summary>
        private static StoreProduct Subscription(string token, string title, string language, string currencyCode, string formattedPrice)
        {
            StorePrice price = new StorePrice { CurrencyCode = currencyCode, FormattedPrice = formattedPrice };
            StoreSku sku = new StoreSku { Title = title, Description = title + " subscription", Language = language, IsSubscription = true, Price = price };
            return new StoreProduct { ProductKind = "Durable", InAppOfferToken = token, Skus = new List<StoreSku> { sku } };
        }
    }
}
