/*
 * Wraps Android in-app billing for two products. Start registers handlers, adds both product ids
 * and connects. A successful connection requests product details, and a successful retrieval sets
 * isSuccess and re-grants a start pack the player already owns. Purchases go through
 * OnProductPurchased to GetStartPack or GetSmilePack, which set a prefs flag so each pack is
 * granted once and GetSKUActivate can report it.
 */
using UnityEngine;

public class IAAPAndroid : MonoBehaviour
{
    public static bool isSuccess;

    /// <summary>
    /// The enum member names, via ToString, are the product ids sent to the store, so renaming a
    /// member changes which product is bought.
    /// </summary>
    public enum SKU
    {
        startpack,
        smilespack,
    }

    void Awake()
    {
        // Keeps the object and its billing handlers alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

        AndroidInAppPurchaseManager.Client.AddProduct(SKU.startpack.ToString());
        AndroidInAppPurchaseManager.Client.AddProduct(SKU.smilespack.ToString());

        AndroidInAppPurchaseManager.Client.Connect("YOUR_BASE64_ENCODED_PUBLIC_KEY");
    }

    private static void OnBillingConnected(BillingResult result)
    {   
        // Each setup handler unsubscribes itself so it runs only once.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.IsSuccess)
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
        }
    }

    private static void OnRetrieveProductsFinished(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;

        if (result.IsSuccess)
        {
            // isSuccess gates Purchase and ConsumePurchase; calls made before this point do
            // nothing.
            isSuccess = true;
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SKU.startpack.ToString()))
            {
                // Repeated restores grant nothing more, because GetStartPack returns early once
                // its prefs flag is no longer 0.
                GetStartPack();
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SKU.smilespack.ToString()))
            {
            }

        }
    }

    public static void Purchase(SKU sku)
    {
        if (isSuccess)
        {
            AndroidInAppPurchaseManager.Client.Purchase(sku.ToString());
        }
    }

    public static void ConsumePurchase(SKU sku)
    {
        if (isSuccess)
        {
            AndroidInAppPurchaseManager.Client.Purchase(sku.ToString());
        }
    }
    private static void OnProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            OnProcessingPurchasedProduct(result.Purchase);
        }
    }

    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        if (purchase.SKU == SKU.startpack.ToString())
        {
            GetStartPack();
        }

        if (purchase.SKU ==SKU.smilespack.ToString())
        {
           GetSmilePack();
        }

    }

    void OnProductConsumed(BillingResult result)
    {
        if(result.IsSuccess)
        {
        }
    }

    private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {

    }

    public static bool GetSKUActivate(SKU sku)
    {
        // Returns true only when the pack's prefs key equals 1, as set by GetStartPack or
        // GetSmilePack.
        bool isActive=false;
        if (sku == SKU.smilespack)
        {
            if (Prefs.GetInt("SmilePack") == 1)
            {
                isActive = true;
            }
        }
        if (sku == SKU.startpack)
        {
            if (Prefs.GetInt("StartPack") == 1)
            {
                isActive = true;
            }
        }
        return isActive;
    }

    public static void GetSmilePack(bool ads=false)
    {
        if (Prefs.GetInt("SmilePack") == 0)
        {
            Prefs.SetInt("SmilePack", 1);

            // Unlocks the twelve keys smile_4 through smile_15.
            for (int i = 4; i < 16; i++)
            {
                string key = "smile_" + i;
                Prefs.SetInt(key, 1);
            }

            BonusManager.Instance.SetBonus(FortuneCell.eType.smilePack,1, "smile");

            // Passing ads as true skips the extra 10 gems, so a pack obtained that way gives only
            // its other items.
            if (ads == false)
            {

                Stats.Gems += 10;
                BonusManager.Instance.SetBonus(FortuneCell.eType.gems, 10, string.Empty);
            }
        }
    }



    public static void GetStartPack(bool ads=false)
    {
        if (Prefs.GetInt("StartPack") == 0)
        {
            Prefs.SetInt("StartPack", 1);

            // The stat changes and the BonusManager.SetBonus calls use the same amounts: 50000
            // coins, 250 hints and, without ads, 10 gems.
            Stats.Coins += 50000;
            Stats.Hint += 250;


            BonusManager.Instance.SetBonus(FortuneCell.eType.coins, 50000, string.Empty);
            BonusManager.Instance.SetBonus(FortuneCell.eType.hint, 250, string.Empty);

            if (ads == false)
            {
               
                Stats.Gems += 10;
                BonusManager.Instance.SetBonus(FortuneCell.eType.gems, 10, string.Empty);
            }
        }

    }
} 
