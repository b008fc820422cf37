/*
 * Edit-mode test hook: ticking Go runs a placeholder substitution once and then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class talrevex_test : MonoBehaviour 
{
	public bool Go;

	void Update()
	{
		if(Go)
		{
			Go = false;

			Test0731();
		}
	}

	void Test0731()
	{
		string input = "test;TEST1;: ;TEST2;";

		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["TEST1"] = "aaa";
		dic["TEST2"] = "bbb";
		
		// Each pass replaces the first ;KEY; with its dictionary value, so the sample becomes
		// testaaa: ;TEST2; and then testaaa: bbb, and the loop ends once no ';' is left.
		while(input.Contains(";"))
		{
			int idx = input.IndexOf(';');
			Debug.Log("idx" + idx);
			
			string key = input.Substring(idx + 1, input.Length - idx - 1);
			
			Debug.Log("key = " + key);
			
			idx = key.IndexOf(';');
			
			Debug.Log("idx" + idx);
			
			key = key.Substring(0, idx);
			
			Debug.Log("key = " + key);
			
			input = input.Replace(S.F(";{0};", key), dic[key]);
		}
		
		Debug.Log(input);
	}
}
