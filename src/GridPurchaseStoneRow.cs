/*
 * Fills a stone purchase row from a master record: localized body text with the name and price, an
 * extra line for once-only items, and the amount with a leading plus.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridPurchaseStoneRow : MonoBehaviour {

	public Text LblBody , LblAmount;

	public void SetData( ExMasterData stone ){
		Debug.Log (stone.ID + ": " + stone.DispName);
		LblBody.text = L.S ("TEXT_BODY_PURCHASE_STONE", stone.DispName, stone.Price.ToString() );
		if (stone.OnceOnly) {
			LblBody.text += L.S ("TEXT_BODY_PURCHASE_STONE_ONCEONLY");
		}
		LblAmount.text = "+" + stone.Amount;
	}

}
