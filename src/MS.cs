/// <summary>
/// Subclass of Masters that adds no members.
/// </summary>
public class MS : Masters{}
