/*
 * Holds the lockstep runtime: buffering server frames, a seeded random source, and a logical
 * clock. PendingActionManager stores incoming frames with EnqueueServerComand; ReadyForNextTrun
 * reports whether the needed frame has arrived; NextTurn moves one frame, or a catch-up batch,
 * into currActions; ProcessActions runs them, advancing the turn whenever the action tid rises.
 * PrepareForStart must run first, because NextTurn calls currActions.Clear and ReadyForNextTrun
 * reads serverCommands. RandomManager and TimeLine keep all their state in static fields, shared
 * by every caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PendingActionManager : Singleton<PendingActionManager>
{
    /// <summary>
    /// 一桢的命令集合
    /// </summary>
    public class ServerFrameComand
    {
        private int _frame;
        private float _time;
        private Queue<NetAction> _actions;
        public ServerFrameComand(int frame, float time, Queue<NetAction> actions)
        {
            _frame = frame;
            _time = time;
            _actions = actions;
        }

        public Queue<NetAction> Actions => _actions;

        public int Frame => _frame;
    }

    public int TimeOutTurn { set => _timeOutTurn = value; }
    public int RequestInfoTurn { set => _requestInfoTurn = value; }

    /// <summary>
    /// Actions for the current turn; filled by NextTurn or GetNextActions and drained by
    /// ProcessActions.
    /// </summary>
    Queue<NetAction> currActions = null;

    /// <summary>
    /// 本地来不及处理的桢数据
    /// </summary>
    public List<ServerFrameComand> serverCommands = null;

    /// <summary>
    /// Turn delay: turn T consumes server frame T - 3, so frames arriving a little late still find
    /// the turn waiting; for example, turn 10 runs frame 7.
    /// </summary>
    private readonly int CommandBuffCount = 3;

    /// <summary>
    /// Bounds of the buffered frame numbers, with int.MaxValue and 0 meaning an empty buffer.
    /// </summary>
    public int minFrame = int.MaxValue;
    public int maxFrame = 0;

    /// <summary>
    /// 当前积压的桢数
    /// </summary>
    public int curFrameCount { get { if (serverCommands == null) { return 0; } return serverCommands.Count; } }

    /// <summary>
    /// CurrLockTime stamps when a wait for a missing frame is seen; LastLockTime stamps when the
    /// needed frame was found.
    /// </summary>
    private float LastLockTime = 0f;
    private float CurrLockTime = 0f;

    private bool LockFlag = false;

    /// <summary>
    /// Turn markers, with -1 meaning none; ProcessActions clears each one when the matching turn's
    /// actions run.
    /// </summary>
    int _requestInfoTurn = -1;
    int _timeOutTurn = -1;
    public void PrepareForStart()
    {
        currActions = new Queue<NetAction>();
        minFrame = int.MaxValue;
        maxFrame = 0;
        serverCommands = new List<ServerFrameComand>();
        _requestInfoTurn = -1;
        _timeOutTurn = -1;

        LastLockTime = 0f;
        CurrLockTime = 0f;

        LockFlag = false;
    }

    /// <summary>
    /// 记录每一桢的服务器指令
    /// </summary>
    /// <param name="frame"></param>
    /// <param name="time"></param>
    /// <param name="queue"></param>
    public void EnqueueServerComand(int frame, float time, Queue<NetAction> queue)
    {
        ServerFrameComand serverCommand = new ServerFrameComand(frame, time, queue);
        if (serverCommands == null)
            serverCommands = new List<ServerFrameComand>();

        serverCommands.Add(serverCommand);
        if (frame < minFrame)
            minFrame = frame;
        if (frame > maxFrame)
            maxFrame = frame;
    }

    public void SendPendingAction(NetAction action)
    {
        // In LockFrame mode the action is only stamped with the current turn; in InstantFrame mode
        // it also runs at once, so the action must not be null there.
        if (LockstepManager.instance.mode == FrameModel.LockFrame)
        {
            if (action != null)
            {
                action.tid = LockstepManager.instance.LockStepTurnID;
            }
        }
        else if (LockstepManager.instance.mode == FrameModel.InstantFrame)
        {
            action.tid = LockstepManager.instance.LockStepTurnID;
            action.ExecAction();
        }
    }

    /// <summary>
    /// 执行网络指令
    /// </summary>
    public void ProcessActions()
    {
        if (currActions == null)
            return;
        NetAction action = null;
        int lastTid = 0;

        while (currActions.Count > 0)
        {
            action = currActions.Dequeue();

            if (lastTid != 0)
            {
                if (action.tid > lastTid)
                {
                    LockstepManager.instance.LogicFrame();
                    LockstepManager.instance.LockStepTurnID += 1;
                }
            }

            lastTid = action.tid;
            if (lastTid == _requestInfoTurn)
                _requestInfoTurn = -1;

            // The timeout marker is cleared when the turn just before it runs.
            if (lastTid == _timeOutTurn - 1)
                _timeOutTurn = -1;

            action.ExecAction();
        }

        currActions.Clear();
    }

    public bool ReadyForNextTrun()
    {
        // Warm-up: the first CommandBuffCount turns advance without waiting for server data.
        if (LockstepManager.instance.LockStepTurnID < LockstepManager.FirstLockStepTurnID + CommandBuffCount)
        {
            LockstepManager.instance.LockStepTurnID += 1;
            return false;
        }

        if (serverCommands.Count > 0)
        {
            // The needed frame is the turn minus 2; for example, turn 10 needs frame 8.
            int reqFrame = LockstepManager.instance.LockStepTurnID - CommandBuffCount + 1;
            for (int i = 0; i < serverCommands.Count; i++)
            {
                if (serverCommands[i].Frame == reqFrame)
                {
                    LastLockTime = Time.realtimeSinceStartup;
                    LockFlag = false;
                    return true;
                }
            }
        }

        // Stamps the time when the needed frame is missing.
        if (!LockFlag)
        {
            CurrLockTime = Time.realtimeSinceStartup;
        }
        return false;
    }

    /// <summary>
    /// Drops every buffered frame and returns the first frame to ask for again, the turn minus 2
    /// but at least 1; for example, turn 2 gives 1. It returns 0 when PrepareForStart has not run.
    /// </summary>
    public int PrepareForRequestResend()
    {
        LastLockTime = 0f;
        CurrLockTime = 0f;

        if (serverCommands == null)
            return 0;

        serverCommands.Clear();

        int start = LockstepManager.instance.LockStepTurnID - CommandBuffCount + 1;

        if (start < 1)
            return 1;
        else
            return start;
    }

    /// <summary>
    /// 获取下一桢的命令
    /// </summary>
    public void NextTurn()
    {
        currActions.Clear();
        if (LockstepManager.instance.LockStepTurnID < LockstepManager.FirstLockStepTurnID + CommandBuffCount)
        {
            // 不需要进行处理
            return;
        }

        else
        {
            if (curFrameCount > CommandBuffCount + 1)
            {
                GetNextActions();
                return;
            }
            else
            {
                int frame = LockstepManager.instance.LockStepTurnID - CommandBuffCount;
                if (frame < 1)
                    return;

                for (int i = 0; i < serverCommands.Count; i++)
                {
                    ServerFrameComand fc = serverCommands[i];

                    if (fc.Frame == frame)
                    {
                        // The count is read before dequeuing, because each Dequeue shrinks the
                        // queue.
                        int length = fc.Actions.Count;
                        for (int j = 0; j < length; j++)
                        {
                            NetAction action = fc.Actions.Dequeue();
                            action.tid = frame;
                            currActions.Enqueue(action);
                        }
                        serverCommands.Remove(fc);
                        UpdateFrameBound();
                        return;
                    }
                }
            }
        }
    }

    private string debugStr = "";
    /// <summary>
    /// 获取下一桢的命令
    /// </summary>
    private void GetNextActions()
    {
        int frame = LockstepManager.instance.LockStepTurnID - CommandBuffCount;

        currActions.Clear();

        if (curFrameCount > CommandBuffCount + 1)
        {
            int actionCount = curFrameCount - CommandBuffCount;
            if (actionCount > 30)
                actionCount = 30;

            int newFrameCount = 0;
            for (int i = frame; i < frame + actionCount; i++)
            {
                bool flag = false;
                for (int j = 0; j < serverCommands.Count; j++)
                {
                    ServerFrameComand fc = serverCommands[j];
                    if (fc.Frame == i)
                    {
                        flag = true;

                        int length = fc.Actions.Count;
                        for (int k = 0; k < length; k++)
                        {
                            NetAction action = fc.Actions.Dequeue();
                            action.tid = i;
                            currActions.Enqueue(action);
                        }
                        serverCommands.Remove(fc);

                        newFrameCount++;

                        break;
                    }
                }
                if (!flag)
                    break;
            }

            UpdateFrameBound();
        }
    }

    /// <summary>
    /// Rescans the buffer after removals; an empty buffer gives int.MaxValue and 0, matching
    /// PrepareForStart.
    /// </summary>
    private void UpdateFrameBound()
    {
        int min = int.MaxValue;
        int max = 0;
        for (int i = 0; i < serverCommands.Count; i++)
        {
            ServerFrameComand fc = serverCommands[i];
            if (fc.Frame < min)
                min = fc.Frame;
            if (fc.Frame > max)
                max = fc.Frame;
        }
        minFrame = min;
        maxFrame = max;
    }

    public void GetPlayBackActions(int turn)
    {

    }
}

/// <summary>
/// Linear congruential generator modulo 2^31 - 1, with state shared by all callers, so the same
/// seed always yields the same sequence.
/// </summary>
public class RandomManager
{
    private static readonly long a = 46337;
    private static readonly long m = (long)Math.Pow(2, 31) - 1;
    private static readonly long c = 146279;
    private static long _seed = -1L;

    private static long oldValue = -1;
    private static long newValue = -1;

    public static long seed { get { return _seed; } }

    public static void Seed(long seed = -1)
    {
        // A seed of 0 or below takes the clock ticks modulo m instead.
        if (seed > 0)
        {
            _seed = seed;
            oldValue = _seed;
        }
        else
        {
            _seed = DateTime.UtcNow.Ticks % m;
            oldValue = _seed;
        }
    }

    private static long Alg()
    {
        // The generator seeds itself from the clock on first use if Seed was never called.
        if (_seed < 0)
            Seed();
        // oldValue * a must stay within long: any seed below m keeps the product near 2^46. A
        // tick seed is reduced below m first, and after each step every value is below m.
        newValue = (oldValue * a + c) % m;
        oldValue = newValue;
        return oldValue;
    }

    /// <summary>
    /// Returns Alg() / m, which is below 1 in double precision; the float cast can still round
    /// values near 1 up to 1.0.
    /// </summary>
    public static float Rand()
    {
        return (float)((double)Alg() / m);
    }

    public static float Range(float min, float max)
    {
        var temp = (float)((double)Alg() / m) * (max - min) + min;
        Mathf.Clamp(temp, min, max);
        return temp;
    }

    /// <summary>
    /// Max is exclusive; for example, Range(0, 6) with a fraction of 0.5 gives floor(3.0) + 0 = 3.
    /// A result that rounds up to max, or any call where max &lt;= min, returns min.
    /// </summary>
    public static int Range(int min, int max)
    {
        var choose = (int)Math.Floor((float)((double)Alg() / m) * ((float)max - (float)min)) + min;
        if (choose < min || choose >= max)
        {
            choose = min;
        }
        return choose;
    }
}

/// <summary>
/// Static logical clock for battle. Step advances Pos by the step value times the scale, rounding
/// through FloatUtils.Round, and exposes the rounded advance as Delta. Pauses are counted in Step
/// calls, and slow-motion windows are measured in Pos units.
/// </summary>
public class TimeLine
{
    /// <summary>
    /// Mathf.Lerp clamps t to the range 0 to 1, so with t = 6 each Step sets the scale straight to
    /// the target.
    /// </summary>
    public const float TIME_SCALE_SPEED = 6f;

    static float _timestamp = 0f;
    static float _position = 0f;
    static float _scaleFinishTimes = 0f;
    static float _scaleTarget;
    static float _realTime = 0f;
    static float _scale = 1f;
    static float _deltaPos = 0f;
    static float _lastScale = 0f;
    static int _pauseFrames = 0;
    static float _baseSpeed = 1f;
    /// <summary>
    /// 获取每桢的时间
    /// </summary>
    public static float Delta => _deltaPos;

    public static float Scale { get => _scale; set => _scale = value; }
    public static float Real => _realTime;
    public static float Pos => _position;

    /// <summary>
    /// 初始化为每桢的时间为0，其他为1
    /// </summary>
    public static void Reset()
    {
        _timestamp = Time.realtimeSinceStartup;
        _position = 0;
        _deltaPos = 0;
        _baseSpeed = 1f;
        _scale = 1;
        _scaleFinishTimes = 0f;
        _scaleTarget = 1f;
        Time.timeScale = 1f;
        _pauseFrames = 0;
    }

    /// <summary>
    /// Position advances with the scale current at the start of the call, so a paused call moves
    /// nothing. The call returns false while pause frames remain, except on the call that ends the
    /// pause and restores the saved scale.
    /// </summary>
    public static bool Step(float value)
    {

        _position = FloatUtils.Round(_position);
        float before = _position;
        _position += value * _scale;
        _position = FloatUtils.Round(_position);
        _deltaPos = _position - before;
        _deltaPos = FloatUtils.Round(_deltaPos);
        _realTime += value;
        if (_pauseFrames > 0)
        {
            _pauseFrames--;
            if (_pauseFrames == 0)
            {
                _scale = _lastScale;
                Time.timeScale = _lastScale;
            }
            else
                return false;
        }
        else
        {
            // While a TimeScale window is open, the scale is held at the target; once Pos passes
            // the window's end, the scale resets once to the base speed, and a zero
            // _scaleFinishTimes marks that reset as done.
            if (_scaleFinishTimes > Pos)
            {
                _scale = Mathf.Lerp(_scale, _scaleTarget, TIME_SCALE_SPEED);
                Time.timeScale = Mathf.Lerp(_scale, _scaleTarget, TIME_SCALE_SPEED);
            }
            else if (_scaleFinishTimes > 0)
            {
                _scaleFinishTimes = 0f;
                _scale = 1f * _baseSpeed;
                Time.timeScale = 1f * _baseSpeed;
            }
        }

        return true;
    }

    /// <summary>
    /// Accepts speeds above 0 up to 32. Every stored scale is multiplied by the ratio of the new to the
    /// old base speed, e.g. going from 1 to 2 doubles a 0.5 slow-motion scale to 1.
    /// </summary>
    public static void SpeedUp(float speed)
    {
        if (speed > 32f || speed <= 0)
            return;
        // Shortens the lockstep frame length in step with the speed, so logic turns come faster as
        // well.
        LockstepManager.CurrFrameLength = LockstepManager.FrameLength / speed;
        float ratio = speed / _baseSpeed;
        _baseSpeed = speed;
        _lastScale *= ratio;
        _scale *= ratio;
        _scaleTarget *= ratio;
        Time.timeScale = _baseSpeed;
    }

    /// <summary>
    /// Rescales the current scale, Unity's timeScale and, during a pause, the saved scale by the
    /// ratio of new to old base speed; unlike SpeedUp, it leaves the frame length and _scaleTarget
    /// unchanged and does not check the range.
    /// </summary>
    public static void ChangeTimeSpeed(float speed)
    {
        if (_pauseFrames > 0)
        {
            _lastScale *= speed / _baseSpeed;
        }
        _scale *= speed / _baseSpeed;
        Time.timeScale *= speed / _baseSpeed;
        _baseSpeed = speed;
    }

    /// <summary>
    /// Freezes for the given number of Step calls. The prior scale is saved only if it was above 0,
    /// so a pause during a pause keeps the original scale.
    /// </summary>
    public static void Pause(int frame)
    {
        _pauseFrames = frame;
        if (_scale > 0)
        {
            _lastScale = _scale;
        }
        _scale = 0;
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Opens a window of `times` Pos units that starts at `begin` and is held at `scale`, both
    /// multiplied by the base speed. During a pause, the start scale is saved for when the pause
    /// ends; for example, base 2 with begin 0.5 gives scale 1.
    /// </summary>
    public static void TimeScale(float begin, float scale, float times)
    {
        _scaleFinishTimes = TimeLine.Pos + times;
        _scaleTarget = scale * _baseSpeed;
        if (_pauseFrames == 0)
        {
            _scale = begin * _baseSpeed;
            Time.timeScale = begin * _baseSpeed;
        }
        else
        {
            _lastScale = begin * _baseSpeed;
        }
    }
}
