/*
 * Pooled floating text that snaps to its parent's origin on every enable, then tweens toward
 * MoveTo on each axis whose target is non-zero, and despawns itself once AutoDeleteTime seconds
 * have passed.
 */
using UnityEngine;
using DG.Tweening;

public class GridPopupTextRow : MonoBehaviour {

	public Vector2 MoveTo;
	public float AutoDeleteTime = 2.5f;
	/// <summary>
	/// AutoDelete is the live countdown, and OnEnable resets it from AutoDeleteTime.
	/// </summary>
	public float AutoDelete = 2.5f;
	public float MoveTime = 2f;
	void OnEnable(){
		this.AutoDelete = this.AutoDeleteTime;
		// A zero-duration move resets the local position, and its completion callback starts the
		// axis tweens; with MoveTo (0, 50), only Y moves, reaching 50 over MoveTime seconds.
		this.transform.DOLocalMove (Vector2.zero , 0f ).OnComplete (()=>{
			if( this.MoveTo.x != 0 ){
				this.transform.DOLocalMoveX( this.MoveTo.x , this.MoveTime ).SetEase(Ease.OutQuad ); 
			}
			if( this.MoveTo.y != 0 ){
				this.transform.DOLocalMoveY( this.MoveTo.y , this.MoveTime ).SetEase(Ease.OutQuad ); 
			}
		});
	}
	void Update(){
		this.AutoDelete -= Time.deltaTime;
		if (this.AutoDelete <= 0) {
			// Killing the tweens before despawning stops a reused object from carrying on an old
			// movement.
			this.transform.DOKill ();
			GOHelper.Despawn (this.gameObject);
		}
	}
}
