/*
 * Holds a store product's per-store SKUs, its name, description and price loca ids, an icon, a
 * consumable flag, and a validity flag that InitForStore clears and Validate sets.
 */
using UnityEngine;

public class StoreItemComponent : MonoBehaviour {
	
	public string appleSKU;
	public string amazonSKU;
	public string googleSKU;
	
	public string NameLocaId;
	
	public string DescriptionLocaId;
	
	public string priceLocaId;
	
	public Texture2D Icon;
	
	public bool Consumable;

    public string ProductId { get { return googleSKU; } }

	private bool validated = false;

	public bool IsValid { get { return validated; } }
	
	public void InitForStore() {
		validated = false;
	}
	
	public void Validate() {
		validated = true;
	}
}
