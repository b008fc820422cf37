/*
 * Draws one entry of a collection list and opens its details on click. An opened entry shows its
 * title and either an atlas icon or a texture; a closed entry shows a "????" title and a closed
 * label, with both images hidden. Each image is made transparent and then loaded 0.1 seconds later
 * through AsyncManager. A click on an opened, touch-enabled entry opens the image dialog when
 * ViewImage is set, and otherwise a text dialog showing DescBody.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;

public class GridAnyDictRow : GridRowBase<GridAnyDictRow.DictRowData> {

	public Text LblTitle;
	public Text LblClosed;
	public Image ImgIcon;
	public RawImage ImgVisual;

	public override void SetVisual (){
		base.SetVisual ();
		this.LblTitle.text = this.ThisData.Opened ? this.ThisData.TitleName : "????";
		this.LblClosed.gameObject.SetActive (!this.ThisData.Opened);

		// IconPath wins over TexturePath when both are set, so only one of the two image objects
		// is active for an opened entry.
		if (!string.IsNullOrEmpty (this.ThisData.IconPath) && this.ThisData.Opened) {
			this.ImgIcon.gameObject.SetActive (true);
			this.ImgVisual.gameObject.SetActive (false);
			this.ImgIcon.color = Color.clear;
			// The lambda reads ThisData when it runs, 0.1 seconds later, so a row rebound within
			// that time loads the new data's path.
			AsyncManager.AddDelayedAction( 0.1f , ()=>
				TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , ThisData.IconPath )
			);
		}else if (!string.IsNullOrEmpty (this.ThisData.TexturePath) && this.ThisData.Opened) {
			this.ImgIcon.gameObject.SetActive (false);
			this.ImgVisual.gameObject.SetActive (true);
			this.ImgVisual.color = Color.clear;
			AsyncManager.AddDelayedAction( 0.1f , ()=>
				TextureManager.SetImage( ImgVisual , ThisData.TexturePath )
			);
		} else if (!this.ThisData.Opened) {
			this.ImgIcon.gameObject.SetActive (false);
			this.ImgVisual.gameObject.SetActive (false);
		}

		if (S.N (this.ThisData.IconPath)) {
			this.ImgIcon.color = Color.clear;
		}
		if (S.N (this.ThisData.TexturePath)) {
			this.ImgVisual.color = Color.clear;
		}
	}

	/// <summary>
	/// Both Opened and TouchToOpen must be true before any dialog opens.
	/// </summary>
	public override void OnClickEvent ()
	{
		base.OnClickEvent ();
		if (!this.ThisData.Opened) {
			return;
		}
		if (!this.ThisData.TouchToOpen) {
			return;
		}
		if (this.ThisData.ViewImage) {
			DictVisualManager.OpenDialog (this.ThisData);
		} else if( !S.N (this.ThisData.DescBody)){
			DialogManager.OpenDialog (this.ThisData.DescBody , L.S ("WORD_CLOSE"), null);
		}
	}
	/// <summary>
	/// Opens the description dialog without the Opened or TouchToOpen checks that OnClickEvent
	/// applies.
	/// </summary>
	public void OnOpenReadDesc(){
		if (!S.N (this.ThisData.DescBody)) {
			DialogManager.OpenDialog (this.ThisData.DescBody , L.S ("WORD_CLOSE"), null );
		}
	}

	public class DictRowData : RowDataBase {
		public string TitleName;
		public string IconPath;
		public string TexturePath;
		public string DescBody;
		public string IncludeBody;
		public ExMasterData ThisMaster;
		public bool ViewImage;
		public bool Opened;
		/// <summary>
		/// Defaults to true, so rows respond to clicks unless this is turned off.
		/// </summary>
		public bool TouchToOpen = true;
	}
}
