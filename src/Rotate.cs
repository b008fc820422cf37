using UnityEngine;

public class Rotate : MonoBehaviour {

    private Vector3 angle;

	// Use this for initialization
	void Start () {
        angle = this.transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
        // Adds 100 degrees per second around Y, so the spin speed does not depend on frame rate.
        angle.y += Time.deltaTime * 100;
        this.transform.eulerAngles = angle;
	}
}
