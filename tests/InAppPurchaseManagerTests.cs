using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Windows.Foundation;
using Windows.Services.Store;
using Windows.Storage;
using Xunit;

namespace sollatix.cslib.Tests
{
    /// <summary>
    /// The store context and LocalSettings live once per process, so each test lists the same
    /// catalog afresh, with no licence and no settings.
    /// </summary>
    public class InAppPurchaseManagerTests
    {
        /// <summary>
        /// GetDefault always gives the same instance, so what is cleared and added here is exactly
        /// what the library's store calls see.
        /// </summary>
        private readonly StoreContext store = StoreContext.GetDefault();

        public InAppPurchaseManagerTests()
        {
            store.Catalog.Clear();
            store.AddOnLicenses.Clear();
            ApplicationData.Current.LocalSettings.Values.Clear();

            // Each product covers one case. Monthly and trial are Durable subscriptions, lifetime
            // is Durable but no subscription, and coins has a subscription SKU but is Consumable,
            // so only monthly and trial should get entries.
            store.Catalog.Add(Product("Durable", "monthly", Sku("Monatlich", true, "de-DE", "EUR", "3,99 €")));
            // "free" holds no number, and the trial entry is expected to hold price 0.
            store.Catalog.Add(Product("Durable", "trial", Sku("Trial", true, "en-US", "USD", "free")));
            store.Catalog.Add(Product("Durable", "lifetime", Sku("Lifetime", false, "en-US", "USD", "$49.99")));
            store.Catalog.Add(Product("Consumable", "coins", Sku("Coins", true, "en-US", "USD", "$0.99")));
            InAppPurchaseManager.CreateStoreContext();
        }

        private static StoreProduct Product(string kind, string token, StoreSku sku)
        {
            return new StoreProduct { ProductKind = kind, InAppOfferToken = token, Skus = new List<StoreSku> { sku } };
        }

        private static StoreSku Sku(string title, bool isSubscription, string language, string currencyCode, string formattedPrice)
        {
            StorePrice price = new StorePrice { CurrencyCode = currencyCode, FormattedPrice = formattedPrice };
            return new StoreSku { Title = title, Description = title + " plan", IsSubscription = isSubscription, Language = language, Price = price };
        }

        /// <summary>
        /// Each setting holds JSON text; a missing key throws KeyNotFoundException, and a value
        /// that is no string throws InvalidCastException.
        /// </summary>
        private static JsonElement Entry(string key)
        {
            return JsonDocument.Parse((string)ApplicationData.Current.LocalSettings.Values[key]).RootElement;
        }

        private void AddLicence(string token, string extendedJsonData)
        {
            store.AddOnLicenses.Add(new StoreLicense { InAppOfferToken = token, IsActive = true, ExtendedJsonData = extendedJsonData });
        }

        [Fact]
        public void SyncSubscriptionsInfoWritesOneEntryPerDurableSubscription()
        {
            InAppPurchaseManager.SyncSubscriptionsInfo();

            // Sorted because the dictionary keeps no order the test could rely on.
            Assert.Equal(new[] { "monthly", "trial" }, ApplicationData.Current.LocalSettings.Values.Keys.OrderBy(key => key));
            JsonElement monthly = Entry("monthly");
            Assert.Equal("monthly", monthly.GetProperty("product_id").GetString());
            Assert.Equal("Monatlich", monthly.GetProperty("title").GetString());
            Assert.Equal("Monatlich plan", monthly.GetProperty("description").GetString());
            // Under de-DE, "3,99 €" reads as 3.99, since the comma is the decimal separator and €
            // is the currency symbol.
            Assert.Equal(3.99, monthly.GetProperty("price").GetDouble());
            Assert.Equal("EUR", monthly.GetProperty("currency").GetString());
            Assert.False(monthly.GetProperty("owned").GetBoolean());
            Assert.False(monthly.GetProperty("is_consumable").GetBoolean());
            Assert.Equal("", monthly.GetProperty("transaction_id").GetString());
            Assert.True(monthly.GetProperty("is_subscription").GetBoolean());
            Assert.Equal(0, Entry("trial").GetProperty("price").GetDouble());
        }

        [Fact]
        public void SyncSubscriptionsInfoMarksALicensedSubscriptionOwned()
        {
            AddLicence("monthly", "{\"licence\":1}");
            InAppPurchaseManager.SyncSubscriptionsInfo();

            Assert.True(Entry("monthly").GetProperty("owned").GetBoolean());
            Assert.False(Entry("trial").GetProperty("owned").GetBoolean());
        }

        [Fact]
        public void BuySubscriptionEndsNotPurchasedAndAnUnknownTokenGivesNull()
        {
            IAsyncInfo purchase = InAppPurchaseManager.BuySubscriptionAsync("monthly");
            while (purchase.Status == AsyncStatus.Started)
            {
            }

            Assert.Equal((int)StorePurchaseStatus.NotPurchased, InAppPurchaseManager.GetStorePurchaseResult(purchase));
            // An unknown token gives null rather than an operation.
            Assert.Null(InAppPurchaseManager.BuySubscriptionAsync("unknown"));
        }

        [Fact]
        public void GetsAndValidatesOnlyTheAddedLicence()
        {
            Assert.Equal("", InAppPurchaseManager.GetSubscriptionLicence("monthly"));
            AddLicence("monthly", "{\"licence\":1}");

            Assert.Equal("{\"licence\":1}", InAppPurchaseManager.GetSubscriptionLicence("monthly"));
            Assert.Equal("", InAppPurchaseManager.GetSubscriptionLicence("unknown"));
            // Validation is expected to pass only for the exact text of the licence that exists,
            // so {"licence":2} fails.
            Assert.True(InAppPurchaseManager.ValidateSubscriptionLicence("{\"licence\":1}"));
            Assert.False(InAppPurchaseManager.ValidateSubscriptionLicence("{\"licence\":2}"));
        }
    }
}
