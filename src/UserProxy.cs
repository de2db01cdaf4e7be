using System;
using protobuf;
using Debug = UnityEngine.Debug;

public class UserProxy : Singleton<UserProxy>
{
    public static int UserID = 0;
    public static int TimeStamp = 0;
    
    public event Action<pbLoginAck> onLogined;

    public const int Login = 1001;         //登录
    public const int ServerTime = 1003;    //服务器时间
    public const int Error = 1999;         //错误码
    
    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(Login, "LoginAck", this);
        NetMessageManager.registMessage(ServerTime, "ServerTimeAck", this);
        NetMessageManager.registMessage(Error, "ErrorAck", this);
    }

    /// <summary>
    /// ack.id is the server's unix time in seconds.
    /// </summary>
    public void ServerTimeAck(pbId32 ack)
    {
        TimeStamp = ack.id.GetValueOrDefault();
        TimeManager.Instance.UpdateServerTime(TimeStamp, UnityEngine.Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Shows the text of "error_code_&lt;code&gt;" for a code listed in the error table, otherwise
    /// the server's message; the error is logged either way.
    /// </summary>
    public void ErrorAck(pbError error)
    {
        int code = error.code.GetValueOrDefault();
        Debug.LogWarning(string.Format("server error {0} for request {1}: {2}", code, error.req_id.GetValueOrDefault(), error.msg));
        string tips = "";
        if (Data.Error_codes != null && Data.Error_codes.ContainsKey(code))
        {
            tips = Data.GetLanguage("error_code_" + code);
        }
        if (string.IsNullOrEmpty(tips))
        {
            tips = string.IsNullOrEmpty(error.msg) ? code.ToString() : error.msg;
        }
        TipsManager.inst.ShowTips(tips);
    }

    /// <summary>
    /// Subscribers receive the login reply through onLogined; with no subscribers the reply is
    /// dropped.
    /// </summary>
    public void LoginAck(pbLoginAck ack)
    {
        UserID = ack.uid.GetValueOrDefault();
        onLogined?.Invoke(ack);
    }
    
    public void PreViewData(string[] param)
    {
      
    }
}
