// チャットデータ
public class ChatData
{
    public string uid;
    public string byname;
    public string body;
    public double timestamp;


    /// <summary>
    /// Stamps the message from ServerTimeManager.Now() rather than the device clock, converted by
    /// DateHelper.Tick and multiplied by 1000.
    /// </summary>
    public static ChatData NewInstance ( string user, string byname, string body )
    {
        return new ChatData()
        {
            uid = user,
            byname = byname,
            body = body,
            timestamp = DateHelper.Tick(ServerTimeManager.Now()) * 1000,
        };
    }
}
