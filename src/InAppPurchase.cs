/*
 * Wraps native iPhone purchase functions behind static C# methods. Each method calls the native
 * side only when running as an iPhone player and otherwise returns a fixed fallback. Product data
 * is requested by identifier through RequestProductInformation and read back through the getters;
 * the text getters turn native string pointers into managed strings. A purchase is started with
 * Buy and its outcome is read with GetTransactionResult as an IAPResult. No state is kept in this
 * class: every value comes straight from the native side.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class InAppPurchase : MonoBehaviour
{
    /// <summary>
    /// These values must match the native integer codes, because GetTransactionResult casts the raw
    /// int straight to this enum.
    /// </summary>
    public enum IAPResult
    {
        IAP_WIP = 0,
        IAP_OK = 1,
        IAP_ERROR = -1,
        IAP_CANCELLED = -2,
        IAP_PAYMENT_NOT_ALLOWED = -3,
        IAP_CLIENT_INVALID = -4,
        IAP_PAYMENT_INVALID = -5,
    };
    
    // DllImport for ios
    [DllImport("__Internal")]
    private static extern bool iapIsAvailable();

    [DllImport("__Internal")]
    private static extern void iapInit();
    
    [DllImport("__Internal")]
    private static extern void iapSetGameObjectName(string name); 
    
    [DllImport("__Internal")]
    private static extern void iapDestroy();
    
    [DllImport("__Internal")]
    private static extern void iapRequestProductInformation(string productIdentifier);
    
    /// <summary>
    /// The text getters return a native char pointer carried as an int, which the wrappers below
    /// convert to a managed string.
    /// </summary>
    [DllImport("__Internal")]
    private static extern int iapGetProductTitle();
    
    [DllImport("__Internal")]
    private static extern int iapGetProductDescription();
    
    [DllImport("__Internal")]
    private static extern float iapGetProductPrice();
    
    [DllImport("__Internal")]
    private static extern int iapGetProductPriceFormated();
    
    [DllImport("__Internal")]
    private static extern void iapBuy(string productIdentifier);
    
    [DllImport("__Internal")]
    private static extern int iapGetTransactionResult();
    
    [DllImport("__Internal")]
    private static extern void iapRestoreCompletedTransactions();
    
    // create a static method call called IsAvailable that check the platform 
    public static bool IsAvailable() 
    {
        // Off iPhone the store is reported as unavailable, so callers can gate purchase UI on this
        // without a platform check of their own.
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            return iapIsAvailable();
        }
        
        return false;
    }
    
    // create a static method call called Init that check the platform 
    public static void Init() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            iapInit();
        }  
        
    }
    
    // create a static method call called SetGameObjectName that check the platform 
    public static void SetGameObjectName(string name) 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            iapSetGameObjectName(name);
        }
        
    }
    
    // create a static method call called Destroy that check the platform 
    public static void Destroy() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            iapDestroy();
        }
    }
    
    // create a static method call called RequestProductInformation that check the platform 
    public static void RequestProductInformation(string productIdentifier) 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            
            iapRequestProductInformation(productIdentifier);
        }      
    }
    
    // create a static method call called GetProductTitle that check the platform 
    public static string GetProductTitle() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            // Reads the native C string as ANSI up to its terminating zero, taken from whatever
            // product data the native side currently holds.
            return Marshal.PtrToStringAnsi((System.IntPtr)( iapGetProductTitle() ));
        }
        
        // Off iPhone the text getters return an empty string, never null.
        return string.Empty;
    }
    
    // create a static method call called GetProductDescription that check the platform 
    public static string GetProductDescription() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {            
            return Marshal.PtrToStringAnsi((System.IntPtr)( iapGetProductDescription() ));
        }
        
        return string.Empty;
    }
    
    // create a static method call called GetProductPrice that check the platform 
    public static float GetProductPrice() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            return iapGetProductPrice();
        }
        
        // The value -1 stands for no price off iPhone, so callers should not display it as a real
        // amount.
        return -1.0f;
    }
    
    // create a static method call called GetProductPriceFormated that check the platform 
    public static string GetProductPriceFormated() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            return Marshal.PtrToStringAnsi((System.IntPtr)( iapGetProductPriceFormated() ));
        }
        
        return string.Empty;
    }
    
    // create a static method call called Buy that check the platform 
    public static void Buy(string productIdentifier) 
    {
        // This logs on every platform before the platform check, so editor runs still show which
        // product was requested.
        Debug.Log("InAppPurchaseBinding.Buy " + productIdentifier);
        
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            iapBuy(productIdentifier);
        }
    }   
    
    // create a static method call called GetTransactionResult that check the platform 
    public static IAPResult GetTransactionResult() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            // The int is cast directly, so a code not listed in IAPResult becomes an unnamed enum
            // value rather than throwing.
            return (IAPResult)iapGetTransactionResult();
        }
        
        // Off iPhone every query reports IAP_ERROR and never IAP_OK.
        return IAPResult.IAP_ERROR;
    }  

    // create a static method call called RestoreCompletedTransactions that check the platform 
    public static void RestoreCompletedTransactions() 
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            iapRestoreCompletedTransactions();
        }
    }
}
