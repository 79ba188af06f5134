/*
 * Uses the Windows.Services.Store API only through reflection, resolving its types by name at run
 * time, to list subscription add-ons, buy them and check their licences. CreateStoreContext must
 * run first because it caches the default StoreContext in _storeContext, and every other store
 * call reads that field. GetStoreProductsList and GetStoreLicenseList spin until their store
 * operation leaves the Started state, then return the values of a result dictionary, or null on
 * any failure. SyncSubscriptionsInfo joins the two lists by InAppOfferToken and writes one JSON
 * record per subscription into local settings, and the purchase and licence methods reuse the same
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Data.Json;
using System.Reflection;
using System.Runtime.CompilerServices;
using Windows.Foundation.Collections;
using Windows.Globalization.NumberFormatting;
using Windows.Storage;

namespace sollatix.cslib
{
    public sealed class InAppPurchaseManager
    {
        /// <summary>
        /// Cached default StoreContext, held as object because its type is resolved by reflection;
        /// it stays null until CreateStoreContext succeeds.
        /// </summary>
        private static object _storeContext;
        /// <summary>
        /// Returns the cached context and creates it on the first call through the static
        /// StoreContext.GetDefault. If the type can't be resolved or the call throws, the exception
        /// is swallowed and null is returned, so the next call tries again.
        /// </summary>
        public static object CreateStoreContext()
        {
            if (_storeContext == null)
            {
                try
                {
                    // Type.GetType returns null rather than throwing when this WinRT type is not
                    // available on the system.
                    Type typeStoreContext = Type.GetType("Windows.Services.Store.StoreContext, Windows, ContentType=WindowsRuntime");

                    if (typeStoreContext != null)
                    {
                        _storeContext = typeStoreContext.GetRuntimeMethod("GetDefault", new Type[] { }).Invoke(null, new object[] { });
                    }
                }
                catch (Exception ex)
                {
                }
            }

            return _storeContext;
        }
        /// <summary>
        /// Queries the store for the app's durable add-ons and returns the StoreProduct values of
        /// the result dictionary. It returns null when the operation did not complete, reported an
        /// ExtendedError, had no products or threw. With a null _storeContext the first call throws
        /// and null comes back.
        /// </summary>
        private static IEnumerable GetStoreProductsList()
        {
            // Specify the kinds of add-ons to retrieve.
            List<String> filterList = new List<String> { "Durable" };

            try
            {
                // The method is looked up with an IEnumerable<string> parameter, so the
                // List<string> filter matches its signature.
                IAsyncInfo queryOperation = (IAsyncInfo)_storeContext.GetType().GetRuntimeMethod("GetAssociatedStoreProductsAsync", new Type[] { typeof(IEnumerable<string>) }).Invoke(_storeContext, new object[] { filterList });

                while (queryOperation.Status == AsyncStatus.Started) { };

                // A Canceled or Error status falls through to return null.
                if (queryOperation.Status == AsyncStatus.Completed)
                {
                    Type typeStoreProductQueryResult = Type.GetType("Windows.Services.Store.StoreProductQueryResult, Windows, ContentType=WindowsRuntime");

                    // GetResults is invoked through the closed generic
                    // IAsyncOperation<StoreProductQueryResult> interface because the result type
                    // is only known at run time.
                    MethodInfo methodGetResults = typeof(IAsyncOperation<>).MakeGenericType(new Type[] { typeStoreProductQueryResult }).GetRuntimeMethod("GetResults", new Type[] { });
                    var resultProductsQueryResult = methodGetResults.Invoke(queryOperation, new object[] { });
                    if (resultProductsQueryResult != null)
                    {
                        var extendedError = typeStoreProductQueryResult.GetRuntimeProperty("ExtendedError");
                        var extendedErrorValue = extendedError.GetValue(resultProductsQueryResult);

                        // If there is an extended error, then handle that error.
                        if (extendedErrorValue != null)
                        {
                            // Thrown only to reach the catch below, so a query error yields null
                            // like any other failure.
                            throw new Exception("Error: ExtendedError of StoreProductQueryResult is not null");
                        }

                        var products = typeStoreProductQueryResult.GetRuntimeProperty("Products");
                        var productsValue = products.GetValue(resultProductsQueryResult);

                        if (productsValue != null)
                        {
                            Type typeStoreProduct = Type.GetType("Windows.Services.Store.StoreProduct, Windows, ContentType=WindowsRuntime");
                            // Products is an IReadOnlyDictionary keyed by string; only its Values,
                            // the StoreProduct objects, are returned.
                            return (IEnumerable)typeof(IReadOnlyDictionary<,>).MakeGenericType(new Type[] { typeof(string), typeStoreProduct }).GetRuntimeProperty("Values").GetValue(productsValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Fetches the app licence and returns the StoreLicense values of its AddOnLicenses
        /// dictionary. It follows the same waiting, reflection and null-on-failure rules as
        /// GetStoreProductsList.
        /// </summary>
        private static IEnumerable GetStoreLicenseList()
        {
            try
            {
                IAsyncInfo licenseOperation = (IAsyncInfo)_storeContext.GetType().GetRuntimeMethod("GetAppLicenseAsync", new Type[] { }).Invoke(_storeContext, new object[] { });

                while (licenseOperation.Status == AsyncStatus.Started) { };

                if (licenseOperation.Status == AsyncStatus.Completed)
                {
                    Type typeStoreAppLicense = Type.GetType("Windows.Services.Store.StoreAppLicense, Windows, ContentType=WindowsRuntime");

                    MethodInfo methodGetResults = typeof(IAsyncOperation<>).MakeGenericType(new Type[] { typeStoreAppLicense }).GetRuntimeMethod("GetResults", new Type[] { });
                    var resultStoreAppLicense = methodGetResults.Invoke(licenseOperation, new object[] { });
                    if (resultStoreAppLicense != null)
                    {
                        var addOnLicenses = typeStoreAppLicense.GetRuntimeProperty("AddOnLicenses");
                        var addOnLicensesValue = addOnLicenses.GetValue(resultStoreAppLicense);

                        if (addOnLicensesValue != null)
                        {
                            Type typeStoreLicense = Type.GetType("Windows.Services.Store.StoreLicense, Windows, ContentType=WindowsRuntime");
                            return (IEnumerable)typeof(IReadOnlyDictionary<,>).MakeGenericType(new Type[] { typeof(string), typeStoreLicense }).GetRuntimeProperty("Values").GetValue(addOnLicensesValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Writes one JSON record into LocalSettings for each subscription SKU of the durable
        /// products, keyed by the product's InAppOfferToken. It does nothing if either list is
        /// null. Any exception stops the sync where it occurs, and entries already written stay in
        /// place.
        /// </summary>
        public static void SyncSubscriptionsInfo()
        {
            try
            {
                Type typeStoreProduct = Type.GetType("Windows.Services.Store.StoreProduct, Windows, ContentType=WindowsRuntime");
                Type typeStoreLicense = Type.GetType("Windows.Services.Store.StoreLicense, Windows, ContentType=WindowsRuntime");

                IEnumerable storeProductsList = GetStoreProductsList();
                IEnumerable storeLicenseList = GetStoreLicenseList();

                if (storeProductsList != null && storeLicenseList != null)
                {
                    IPropertySet localSettingsValues = ApplicationData.Current.LocalSettings.Values;

                    Type typeStoreSku = Type.GetType("Windows.Services.Store.StoreSku, Windows, ContentType=WindowsRuntime");
                    Type typeStorePrice = Type.GetType("Windows.Services.Store.StorePrice, Windows, ContentType=WindowsRuntime");

                    // Property handles are resolved once here and reused for every product, SKU
                    // and licence in the loops.
                    var storeSkuPropTitle = typeStoreSku.GetRuntimeProperty("Title");
                    var storeSkuPropIsSubscription = typeStoreSku.GetRuntimeProperty("IsSubscription");
                    var storeSkuPropExtendedJsonData = typeStoreSku.GetRuntimeProperty("ExtendedJsonData");
                    var storeSkuPropPrice = typeStoreSku.GetRuntimeProperty("Price");
                    var storeSkuPropDescription = typeStoreSku.GetRuntimeProperty("Description");
                    var storeSkuPropLanguage = typeStoreSku.GetRuntimeProperty("Language");

                    var storePricePropCurrencyCode = typeStorePrice.GetRuntimeProperty("CurrencyCode");
                    var storePricePropFormattedPrice = typeStorePrice.GetRuntimeProperty("FormattedPrice");

                    var storeProductPropSkus = typeStoreProduct.GetRuntimeProperty("Skus");
                    var storeProductPropExtendedJsonData = typeStoreProduct.GetRuntimeProperty("ExtendedJsonData");

                    var storeLicensePropExtendedJsonData = typeStoreLicense.GetRuntimeProperty("ExtendedJsonData");
                    var storeLicensePropInAppOfferToken = typeStoreLicense.GetRuntimeProperty("InAppOfferToken");
                    var storeLicensePropIsActive = typeStoreLicense.GetRuntimeProperty("IsActive");

                    foreach (var product in storeProductsList)
                    {
                        IEnumerable skus = (IEnumerable)storeProductPropSkus.GetValue(product);

                        foreach (var sku in skus)
                        {
                            var isSubscription = (bool)storeSkuPropIsSubscription.GetValue(sku);
                            // Non-subscription SKUs are skipped, so durable add-ons that are not
                            // subscriptions get no entry.
                            if (isSubscription)
                            {
                                // the LocalSettings Key == Store.InAppOfferToken
                                var key = (string)typeStoreProduct.GetRuntimeProperty("InAppOfferToken").GetValue(product);

                                // Stays false when no licence carries the same token; otherwise it
                                // takes the licence's IsActive, so an inactive matching licence
                                // reads as not owned.
                                bool isOwned = false;
                                string extendedJsonDataLicense = "";

                                foreach (var license in storeLicenseList)
                                {
                                    var insAppOfferToken = (string)storeLicensePropInAppOfferToken.GetValue(license);
                                    // String.Compare with no options is culture-sensitive, and a
                                    // result of 0 means the tokens compare equal.
                                    if (String.Compare(key, insAppOfferToken) == 0)
                                    {
                                        isOwned = (bool)storeLicensePropIsActive.GetValue(license);
                                        extendedJsonDataLicense = (string)storeLicensePropExtendedJsonData.GetValue(license);
                                        break;
                                    }
                                }

                                var title = (string)storeSkuPropTitle.GetValue(sku);
                                var description = (string)storeSkuPropDescription.GetValue(sku);

                                var price = storeSkuPropPrice.GetValue(sku);
                                var currencyCode = (string)storePricePropCurrencyCode.GetValue(price);
                                var formattedPrice = (string)storePricePropFormattedPrice.GetValue(price);

                                var language = (string)storeSkuPropLanguage.GetValue(sku);
                                var listLanguage = new List<string>();
                                listLanguage.Add(language);                              

                                // The formatter uses the SKU's currency code and language with
                                // region "US" to parse the display price back into a number.
                                var currencyFormatter = new CurrencyFormatter(currencyCode, listLanguage, "US");
                                var priceDouble = currencyFormatter.ParseDouble(formattedPrice);
                                // When FormattedPrice can't be parsed, ParseDouble yields null and
                                // the record stores a price of 0.
                                var priceValue = priceDouble.HasValue ? priceDouble.Value : 0;

                                var jsonObject = new JsonObject();
                                jsonObject.SetNamedValue("product_id", JsonValue.CreateStringValue(key));
                                jsonObject.SetNamedValue("title", JsonValue.CreateStringValue(title));
                                jsonObject.SetNamedValue("description", JsonValue.CreateStringValue(description));
                                jsonObject.SetNamedValue("price", JsonValue.CreateNumberValue(priceValue));
                                jsonObject.SetNamedValue("currency", JsonValue.CreateStringValue(currencyCode));
                                jsonObject.SetNamedValue("owned", JsonValue.CreateBooleanValue(isOwned));
                                // These records always describe non-consumable subscriptions with
                                // an empty transaction id.
                                jsonObject.SetNamedValue("is_consumable", JsonValue.CreateBooleanValue(false));
                                jsonObject.SetNamedValue("transaction_id", JsonValue.CreateStringValue(""));
                                jsonObject.SetNamedValue("is_subscription", JsonValue.CreateBooleanValue(true));

                                var valueString = jsonObject.Stringify();
                                // Removing first lets Add succeed when a record for the key
                                // already exists, because Add on an existing key throws.
                                localSettingsValues.Remove(key);
                                localSettingsValues.Add(key, Windows.Foundation.PropertyValue.CreateString(valueString));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Starts a purchase for the durable product whose InAppOfferToken equals subscriptionId in
        /// an ordinal comparison, and returns the running operation. It returns null when no
        /// product matches, when the product list is null, or when anything throws.
        /// </summary>
        public static IAsyncInfo BuySubscriptionAsync(string subscriptionId)
        {
            try
            {
                Type typeStoreProduct = Type.GetType("Windows.Services.Store.StoreProduct, Windows, ContentType=WindowsRuntime");

                IEnumerable storeProductsList = GetStoreProductsList();
                var storePropInAppOfferToken = typeStoreProduct.GetRuntimeProperty("InAppOfferToken");

                if (storeProductsList != null)
                {
                    foreach (var product in storeProductsList)
                    {
                        var value = (string)storePropInAppOfferToken.GetValue(product);
                        if (value.Equals(subscriptionId))
                        {
                            // The returned IAsyncInfo is the store's purchase operation; pass it
                            // to GetStorePurchaseResult once it has completed.
                            return (IAsyncInfo)typeStoreProduct.GetRuntimeMethod("RequestPurchaseAsync", new Type[] { }).Invoke(product, new object[] { });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        /// <summary>
        /// Reads the StorePurchaseResult from a purchase operation, such as the one from
        /// BuySubscriptionAsync, and returns its Status as an int. It returns -1 when ExtendedError
        /// is set or Status is null. Unlike the other methods it has no catch, so failures from
        /// GetResults reach the caller.
        /// </summary>
        public static int GetStorePurchaseResult(IAsyncInfo asyncInfo)
        {
            Type typeStorePurchaseResult = Type.GetType("Windows.Services.Store.StorePurchaseResult, Windows, ContentType=WindowsRuntime");

            var methodGetResults = typeof(IAsyncOperation<>).MakeGenericType(new Type[] { typeStorePurchaseResult }).GetRuntimeMethod("GetResults", new Type[] { });
            var extendedError = typeStorePurchaseResult.GetRuntimeProperty("ExtendedError");
            var getResultsValue = methodGetResults.Invoke(asyncInfo, new object[] { });
            var extendedErrorValue = extendedError.GetValue(getResultsValue);

            if (extendedErrorValue != null)
            {
                return -1;
            }

            var statusProp = typeStorePurchaseResult.GetRuntimeProperty("Status");
            var statusPropValue = statusProp.GetValue(getResultsValue);

            if (statusPropValue == null)
            {
                return -1;
            }

            // The boxed StorePurchaseStatus enum unboxes to int because WinRT enums have a 32-bit
            // signed underlying type.
            return (int)statusPropValue;
        }

        /// <summary>
        /// Returns the ExtendedJsonData of the first add-on licence whose InAppOfferToken compares
        /// equal to subscriptionId. It returns an empty string when none matches, when the licence
        /// list is null, or when a call throws.
        /// </summary>
        public static string GetSubscriptionLicence(string subscriptionId)
        {
            string extendedJsonDataLicense = "";

            try
            {
                Type typeStoreLicense = Type.GetType("Windows.Services.Store.StoreLicense, Windows, ContentType=WindowsRuntime");

                var storeLicensePropExtendedJsonData = typeStoreLicense.GetRuntimeProperty("ExtendedJsonData");
                var storeLicensePropInAppOfferToken = typeStoreLicense.GetRuntimeProperty("InAppOfferToken");

                IEnumerable storeLicenseList = GetStoreLicenseList();

                foreach (var license in storeLicenseList)
                {
                    var insAppOfferToken = (string)storeLicensePropInAppOfferToken.GetValue(license);
                    if (String.Compare(subscriptionId, insAppOfferToken) == 0)
                    {
                        extendedJsonDataLicense = (string)storeLicensePropExtendedJsonData.GetValue(license);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return extendedJsonDataLicense;
        }

        /// <summary>
        /// Returns true only when some current add-on licence has ExtendedJsonData that compares
        /// equal to the given text, such as a value earlier returned by GetSubscriptionLicence. It
        /// returns false when nothing matches or anything fails.
        /// </summary>
        public static bool ValidateSubscriptionLicence(string subscriptionLicence)
        {
            try
            {
                Type typeStoreLicense = Type.GetType("Windows.Services.Store.StoreLicense, Windows, ContentType=WindowsRuntime");

                var storeLicensePropExtendedJsonData = typeStoreLicense.GetRuntimeProperty("ExtendedJsonData");

                IEnumerable storeLicenseList = GetStoreLicenseList();

                foreach (var license in storeLicenseList)
                {
                    var extendedJsonDataLicense = (string)storeLicensePropExtendedJsonData.GetValue(license);
                    if (String.Compare(subscriptionLicence, extendedJsonDataLicense) == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return false;
        }
    }
}
