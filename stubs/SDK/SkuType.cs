// Stand-in for the publisher SDK's SkuType enum: the store product kind passed to PurchaseById.
public enum SkuType
{
    inapp
}
