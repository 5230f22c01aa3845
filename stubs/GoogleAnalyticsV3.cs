// Stand-in for the Google Analytics v3 plugin and its hit builders: every hit is written to the
// log with its values.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("GA event: " + builder.category + " / " + builder.action + " / " + builder.label + " / " + builder.value
            + " dimension " + builder.dimensionIndex + "=" + builder.dimensionValue);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }

    public void LogItem(ItemHitBuilder builder)
    {
        Debug.Log("GA item: " + builder.transactionID + " " + builder.name + " SKU " + builder.sku + " " + builder.category
            + " " + builder.price + " x" + builder.quantity + " " + builder.currencyCode);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Debug.Log("GA transaction: " + builder.transactionID + " " + builder.affiliation + " revenue " + builder.revenue
            + " tax " + builder.tax + " shipping " + builder.shipping + " " + builder.currencyCode);
    }
}

public class EventHitBuilder
{
    internal string category, action, label, dimensionValue;
    internal long value;
    internal int dimensionIndex;

    public EventHitBuilder SetEventCategory(string v) { category = v; return this; }
    public EventHitBuilder SetEventAction(string v) { action = v; return this; }
    public EventHitBuilder SetEventLabel(string v) { label = v; return this; }
    public EventHitBuilder SetEventValue(long v) { value = v; return this; }
    /// <summary>
    /// Only one dimension is kept: a second call overwrites the first pair, whereas the plugin's
    /// builders keep every index that is set.
    /// </summary>
    public EventHitBuilder SetCustomDimension(int index, string v) { dimensionIndex = index; dimensionValue = v; return this; }
}

public class ItemHitBuilder
{
    internal string transactionID, name, sku, category, currencyCode;
    internal double price;
    internal long quantity;

    public ItemHitBuilder SetTransactionID(string v) { transactionID = v; return this; }
    public ItemHitBuilder SetName(string v) { name = v; return this; }
    public ItemHitBuilder SetSKU(string v) { sku = v; return this; }
    public ItemHitBuilder SetCategory(string v) { category = v; return this; }
    public ItemHitBuilder SetPrice(double v) { price = v; return this; }
    public ItemHitBuilder SetQuantity(long v) { quantity = v; return this; }
    public ItemHitBuilder SetCurrencyCode(string v) { currencyCode = v; return this; }
}

public class TransactionHitBuilder
{
    internal string transactionID, affiliation, currencyCode;
    internal double revenue, tax, shipping;

    public TransactionHitBuilder SetTransactionID(string v) { transactionID = v; return this; }
    public TransactionHitBuilder SetAffiliation(string v) { affiliation = v; return this; }
    public TransactionHitBuilder SetRevenue(double v) { revenue = v; return this; }
    public TransactionHitBuilder SetTax(double v) { tax = v; return this; }
    public TransactionHitBuilder SetShipping(double v) { shipping = v; return this; }
    public TransactionHitBuilder SetCurrencyCode(string v) { currencyCode = v; return this; }
}
