using UnityEngine;

/// <summary>
/// Build-wide flags; IsBeta marks a beta build (the title shows its beta label).
/// </summary>
public class TalrevexInitializer : MonoBehaviour
{
	public static bool IsBeta = false;
}
