// Stand-in for the publisher SDK's PluginManager (ads + in-app billing): answers unpaid, no ad is ever ready, logs what it is asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    static PluginManager m_Instance;

    public static PluginManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PluginManager();
            }
            return m_Instance;
        }
    }

    public static bool netAvailable = true;

    public readonly InternalSDK internalSDk = new InternalSDK();
    public readonly IapPlugin iapPlugin;

    public bool IsAdRemovedByIAP { get; set; }

// Some events are only there for the game to subscribe to: the stand-in shows no ads and makes no product requests.
#pragma warning disable 0067
    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string> OnPurchaseFailedEvent;
    public event Action<string> OnPurchaseCancelledEvent;
    public event Action<string> OnRestoreFailedEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;

    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action OnProductsNotReadyEvent;
#pragma warning restore 0067

    PluginManager()
    {
        iapPlugin = new IapPlugin(this);
    }

    // No rewarded ad is ever ready here, so the SDK would show its cross-promotion instead.
    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        Console.WriteLine("[sdk] reward ad not ready, cross promotion shown");
        return false;
    }

    public void QuitGame()
    {
        Console.WriteLine("[sdk] QuitGame");
        Application.Quit();
    }

    public class InternalSDK
    {
        public void popAlertDialog(string message)
        {
            Console.WriteLine("[sdk] alert: " + message);
        }

        public void rateUs()
        {
            Console.WriteLine("[sdk] rateUs");
        }
    }

    public class IapPlugin
    {
        readonly PluginManager m_Owner;
        readonly List<string> m_Bought = new List<string>();

        // Stand-in only: a test sets this to make the store answer paid. No game or host code sets it.
        public bool payAll;

        public IapPlugin(PluginManager owner)
        {
            m_Owner = owner;
        }

        public void PurchaseById(string id, SkuType skuType)
        {
            if (payAll)
            {
                Console.WriteLine("[sdk] purchase " + id + ": paid");
                if (!m_Bought.Contains(id))
                {
                    m_Bought.Add(id);
                }
                if (m_Owner.OnPurchaseSuccessEvent != null)
                {
                    m_Owner.OnPurchaseSuccessEvent(id);
                }
            }
            else
            {
                Console.WriteLine("[sdk] purchase " + id + ": failed");
                if (m_Owner.OnPurchaseFailedEvent != null)
                {
                    m_Owner.OnPurchaseFailedEvent(id);
                }
            }
        }

        public void RestoreAllPurchases()
        {
            string[] ids = m_Bought.ToArray();
            Console.WriteLine("[sdk] restore: " + (ids.Length == 0 ? "nothing" : string.Join(", ", ids)));
            if (m_Owner.OnRestoreQuerySuccessEvent != null)
            {
                m_Owner.OnRestoreQuerySuccessEvent(ids);
            }
        }
    }
}
