// Plain stand-ins for the outside services the game calls: ads (UnityEngine.Advertisements), the store
// (UnityEngine.Purchasing), analytics (UnityEngine.Analytics), achievements (Social,
// UnityEngine.SocialPlatforms), scene loading (UnityEngine.SceneManagement) and the device share sheet
// (NativeShare). Nothing leaves the machine; callbacks come on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Ads are ready when online; an ad runs for a second, then reports its result.</summary>
    public static class Advertisement
    {
        /// <summary>The result the next ads report; only a test sets another.</summary>
        public static ShowResult result = ShowResult.Finished;
        public static int shown;

        public static bool isShowing { get; private set; }

        public static bool IsReady(string placementId)
        {
            // The placementId is not looked at, so any id is ready whenever the device is online.
            return Application.internetReachability != NetworkReachability.NotReachable && !isShowing;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            shown++;
            ShowResult r = result;
            EngineHost.Later(1f, () =>
            {
                isShowing = false;
                options?.resultCallback?.Invoke(r);
            });
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Events recorded instead of sent.</summary>
        public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", System.Linq.Enumerable.Select(eventData, e => e.Key + " = " + e.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the scene at the end of the frame and builds that scene again through the host.</summary>
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>Achievement reports are recorded, and passed to the active platform when there is one.</summary>
    public static class Social
    {
        public static ISocialPlatform Active;
        public static List<string> reported = new List<string>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reported.Add(achievementID);
            if (Active != null) Active.ReportProgress(achievementID, progress, callback);
            else EngineHost.Later(0f, () => callback?.Invoke(false));
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = id;
            // storeSpecificId takes the GooglePlay entry on every platform; Unity uses the id for
            // the store in use.
            foreach (var p in storeIDs) if (p.Key == GooglePlay.Name) specific = p.Value;
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = specific, type = type } });
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>The store: it answers every purchase as unpaid unless a test's own call sets Pays.</summary>
    public static class UnityPurchasing
    {
        public static bool Pays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn store = new StoreStandIn(listener, builder.products);
            // Initialization always succeeds, so OnInitializeFailed is never called.
            EngineHost.Later(0f, () => listener.OnInitialized(store, store));
        }

        class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public StoreStandIn(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("(Store stand-in) purchase of " + product.definition.id + (Pays ? ": paid" : ": declined"));
                EngineHost.Later(0f, () =>
                {
                    // The value ProcessPurchase returns is not used, and availableToPurchase is
                    // not checked; Unity keeps a Pending purchase until it is confirmed.
                    if (Pays) listener.ProcessPurchase(new PurchaseEventArgs(product));
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>
            /// Always reports false; nothing is restored.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { EngineHost.Later(0f, () => callback(false)); }
        }
    }
}

/// <summary>Stand-in for the device share sheet: records and logs what it would share.</summary>
public class NativeShare : MonoBehaviour
{
    public static List<string> shared = new List<string>();

    public void Share(string body, string filePath, string url, string subject)
    {
        shared.Add(filePath);
        Debug.Log("(Share stand-in) " + body + " | " + filePath + " | " + url + " | " + subject);
    }
}
