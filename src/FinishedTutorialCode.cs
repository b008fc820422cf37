/// <summary>
/// Tutorial numbers passed to UserData.FinishedTutorial (which also takes a plain int: 1 is passed
/// when a run starts) and read by TutorialManager.TutorialNo.
/// </summary>
public static class FinishedTutorialCode
{
	public const int BATTLE = 2;
}
