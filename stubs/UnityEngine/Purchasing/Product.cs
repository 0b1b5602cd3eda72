// Stand-in for Unity IAP's UnityEngine.Purchasing.Product: src only declares a field of this type; billing
// never runs, so no product is ever made.
namespace UnityEngine.Purchasing
{
	public sealed class Product
	{
		Product() { }
	}
}
