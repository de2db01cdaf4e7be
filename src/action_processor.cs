/*
 * Base for frame actions and the fallback for unmapped ones. Effect calls init and then begin when
 * a frame starts, calls update each frame inside its window (true ends it early), and calls end on
 * finish; every default does nothing.
 */
using TinySkill;
using UnityEngine;

public class action_processor
{
    protected Effect _effect;
    protected config_skill_frame _frame;
    public virtual void init(Effect effect, config_skill_frame frame)
    {
        _effect = effect;
        _frame = frame;
    }

    virtual public void begin() { }

    virtual public bool update(float current_skill_frame) { return false; }

    virtual public void end() { }

    public config_skill_frame frame
    {
        get { return _frame; }
    }

    virtual public bool cant_move { get { return false; } }
    virtual public bool cant_rotate { get { return false; } }
    virtual public bool cant_control { get { return false; } }

    // 打断一个技能的播放
    virtual public void interrupt() { end(); }
}
