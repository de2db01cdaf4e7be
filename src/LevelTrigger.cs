/*
 * Holds one configured trigger: init builds its conditions and its action by reflection from type
 * names in config_trigger. Each Update is throttled by the config interval measured on
 * TimeLine.Pos. It is gated first by an optional prerequisite trigger recorded in TriggerManager,
 * then by the conditions combined with AND or OR. Each run decrements a remaining-run count. Reset
 * restores that count and Stop zeroes it, and init must run before Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelTrigger
{
    //因为关卡系统和引导系统是挂钩的，所以这里就限定GameStage吧，如果要解耦再说
    GameStage stage;
    int _times;
    float _interval;
    int _preId;
    bool _isActive;

    config_trigger _data;
    List<ICondition> _conditions;
    IExec _exec;

    /// <summary>
    /// Starts at 0, so the first Update checks conditions as soon as TimeLine.Pos is at least 0.
    /// </summary>
    float _nextRunTime;
    public int id;
    public LevelTrigger()
    {

    }
    public void init(config_trigger trigger, GameStage _stage)
    {
        stage = _stage;
        _data = trigger;
        id = trigger.id;
        // -1 means unlimited and is stored as int.MaxValue, so the per-run decrement effectively
        // never reaches 0.
        if (trigger.times == -1)
        {
            _times = int.MaxValue;
        }
        else
        {
            _times = trigger.times;
        }
        _conditions = new List<ICondition>();
        if (trigger.conditions != null)
        {
            // Conditions are built from the last config entry to the first; condition i gets
            // conditions_param[i], or null when fewer parameter sets than conditions are given.
            for (int i = trigger.conditions.Length - 1; i >= 0; i--)
            {
                var type = Type.GetType(trigger.conditions[i]);
                if (type != null)
                {
                    ICondition cond = Activator.CreateInstance(type) as ICondition;
                    if (cond != null)
                    {
                        if (i < trigger.conditions_param.Length)
                        {
                            cond.init(stage, trigger.conditions_param[i]);
                        }
                        else
                        {
                            cond.init(stage, null);
                        }
                        _conditions.Add(cond);
                    }
                }
            }
        }
        if (!string.IsNullOrEmpty(trigger.execute))
        {
            var type = Type.GetType(trigger.execute);
            _exec = Activator.CreateInstance(type) as IExec;
            if (_exec != null)
            {
                _exec.init(stage, trigger.execute_param);
            }
        }
    }

    //逻辑更新之后，会检测当前管理器的各个数据
    private bool checkCondition()
    {
        // A nonzero pre_trigger must have fired at least once, as recorded by TriggerManager,
        // before any condition is evaluated.
        if (_data.pre_trigger != 0 && !TriggerManager.Instance.CheckTrigger(_data.pre_trigger))
        {
            return false;
        }
        if (_conditions.Count == 0)
        {
            return true;
        }
        // condition_type 1 requires every condition, and any other value needs just one; both
        // loops stop at the first deciding result, scanning from the list's end.
        if (_data.condition_type == 1)//and
        {
            for (int i = _conditions.Count - 1; i >= 0; i--)
            {
                if (!_conditions[i].check())
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            for (int i = _conditions.Count - 1; i >= 0; i--)
            {
                if (_conditions[i].check())
                {
                    return true;
                }
            }
            return false;
        }
    }


    public bool Update()
    {
        if (_times > 0 && _nextRunTime <= TimeLine.Pos)
        {
            // The interval restarts whenever a check happens, pass or not: with interval 2 at Pos
            // 10, the next check is at Pos 12.
            _nextRunTime = TimeLine.Pos + _data.interval;
            if (checkCondition())
            {
                // Returning true only on an actual run is what lets TriggerManager record this
                // trigger's id.
                _times--;
                _exec.exec();
                return true;
            }
        }
        return false;
    }

    public void Reset()
    {
        if (_data.times == -1)
        {
            _times = int.MaxValue;
        }
        else
        {
            _times = _data.times;
        }
    }

    public void Stop()
    {
        _times = 0;
    }
}
