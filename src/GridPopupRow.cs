/*
 * Popup row that snaps to its local origin when enabled. It then slides along each axis whose
 * MoveTo component is non-zero and despawns itself after AutoDeleteTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridPopupRow : MonoBehaviour {

	public Text LblBody;
	public Image ImgIcon;

	public Vector2 MoveTo;
	public float AutoDeleteTime = 2.5f;
	public float AutoDelete = 2.5f;
	public float  MoveTime = 2.0f;
	void OnEnable()
	{
		// Each enable resets the countdown, so a re-enabled object does not keep a spent timer and
		// despawn on its first frame.
		AutoDelete = AutoDeleteTime;
		transform.DOLocalMove(Vector2.zero, 0.0f).OnComplete(()=>{
			if (MoveTo.x != 0){
				transform.DOLocalMoveX(MoveTo.x, MoveTime).SetEase( Ease.OutQuad ); // Ease.OutQuad だね
			}
			if (MoveTo.y != 0){
				transform.DOLocalMoveY(MoveTo.y, MoveTime).SetEase( Ease.OutQuad ); // Ease.OutQuad だね
			}
		});
	}

	void Update()
	{
		AutoDelete -= Time.deltaTime;
		if (AutoDelete <= 0)
		{
			// The tweens are stopped before despawning so a running slide no longer drives this
			// transform.
			transform.DOKill();
			GOHelper.Despawn(gameObject);
		}
	}
	public void SetData( string body, Sprite icon)
	{
		// The label and icon are each hidden when their value is missing and left alone when their
		// field is unassigned.
		if( !S.N(body) && LblBody!=null )
		{
			LblBody.gameObject.SetActive(true);
			LblBody.text = body;
		}else if( LblBody!=null ){
			LblBody.gameObject.SetActive(false);
		}
		if( icon!=null && ImgIcon!=null )
		{
			ImgIcon.gameObject.SetActive(true);
			ImgIcon.sprite = icon;
		}else if( ImgIcon!=null ){
			ImgIcon.gameObject.SetActive(false);
		}
	}

}
