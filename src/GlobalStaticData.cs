/// <summary>
/// Static values shared process-wide; GameNetManager.Connect sets ServerName from the selected
/// server.
/// </summary>
public class GlobalStaticData
{
    public static int PlatformChannel;
    public static string PlatformRefer = "";
    public static string ServerName = "";
}
