/*
 * Shows the device's local time as HH:mm, updated every second while the component runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LblClock : MonoBehaviour {

	public Text LblTarget;

	void OnEnable()
	{
		// Each enable starts a new loop.
		StartCoroutine( _Update() );
	}

	IEnumerator _Update()
	{
		while( true )
		{
			var dt = System.DateTime.Now;
			LblTarget.text = S.F( "{0}:{1}", dt.Hour.ToString("00"), dt.Minute.ToString("00") );

			// Updating every second shows a change of minute within a second.
			yield return new WaitForSeconds(1);
		}
	}
}
