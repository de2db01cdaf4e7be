using System;

namespace TinyNet
{
    /// <summary>
    /// While enabled, sends an empty message with its id every Interval seconds; the server answers
    /// with a sub-message of the same id (empty body). With no answer for Timeout seconds it calls
    /// its timeout once. Enabling starts both clocks from zero.
    /// </summary>
    public class HeartbeatMgr
    {
        public float Interval = 5f;
        public float Timeout = 15f;

        readonly int _id;
        readonly NetClient _client;
        readonly Action _timeout;
        bool _enable;
        float _sinceSend;
        float _sinceReply;

        public HeartbeatMgr(int id, NetClient client, Action timeout)
        {
            _id = id;
            _client = client;
            _timeout = timeout;
            NetMessageManager.registMessage(id, "OnHeartbeat", this);
        }

        public bool Enable
        {
            get { return _enable; }
            set
            {
                _enable = value;
                _sinceSend = 0;
                _sinceReply = 0;
            }
        }

        public void Update(float deltaTime)
        {
            if (!_enable)
            {
                return;
            }
            _sinceSend += deltaTime;
            _sinceReply += deltaTime;
            if (_sinceReply > Timeout)
            {
                _sinceReply = 0;
                if (_timeout != null)
                {
                    _timeout();
                }
                return;
            }
            if (_sinceSend >= Interval)
            {
                _sinceSend = 0;
                _client.BeginSend((short)_id);
                _client.EndSend(false);
            }
        }

        void OnHeartbeat(object o)
        {
            _sinceReply = 0;
        }
    }
}
