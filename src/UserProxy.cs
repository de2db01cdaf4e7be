using System;
using protobuf;
using Debug = UnityEngine.Debug;

public class UserProxy : Singleton<UserProxy>
{
    public static int UserID = 0;
    public static int TimeStamp = 0;
    
    public event Action<pbLoginAck> onLogined;
    
    public void RegistNetMessage()
    {
        
    }

    public void ServerTimeAck(pbId32 ack)
    {
       
    }

    public void ErrorAck(pbError error)
    {
    }

    /// <summary>
    /// Subscribers receive the login reply through onLogined; with no subscribers the reply is
    /// dropped.
    /// </summary>
    public void LoginAck(pbLoginAck ack)
    {
        onLogined?.Invoke(ack);
    }
    
    public void PreViewData(string[] param)
    {
      
    }
}
