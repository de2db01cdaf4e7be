/*
 * Tracks sent TCP buffers until the server answers them. AddWait stores a copy and starts a
 * response timer. GetResponse drops the first buffer with a matching pid and restarts or stops the
 * timer. UpdateLogic, polled by the owner, fires the constructor callback once when no response
 * arrives within 5 seconds. PrepareResend moves all waiting buffers to a resend list, and Resend
 * sends those still within 500 seconds of their first send and puts them back on the wait list.
 */
using System;
using System.Collections.Generic;
using TinyNet;
using Buffer = TinyNet.Buffer;
using UnityEngine;

public class NetResendMgr
{
    /// <summary>
    /// Seconds since the buffer's firstTime, measured with Time.realtimeSinceStartup.
    /// </summary>
    private static readonly float Max_Resend_Time = 500;//发消息之后最长重发时间
    private static readonly float Tcp_Response_Time = 5f;//单条消息Tcp应答消息响应时间

    List<Buffer> AllResendBuffer = new List<Buffer>();
    List<Buffer> AllWaitBuffer = new List<Buffer>();

    Buffer buffer;
    /// <summary>
    /// A value below zero means no timer is running.
    /// </summary>
    float Sendtime = -1;
    TcpProtocol tcp;
    System.Action _callback;
    public TcpProtocol TCP
    {
        set
        {
            tcp = value;
        }
    }

    public NetResendMgr(Action cb)
    {
        this._callback = cb;
    }

    public void Clear()
    {
        AllResendBuffer = new List<Buffer>();
        AllWaitBuffer = new List<Buffer>();
        Sendtime = -1;
    }

    public void ShowNetMask()
    {
        NetTips.Inst.ShowTip();
    }

    /// <summary>
    /// 发送消息之后，需要等待服务器响应，如果发送的若干条消息中有一条没有响应，就需要重发
    /// </summary>
    /// <param name="buff"></param>
    public void AddWait(Buffer buff)
    {
        // A copy is kept so the caller's buffer can be reused; pid is copied separately, and
        // firstTime marks the first send for the 500-second cutoff.
        buffer = Buffer.Create();
        buff.CopyTo(buffer);
        buffer.pid = buff.pid;
        buffer.firstTime = Time.realtimeSinceStartup;
        AllWaitBuffer.Add(buffer);
        // The timer starts only when idle, so later sends do not push the deadline back.
        if(Sendtime < 0)
            Sendtime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 收到服务器响应
    /// </summary>
    /// <param name="pid"></param>
    public void GetResponse(short pid)
    {
        // A response with pid 0 leaves the tip open.
        if(pid != 0)
            NetTips.Inst?.CloseTip();
        for (int i = 0; i < AllWaitBuffer.Count; i++)
        {
            var bf = AllWaitBuffer[i];
            if (bf.pid == pid)
            {
                // Removing inside the loop is fine because of the break. The remaining buffers get
                // a fresh window: with A and B waiting, a reply for A at 3 s moves the timeout
                // past 8 s.
                AllWaitBuffer.Remove(bf);
                if (AllWaitBuffer.Count > 0)
                {
                    this.Sendtime = Time.realtimeSinceStartup;
                }
                else
                {
                    this.Sendtime = -1;
                }
                break;
            }
        }
    }

    /// <summary>
    /// 准备重发
    /// </summary>
    public void PrepareResend()
    {
        for (int i = 0; i < AllWaitBuffer.Count; i++)
        {
            var bf = AllWaitBuffer[i];
            this.AllResendBuffer.Add(bf);
        }
        this.AllWaitBuffer.Clear();
        this.Sendtime = -1;
    }



    /// <summary>
    /// 重发
    /// </summary>
    public void Resend()
    {
        for (int i = 0; i < AllResendBuffer.Count; i++)
        {
            var bf = AllResendBuffer[i];
            // A firstTime of 0 or less is always resent; older buffers are dropped by the Clear
            // below without being sent.
            if (bf.firstTime <= 0 || Time.realtimeSinceStartup - bf.firstTime <= Max_Resend_Time)
            {
                this.tcp.SendTcpPacket(bf, true);
                this.AllWaitBuffer.Add(bf);
                if(this.Sendtime < 0)
                    Sendtime = Time.realtimeSinceStartup;
            }
        }
        this.AllResendBuffer.Clear();
    }

    public bool HasUnsendMessage()
    {
        if (this.AllWaitBuffer.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void UpdateLogic()
    {
        // Sendtime is reset before the callback, so it fires once per timeout even if the callback
        // adds new waits.
        if (Sendtime > 0 && Time.realtimeSinceStartup - Sendtime > Tcp_Response_Time)
        {
            Sendtime = -1;
            _callback?.Invoke();
        }
    }

    string DebugWaitBuffer()
    {
        string s = "Waiting Buffer:";
        for (int i = 0; i < AllWaitBuffer.Count; i++)
        {
            var item = AllWaitBuffer[i];
            s += item.pid.ToString() + "  ";
        }
        return s;
    }
}
