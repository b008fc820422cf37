/*
 * Fills a receive dialog with body text and an icon from IconAtlas, and can start looping chest
 * animations. It stores a callback in the static OnEnd, which OnClose hands to
 * AsyncManager.RunReturn.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ReceiveDialogManager : MonoBehaviour {
	public GameObject GOAnime;
	public Text LblBody;
	public Image ImgIcon;
	public Image ImgChest;
	/// <summary>
	/// Because this is static, each SetVisual call replaces the callback for all instances, and
	/// passing no action sets it to null.
	/// </summary>
	public static UnityAction OnEnd;
	
	public void SetVisual (string body, string img, bool UseAnimation = false, UnityAction OnEndAction = null) {
		OnEnd = OnEndAction;
		GOAnime.SetActive(UseAnimation);
		if (UseAnimation) {
			// Kills earlier tweens on the chest so repeated calls don't stack looping shakes.
			ImgChest.transform.DOKill();
			ImgChest.transform.DOShakePosition(1, 3, 10).SetLoops(-1);

			// Resets the rotation, then tilts it to -5 degrees so the yoyo swings between -5 and 5
			// every 0.5 seconds.
			ImgChest.transform.localRotation = Quaternion.identity;
			ImgChest.transform.Rotate(0f, 0f, -5f);
			ImgChest.transform.DOLocalRotate(new Vector3(0f, 0f, 5f), 0.5f).SetLoops(-1, LoopType.Yoyo);

			ImgChest.transform.DOShakeScale(1, 0.25f, 10).SetLoops(-1);
		}
		LblBody.text = body;
		TextureManager.SetSpriteImage(ImgIcon, "IconAtlas", img);
	}
	
	public void OnClose () {
		AsyncManager.RunReturn(OnEnd);
	}
}
