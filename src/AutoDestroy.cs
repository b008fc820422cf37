/*
 * Counts DestroyTime down each frame. At zero it destroys the object, or despawns it and restores
 * the time saved in OnEnable, so a reused object counts from the start again.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
    public float DestroyTime;
    float DefaultTime;
    public enum DESTROY_TYPE {DESTROY,DESPAWN}
    public DESTROY_TYPE ThisType;

	void OnEnable () {
        DefaultTime = DestroyTime;
	}
	
	void Update () {
        DestroyTime -= Time.deltaTime;
        if (DestroyTime <= 0.0f)
        { 
            switch (ThisType)
            {
                case DESTROY_TYPE.DESTROY : Destroy(gameObject); break;
                case DESTROY_TYPE.DESPAWN: GOHelper.Despawn(gameObject); DestroyTime = DefaultTime;break;
            }
        }
	}
}
