/*
 * Confirmation panel for buying food or an amulet with soulstone. SetForFood or SetForAmulet fills
 * the labels from master costs, records the cost as a negative temporary soulstone amount,
 * refreshes the header display, and remembers the type. OnClickPurchase later dispatches on that
 * type. Closing or disabling the panel resets the temporary amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseInGameItemManager : MonoBehaviour {
	public enum PurchaseItemType {
		FOOD,
		AMULET
	}

	/// <summary>
	/// Defaults to FOOD, the first member, if neither setter has run.
	/// </summary>
	public PurchaseItemType CurrentType;

	public Text LblHeader;
	public Text LblInBtn;
	public Text LblBody;

	/// <summary>
	/// Resetting here clears the pending cost however the panel is hidden, not only through
	/// OnClickClose.
	/// </summary>
	void OnDisable() {
		// reset soulstone
		UserData.ResetTempPayingSoulstone();
		LblHeaderSoulstone.SetValues();
	}

	/// <summary>
	/// Sets for food.
	/// </summary>
	public void SetForFood() {
		LblHeader.text = L.S("WORD_BTN_REROLL_COST", new string[] { Masters.Values.PurchaseContractCost.ToString() });
		LblInBtn.text = L.S("WORD_BTN_PURCHASE_FOOD");
		LblBody.text = L.S("TEXT_CONFIRM_BUY_FOOD");
		// The cost is passed negated, so a cost of 50 is recorded as -50 and the header can show
		// the amount after paying.
		UserData.SetTempPayingSoulstone(-Masters.Values.PurchaseContractCost);
		LblHeaderSoulstone.SetValues();
		CurrentType = PurchaseItemType.FOOD;
	}

	/// <summary>
	/// Sets for amulet.
	/// </summary>
	public void SetForAmulet() {
		LblHeader.text = L.S("WORD_BTN_REROLL_COST", new string[] { Masters.Values.PurchaseAmuletCost.ToString() });
		LblInBtn.text = L.S("WORD_BTN_PURCHASE_AMULET");
		LblBody.text = L.S("TEXT_CONFIRM_BUY_AMULET");
		UserData.SetTempPayingSoulstone(-Masters.Values.PurchaseAmuletCost);
		LblHeaderSoulstone.SetValues();
		CurrentType = PurchaseItemType.AMULET;
	}

	/// <summary>
	/// Ons the click purchase.
	/// </summary>
	public void OnClickPurchase() {
		switch (CurrentType) {
		case PurchaseItemType.AMULET:
			ControllerTown.Instance.OnConfirmPurchaseAmulet();
			break;
		case PurchaseItemType.FOOD:
			ControllerTown.Instance.OnConfirmPurchaseFood();
			break;
		}
	}

	/// <summary>
	/// Ons the click close.
	/// </summary>
	public void OnClickClose() {
		// Clears the pending cost before returning to the town menu.
		UserData.ResetTempPayingSoulstone();
		LblHeaderSoulstone.SetValues();
		ControllerTown.Instance.OpenMenu();
	}
}
