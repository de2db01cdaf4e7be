/*
 * Lazily created singleton that owns the LevelTrigger list and the set of trigger ids that have
 * fired. Init and AddTrigger build triggers from config. UpdateLogic calls Update on each trigger
 * in list order and records the id of every trigger that ran. LevelTrigger reads that set through
 * CheckTrigger for its prerequisite, and Clear empties both the list and the set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerManager
{
    List<LevelTrigger> _triggers;
    HashSet<int> _triggerSet;
    private static TriggerManager _instance;
    public static TriggerManager Instance
    {
        get
        {
            return _instance ?? (_instance = new TriggerManager());
        }
    }
    public TriggerManager()
    {
        _triggers = new List<LevelTrigger>();
        _triggerSet = new HashSet<int>();
    }

    public void UpdateLogic()
    {
        if (_triggers.Count > 0)
        {
            // The count is read once, so triggers added during this pass wait for the next call;
            // list order also lets an earlier prerequisite unlock a later trigger in the same
            // pass.
            for (int i = 0, count = _triggers.Count; i < count; i++)
            {
                if (_triggers[i].Update())
                {
                    // Ids stay recorded until Clear, even after a trigger is stopped or used up.
                    if (!_triggerSet.Contains(_triggers[i].id))
                    {
                        _triggerSet.Add(_triggers[i].id);
                    }
                }
            }
        }
    }

    public bool CheckTrigger(int id)
    {
        return _triggerSet.Contains(id);
    }
    public void Init(int[] allId, GameStage stage)
    {
        if (allId == null || allId.Length == 0)
        {
            return;
        }
        List<config_trigger> confs = new List<config_trigger>();
        config_trigger conf = null;
        for (int i = 0; i < allId.Length; i++)
        {
            if (Data.Triggers.TryGetValue(allId[i], out conf))
            {
                confs.Add(conf);
            }
        }
        if (confs != null && confs.Count > 0)
        {
            for (int i = 0; i < confs.Count; i++)
            {
                // A times value of 0 means the trigger never runs, so no LevelTrigger is built for
                // it; ids missing from Data.Triggers were already skipped.
                if (confs[i].times != 0)
                {
                    LevelTrigger trigger = new LevelTrigger();
                    trigger.init(confs[i], stage);
                    _triggers.Add(trigger);
                }
            }
        }
    }

    public void AddTrigger(config_trigger data,GameStage stage)
    {
        if(data != null && data.times != 0)
        {
            LevelTrigger trigger = new LevelTrigger();
            trigger.init(data, stage);
            _triggers.Add(trigger);
        }
    }

    public void stopTrigger(int id)
    {
        // Only the last trigger with that id is stopped, and it stays in the list.
        for (int i = _triggers.Count - 1; i >= 0; i--)
        {
            if (_triggers[i].id == id)
            {
                _triggers[i].Stop();
                return;
            }
        }
    }

    public void Clear()
    {
        _triggers.Clear();
        _triggerSet.Clear();
    }
}
