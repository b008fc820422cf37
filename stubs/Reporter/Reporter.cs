// Stand-in for the Unity Logs Viewer asset's Reporter (third-party, not rebuilt): keeps the log lines (Engine.Log, which
// Debug.Log* fills) that it has taken in; ReporterGUI calls OnGUIDraw every GUI pass, which takes in the new ones.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public readonly List<string> Lines = new List<string>();
	int seen;

	public void OnGUIDraw()
	{
		if (seen > Engine.Log.Count) seen = 0;
		while (seen < Engine.Log.Count) Lines.Add(Engine.Log[seen++]);
	}
}
