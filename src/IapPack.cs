/// <summary>
/// One row of the InAppPurchase table: a coin or potion pack of the shop.
/// </summary>
public class IapPack
{
    public bool isPosion;
    public double cost;
    public int quantity;
    public string productId;

    public IapPack(bool isPosion, double cost, int quantity, string productId)
    {
        this.isPosion = isPosion;
        this.cost = cost;
        this.quantity = quantity;
        this.productId = productId;
    }
}
