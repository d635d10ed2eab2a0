/*
 * Turns one SmartFox ISFSObject into a store item record. Create reads each field by its wire key:
 * the per-platform item ids, the title, the amount, the chip counts, plus, usd and, when it is
 * present, the currency.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class BomMauItemEntity
{
    public string itemidAndroid;
    public string itemidIos;
    public string title;
    public double amount;
    public double chip;
    public double oldChip;
    public long plus;
    public double usd;
    public string currency;

    public static BomMauItemEntity Create(ISFSObject obj)
    {
        BomMauItemEntity detail = new BomMauItemEntity();
        detail.itemidAndroid = obj.GetUtfString("itemidAndroid");
        detail.itemidIos = obj.GetUtfString("itemidIos");
        detail.title = obj.GetUtfString("title");
        detail.amount = obj.GetDouble("amount");
        // chip and oldchip arrive as longs and are widened into double fields, so counts above
        // 2^53 lose exact precision.
        detail.chip = obj.GetLong("chip");
        detail.oldChip = obj.GetLong("oldchip");
        detail.plus = obj.GetLong("plus");
        detail.usd = obj.GetDouble("usd");
        // currency is optional on the wire; when it is missing the field stays null.
        if (obj.ContainsKey("currency"))
        {
            detail.currency = obj.GetUtfString("currency");
        }

        return detail;
    }

}
