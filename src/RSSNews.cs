/// <summary>
/// News row whose PostDate parses pubDate with DateTime.Parse on every read, so unparsable text
/// throws.
/// </summary>
public class RSSNews : RowDataBase
{
    public string Title;
    public string TargetURL;
    public string pubDate;

    public System.DateTime PostDate
    {
        get
        {
            return System.DateTime.Parse(pubDate);
        }
    }
}
