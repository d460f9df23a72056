// Purchasing through the store stand-in: unpaid by default, paid only by the test's own switch.
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    [Fact]
    public void BuyProductReportsTheIdOnlyWhenPaid()
    {
        Purchasing store = Purchasing.Instance;
        store.Init();
        List<string> paid = new List<string>();

        Assert.True(store.BuyProduct("304000", paid.Add));
        Assert.Empty(paid);
        Assert.False(store.BuyProduct("999999", paid.Add));

        UnityPurchasing.PayForTests = true;
        try
        {
            Assert.True(store.BuyProduct("304001", paid.Add));
        }
        finally
        {
            UnityPurchasing.PayForTests = false;
        }
        Assert.Equal(new[] { "304001" }, paid);
    }
}
