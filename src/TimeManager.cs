/*
 * Keeps an estimate of server Unix time alongside a set of named timers. UpdateServerTime seeds or
 * advances the server stamp. Update, called each frame with the frame delta and a real-time value,
 * then moves that stamp on one whole second at a time, updates every TimerItem and drops those
 * left with no callbacks. Each TimerItem holds CallItems that fire on real seconds measured from
 * realtimeSinceStartup, not on the delta passed in. Pause makes UpdateServerTime ignore its input
 * until the next Update clears the flag.
 */
using System;
using System.Collections.Generic;

public class TimeManager
{
    /// <summary>
    /// Timers are found by a linear search on Name; GetTimer reuses an existing name instead of
    /// adding a second entry.
    /// </summary>
    private List<TimerItem> _list;
    private TimerItem _tempTick;
    private int _serverTimeStamp;
    /// <summary>
    /// Real seconds already elapsed that are not yet counted into _serverTimeStamp; reset to 0
    /// whenever a newer server stamp arrives.
    /// </summary>
    private float _tempTimeDelta;
    /// <summary>
    /// Set by the first server stamp; until then Update never advances _serverTimeStamp.
    /// </summary>
    private bool _serverFlag;
    private float _realtime;
    private float ApplicationPauseTime = -1;
    /// <summary>
    /// Local clock minus the first server stamp, in seconds, e.g. local 1000 and server 990 give
    /// 10; set only while _serverTimeStamp is still 0.
    /// </summary>
    public long deltaTimestamp=0; 
    public TimeManager()
    {
        _list = new List<TimerItem>();
        _serverTimeStamp = 0;
    }
    
    private static TimeManager _instance;
    
    public static TimeManager Instance
    {
        get { return _instance ?? (_instance = new TimeManager()); }
    }
    
    public int ServerTimeStamp
    {
        get { return _serverTimeStamp; }
    }

    public DateTime GetDateTime(int timestamp)
    {
        // The epoch is converted to local time first, so the result is local time.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

        // Appending seven zeros turns seconds into 100-nanosecond ticks, e.g. 5 becomes 50000000
        // ticks, which is 5 seconds.
        long lTime = long.Parse(timestamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    /// <summary>
    /// 获取时间戳
    /// </summary>
    public long GetCurrentTimeUnix()
    {
        // Local now minus the locally converted epoch, truncated to whole seconds.
        TimeSpan cha = (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)));
        long t = (long) cha.TotalSeconds;
        return t;
    }

    private bool Paused = false;

    /// <summary>
    /// Its only effect is that UpdateServerTime is skipped until the next Update; Resume does
    /// nothing.
    /// </summary>
    public void Pause()
    {
        Paused = true;
    }

    public void Resume()
    {
    }

    /// <summary>
    /// A stamp older than or equal to the current one is dropped, so the estimate never moves
    /// backwards. Real becomes the baseline that the next Update measures elapsed time from.
    /// </summary>
    public void UpdateServerTime(int stime, float real)
    {
        if (Paused)
            return;
        if (_serverTimeStamp == 0)
        {
            _serverFlag = true;
            deltaTimestamp = GetCurrentTimeUnix() - stime;
        }
        else if (_serverTimeStamp >= stime)
            return;
        _serverTimeStamp = stime;
        // Restart the fractional count from the fresh stamp.
        _tempTimeDelta = 0;

        _realtime = real;
    }

    public TimerItem QueryTimer(string name)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            _tempTick = _list[i];
            if (_tempTick.Name == name)
                return _list[i];
        }

        return null;
    }

    /// <summary>
    /// Get-or-create: returns the existing timer with this name or adds a new empty one.
    /// </summary>
    public TimerItem GetTimer(string name)
    {
        _tempTick = QueryTimer(name);
        if (_tempTick == null)
        {
            _tempTick = new TimerItem(name);
            _list.Add(_tempTick);
        }


        return _tempTick;
    }

    /// <summary>
    /// Clears and removes at once, and only the first match.
    /// </summary>
    public void RemoveTimer(string name)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i].Name == name)
            {
                _list[i].Dispose();
                _list.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Leaves _list unchanged, so a call made from a callback during Update does not shift the
    /// indices Update is walking. The callbacks are marked finished and dropped; TimerItem.Update
    /// removes them, and then Update removes the empty timer.
    /// </summary>
    public void SafeRemoveTimer(string name)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i].Name == name)
            {
                _list[i].SafeRemove();
                break;
            }
        }
    }

    public void SafeRemoveAll()
    {
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].SafeRemove();
        }
    }

    /// <summary>
    /// Example: with _realtime 10.0 and real 11.5, _tempTimeDelta becomes 1.5, so the stamp gains
    /// one second and 0.5 carries over. The test is strictly greater than 1, so exactly 1.0 waits a
    /// frame.
    /// </summary>
    public void Update(float delta, float real)
    {
        if (_serverFlag)
        {
            float d = real - _realtime;
            _tempTimeDelta += d;
            _realtime = real;

            while (_tempTimeDelta > 1)
            {
                _tempTimeDelta -= 1;
                _serverTimeStamp++;
            }
        }

        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].Update(delta);
        }

        // Removal is a separate pass that advances i only when an entry is kept, so removing never
        // skips the next entry.
        for (int i = 0; i < _list.Count;)
        {
            if (_list[i].AllFinish())
            {
                _list.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        // Paused lasts until the end of one Update.
        if (Paused)
            Paused = false;
    }

    public void OnApplicationPause()
    {
        ApplicationPauseTime = UnityEngine.Time.realtimeSinceStartup;
    }

    public void OnApplicationResume()
    {
        // Passes the pause length to each timer; only callbacks registered with realtime false use
        // it.
        float timeDelta = UnityEngine.Time.realtimeSinceStartup - ApplicationPauseTime;
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].OnApplicationResume(timeDelta);
        }
    }

    /// <summary>
    /// Absolute difference as [days, hours, minutes, seconds], e.g. a 90061-second gap gives [1, 1,
    /// 1, 1].
    /// </summary>
    public List<int> DateDiff(int timestamp1, int timestamp2)
    {
        DateTime theDate1 = GetDateTime(timestamp1);
        DateTime theDate2 = GetDateTime(timestamp2);
        List<int> timeDateList = new List<int>();
        TimeSpan ts1 = new TimeSpan(theDate1.Ticks);
        TimeSpan ts2 = new TimeSpan(theDate2.Ticks);
        TimeSpan ts = ts1.Subtract(ts2).Duration();
        timeDateList.Add(ts.Days);
        timeDateList.Add(ts.Hours);
        timeDateList.Add(ts.Minutes);
        timeDateList.Add(ts.Seconds);
        return timeDateList;
    }

    public static long GetTimeStamp(System.DateTime time)
    {
        return ConvertDateTimeToInt(time);
    }

    /// <summary>
    /// Seconds since the locally converted epoch, truncated toward zero; the string overload uses
    /// DateTime.Parse, which throws FormatException on unparsable text.
    /// </summary>
    public static long ConvertDateTimeToInt(System.DateTime time)
    {
        System.DateTime startTime =
            TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); //当地时区
        var results = (long) (time - startTime).TotalSeconds;
        return results;
    }

    public static long ConvertDateTimeToInt(string time)
    {
        return ConvertDateTimeToInt(System.DateTime.Parse(time));
    }
    
    /// <summary>
    /// Seconds are normalised into larger units, e.g. 3725 becomes 1 hour 2 minutes 5 seconds.
    /// </summary>
    public static TimeSpan SecondsToTimeSpan(int sec)
    {
        return new TimeSpan(0,0,0,sec,0);
    }
}

/// <summary>
/// A named group of callbacks; AllFinish is true once Update has removed every finished callback,
/// or if none were registered.
/// </summary>
public class TimerItem
{
    /// <summary>
    /// Fires its callback with _param when real time since _startRealTime reaches the interval; the
    /// delta argument is not used. A positive _times counts the calls left; 0 or a negative value
    /// repeats forever.
    /// </summary>
    private class CallItem
    {
        private float _interval;
        private int _times;
        private Action<object> _callback;
        private string _module;
        private string _func;
        private object _param;
        private float _remainTime;
        private bool _isFinish = false;
        private float _startRealTime;
        private bool _realTimeDrive = true;

        public System.Action<object> CallBack
        {
            get { return _callback; }
        }

        public string Module
        {
            get { return _module; }
        }

        public string Func
        {
            get { return _func; }
        }

        /// <summary>
        /// Also drops the callback, so a finished item can no longer invoke it or match
        /// RemoveCallBack.
        /// </summary>
        public bool isFinish
        {
            set
            {
                _isFinish = value;
                _callback = null;
            }
        }

        public CallItem(float interval, int times, Action<object> callback, object param, bool realtime)
        {
            _interval = interval;
            _times = times;
            _callback = callback;
            _param = param;
            _remainTime = interval;
            _startRealTime = UnityEngine.Time.realtimeSinceStartup;
            _realTimeDrive = realtime;
        }

        private void InvokeCallBack()
        {
            if (_callback != null)
            {
                _callback(_param);
            }
        }

        /// <summary>
        /// Only items not driven by real time move their start forward by the pause, so the paused
        /// span is not counted. Real-time items catch up on the next Update.
        /// </summary>
        public void OnApplicationResume(float realdelta)
        {
            if (_realTimeDrive)
                return;
            _startRealTime += realdelta;
        }

        public bool Update(float delta)
        {
            if (_isFinish)
            {
                return true;
            }

            var realDelta = UnityEngine.Time.realtimeSinceStartup - _startRealTime;
            if (_interval <= 0)
            {
                InvokeCallBack();
                if (_times > 0)
                {
                    _times--;
                    if (_times <= 0)
                    {
                        _isFinish = true;
                    }
                }
            }
            else
            {
                // Catch-up loop, e.g. interval 1 with 3.5 s elapsed fires three times, advances
                // the start by 3 and carries 0.5. With _times 2 the loop still runs three times
                // but calls back only twice.
                while (realDelta >= _interval)
                {
                    realDelta -= _interval;
                    _startRealTime += _interval;
                    //第一次间隔执行
                    if (!_isFinish)
                    {
                        InvokeCallBack();
                    }

                    //多次执行
                    if (_times > 0)
                    {
                        _times--;
                        if (_times <= 0)
                        {
                            _isFinish = true;
                        }
                    }
                }
            }

            return _isFinish;
        }

        public void finish()
        {
            _isFinish = true;
        }
    }

    private string _name;
    private List<CallItem> _list;
    private CallItem _tempItem;

    public string Name
    {
        get { return _name; }
    }

    public TimerItem(string name)
    {
        _list = new List<CallItem>();
        _name = name;
    }

    /// <summary>
    /// The index advances only when an item is kept. The Count check covers a callback that
    /// shortened the list, e.g. through Dispose clearing it.
    /// </summary>
    public void Update(float delta)
    {
        for (int i = 0; i < _list.Count;)
        {
            _tempItem = _list[i];
            if (_tempItem.Update(delta))
            {
                if (_list.Count > i)
                {
                    _list.RemoveAt(i);
                }
            }
            else
            {
                i++;
            }
        }
    }

    public bool AllFinish()
    {
        if (_list.Count <= 0)
            return true;
        return false;
    }

    public void OnApplicationResume(float timeDelta)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            _tempItem = _list[i];
            _tempItem.OnApplicationResume(timeDelta);
        }
    }

    public void SafeRemove()
    {
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].isFinish = true;
        }
    }

    public void Dispose()
    {
        _list.Clear();
    }

    /// <summary>
    /// A non-positive interval is ignored. The first call comes one interval after registration,
    /// not immediately.
    /// </summary>
    public void RegistCallBack(float interval, int times, Action<object> callback, object param = null, bool realtime = true)
    {
        if (interval <= 0)
            return;
        _list.Add(new CallItem(interval, times, callback, param, realtime));
    }

    /// <summary>
    /// Matches by delegate equality and finishes every match, not just the first; Update removes
    /// them later.
    /// </summary>
    public void RemoveCallBack(Action<object> callback)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            _tempItem = _list[i];
            if (_tempItem.CallBack != null && _tempItem.CallBack == callback)
            {
                _tempItem.finish();
            }
        }
    }
}
