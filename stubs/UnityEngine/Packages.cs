// Stand-ins for the outside packages that the scripts use: UNET's NetworkDiscovery (on loopback),
// Unity IAP (a store that answers unpaid), Unity Ads, and two classes of the UI kit (UIWindow,
// UIUnitFrame_Bar). Plain: only what the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine.Networking
{
    /// <summary>While a server, broadcasts broadcastData on the loopback network (127.255.255.255)
    /// on broadcastPort every broadcastInterval ms; while a client, hands each message with its
    /// key to OnReceivedBroadcast on the main thread. As on a LAN, every listening game on this
    /// machine gets each message. Nothing leaves this machine.</summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        static readonly IPAddress LoopbackBroadcast = IPAddress.Parse("127.255.255.255");

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastSubVersion = 1;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";

        [NonSerialized] UdpClient socket;
        [NonSerialized] Timer sender;

        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        public bool running { get { return isServer || isClient; } }

        public bool Initialize()
        {
            return broadcastData.Length < 1024;
        }

        public bool StartAsClient()
        {
            if (running) return false;
            try
            {
                socket = new UdpClient();
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Client.Bind(new IPEndPoint(LoopbackBroadcast, broadcastPort));
            }
            catch (SocketException ex)
            {
                Debug.LogError("NetworkDiscovery StartAsClient: " + ex.Message);
                return false;
            }
            isClient = true;
            var listening = socket;
            new Thread(() => Listen(listening)) { IsBackground = true }.Start();
            return true;
        }

        void Listen(UdpClient listening)
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    string[] parts = Encoding.UTF8.GetString(listening.Receive(ref from)).Split(new[] { '|' }, 4);
                    if (parts.Length == 4 && parts[0] == broadcastKey.ToString())
                        Engine.Post(() => { if (this && isClient) OnReceivedBroadcast(from.Address.ToString(), parts[3]); });
                }
            }
            catch (Exception)
            {
                // The socket was closed by StopBroadcast.
            }
        }

        public bool StartAsServer()
        {
            if (running) return false;
            isServer = true;
            var udp = new UdpClient { EnableBroadcast = true };
            byte[] message = Encoding.UTF8.GetBytes(broadcastKey + "|" + broadcastVersion + "|" + broadcastSubVersion + "|" + broadcastData);
            var target = new IPEndPoint(LoopbackBroadcast, broadcastPort);
            socket = udp;
            sender = new Timer(_ => { try { udp.Send(message, message.Length, target); } catch (Exception) { } }, null, 0, broadcastInterval);
            return true;
        }

        public void StopBroadcast()
        {
            if (!running) throw new InvalidOperationException("NetworkDiscovery StopBroadcast not initialized");
            sender?.Dispose();
            sender = null;
            socket?.Close();
            socket = null;
            isServer = isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class Product
    {
        public string id { get; }
        public string receipt { get; private set; }
        public bool hasReceipt { get { return receipt != null; } }

        internal Product(string id) { this.id = id; }

        /// <summary>For a test's own call only: the store never pays here.</summary>
        public void GrantReceiptForTest(string testReceipt) { receipt = testReceipt; }
    }

    public interface IStoreController { }

    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        /// <summary>The button's click: the store stand-in answers unpaid.</summary>
        public void PurchaseProduct()
        {
            var product = IAPButtonStoreManager.Instance.GetProduct(productId);
            if (product.hasReceipt) onPurchaseComplete.Invoke(product);
            else onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>A store that has every product and is never paid.</summary>
        public class IAPButtonStoreManager : IStoreController
        {
            public static readonly IAPButtonStoreManager Instance = new IAPButtonStoreManager();
            readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

            public IStoreController StoreController { get { return this; } }

            public Product GetProduct(string productID)
            {
                lock (products)
                {
                    if (!products.TryGetValue(productID, out var p)) products[productID] = p = new Product(productID);
                    return p;
                }
            }
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0, T1>
    {
        readonly List<Action<T0, T1>> listeners = new List<Action<T0, T1>>();

        public void AddListener(Action<T0, T1> call) { listeners.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in listeners.ToArray()) l(arg0, arg1); }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() { return true; }
        public static void Show() { Debug.Log("Advertisement shown"); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // InventoryWindowScript names this namespace and uses nothing of it.
    internal static class Social { }
}

namespace UnityEngine.UI
{
    /// <summary>A window of the UI kit: Show and Hide switch its object; the last shown is focused.</summary>
    public class UIWindow : MonoBehaviour
    {
        public enum EscapeKeyAction { None, Hide, HideIfFocused, Toggle }

        static UIWindow focused;

        public EscapeKeyAction escapeKeyAction = EscapeKeyAction.Hide;

        /// <summary>Every window of the scene, shown or hidden (a hidden window is an inactive object).</summary>
        public static List<UIWindow> GetWindows()
        {
            return Engine.objects.Where(o => o).SelectMany(o => o.GetComponents<UIWindow>()).ToList();
        }

        public bool IsOpen { get { return gameObject.activeSelf; } }

        public bool IsFocused { get { return focused == this && IsOpen; } }

        public void Show()
        {
            gameObject.SetActive(true);
            focused = this;
        }

        public void Hide() { gameObject.SetActive(false); }

        public void Toggle()
        {
            if (IsOpen) Hide();
            else Show();
        }
    }
}

/// <summary>A bar of the UI kit's unit frame: a value out of maxValue.</summary>
public class UIUnitFrame_Bar : UnityEngine.MonoBehaviour
{
    public float value;
    public float maxValue = 100;
}
