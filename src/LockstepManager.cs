using UnityEngine;

/// <summary>
/// The battle's turn counter. Turns count from FirstLockStepTurnID; a logic frame is FrameLength of
/// game time and lasts CurrFrameLength of real time (shorter when the battle is sped up). Battles
/// run in InstantFrame mode unless switched to LockFrame.
/// </summary>
public class LockstepManager
{
    public const int FirstLockStepTurnID = 1;
    public const float FrameLength = 1f / 30f;
    public static float CurrFrameLength = FrameLength;

    private static LockstepManager _instance;

    public static LockstepManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LockstepManager();
            }
            return _instance;
        }
    }

    public FrameModel mode = FrameModel.InstantFrame;
    public int LockStepTurnID = FirstLockStepTurnID;

    private float _gathered;

    /// <summary>
    /// The per-frame tick: real time gathers, and each CurrFrameLength of it runs one logic frame.
    /// </summary>
    public void Update(float delta)
    {
        _gathered += delta;
        while (_gathered >= CurrFrameLength)
        {
            _gathered -= CurrFrameLength;
            LogicFrame();
        }
    }

    /// <summary>
    /// Advances the battle by one logic frame: the time line steps and the current map ticks.
    /// </summary>
    public void LogicFrame()
    {
        TimeLine.Step(FrameLength);
        if (GameMap.Instance != null)
        {
            GameMap.Instance.UpdateLogic(TimeLine.Delta);
        }
    }
}
