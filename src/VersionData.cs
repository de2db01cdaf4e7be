/// <summary>
/// Holds a gateway address, resource and current versions, a CDN and a JSON url, server status, an
/// error code and a maintenance timestamp as public fields. ToString lays them out as one
/// "name:value" per line, each line separated by CRLF and indentation, giving a readable multi-line
/// dump. It only reads the fields and changes nothing.
/// </summary>
public class VersionData {
    public string gateway_ip;
    public int gateway_port;
    public string res_version;
    public string cdn_url;
    public int game_server_stat;
    public string current_version;
    public int error_code;
    public long maintain_timestamp;
    public string json_url;

    public override string ToString()
    {
        return string.Format("\r\n" +
                "                gateway_ip:{0}\r\n" +
                "                gateway_port:{1}\r\n" +
                "                res_version:{2} \r\n" +
                "                cdn_url:{3}\r\n" +
                "                game_server_stat:{4}\r\n" +
                "                current_version:{5}\r\n" +
                "                error_code:{6}\r\n" +
                "                maintain_timestamp:{7}   \r\n" +
                "                json_url:{8}\r\n" +
                "                ",
                gateway_ip,
                gateway_port,
                res_version,
                cdn_url,
                game_server_stat,
                current_version,
                error_code,
                maintain_timestamp,
                json_url);
    }
}
