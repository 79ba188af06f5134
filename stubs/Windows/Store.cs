// Stand-in for the Windows Store (Windows.Services.Store) that sells nothing: it lists the add-ons
// that its caller puts in its catalog, every purchase ends NotPurchased, and the app holds no
// add-on licence unless a test's own call adds one.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace Windows.Services.Store
{
    public sealed class StoreContext
    {
        private static readonly StoreContext defaultContext = new StoreContext();

        private StoreContext()
        {
        }

        /// <summary>
        /// The add-on products that the store lists for this app, as its listing would.
        /// </summary>
        public List<StoreProduct> Catalog { get; } = new List<StoreProduct>();

        /// <summary>
        /// The app's add-on licences: none, unless a test adds one.
        /// </summary>
        public List<StoreLicense> AddOnLicenses { get; } = new List<StoreLicense>();

        public static StoreContext GetDefault()
        {
            return defaultContext;
        }

        /// <summary>
        /// Filters a copy of Catalog taken at call time by kind and keys the result by
        /// InAppOfferToken, where the Windows Store keys Products by each product's Store ID; two
        /// listed products with one token make the operation end in Error.
        /// </summary>
        public IAsyncOperation<StoreProductQueryResult> GetAssociatedStoreProductsAsync(IEnumerable<string> productKinds)
        {
            List<string> kinds = productKinds.ToList();
            List<StoreProduct> catalog = Catalog.ToList();
            return new TaskAsyncOperation<StoreProductQueryResult>(() =>
            {
                return new StoreProductQueryResult(catalog.Where(product => kinds.Contains(product.ProductKind)).ToDictionary(product => product.InAppOfferToken));
            });
        }

        public IAsyncOperation<StoreAppLicense> GetAppLicenseAsync()
        {
            List<StoreLicense> licenses = AddOnLicenses.ToList();
            return new TaskAsyncOperation<StoreAppLicense>(() =>
            {
                return new StoreAppLicense(licenses.ToDictionary(license => license.InAppOfferToken));
            });
        }
    }

    public sealed class StoreProductQueryResult
    {
        internal StoreProductQueryResult(IReadOnlyDictionary<string, StoreProduct> products)
        {
            Products = products;
        }

        public IReadOnlyDictionary<string, StoreProduct> Products { get; }

        public Exception ExtendedError { get; }
    }

    public sealed class StoreAppLicense
    {
        internal StoreAppLicense(IReadOnlyDictionary<string, StoreLicense> addOnLicenses)
        {
            AddOnLicenses = addOnLicenses;
        }

        public IReadOnlyDictionary<string, StoreLicense> AddOnLicenses { get; }
    }

    public sealed class StoreProduct
    {
        public string ProductKind { get; set; }

        public string InAppOfferToken { get; set; }

        public IReadOnlyList<StoreSku> Skus { get; set; }

        /// <summary>
        /// Always ends NotPurchased and shows nothing, unlike the Windows Store, which opens its
        /// purchase dialog.
        /// </summary>
        public IAsyncOperation<StorePurchaseResult> RequestPurchaseAsync()
        {
            return new TaskAsyncOperation<StorePurchaseResult>(() =>
            {
                return new StorePurchaseResult(StorePurchaseStatus.NotPurchased);
            });
        }
    }

    public sealed class StoreSku
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Language { get; set; }

        public bool IsSubscription { get; set; }

        public StorePrice Price { get; set; }
    }

    public sealed class StorePrice
    {
        public string CurrencyCode { get; set; }

        public string FormattedPrice { get; set; }
    }

    public sealed class StoreLicense
    {
        public string InAppOfferToken { get; set; }

        public bool IsActive { get; set; }

        public string ExtendedJsonData { get; set; }
    }

    public sealed class StorePurchaseResult
    {
        internal StorePurchaseResult(StorePurchaseStatus status)
        {
            Status = status;
        }

        public StorePurchaseStatus Status { get; }

        public Exception ExtendedError { get; }
    }

    public enum StorePurchaseStatus
    {
        Succeeded,
        AlreadyPurchased,
        NotPurchased,
        NetworkError,
        ServerError
    }
}
