using System.Linq;
using TordeRel;
using TordeRel.InAppStore;

public class InAppStoreManager : SingletonMonoBehaviour<InAppStoreManager>
{
	public string fullVersionProductID = "FullVersion";

	/// <summary>
	/// True once the store reports the full-version product as purchased.
	/// </summary>
	public bool upgradedToFullVersion
	{
		get
		{
			return InAppStore.instance != null
				&& InAppStore.instance.products.Any(x => x.productID == fullVersionProductID && x.purchased);
		}
	}
}
