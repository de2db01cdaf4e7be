/// <summary>
/// Concrete states built by UnusualCondition. The invincible, stop and violent states take a
/// duration from param[0], count it down in UpdateLogic and switch off at zero; re-adding keeps the
/// longer of the old and new durations. Invincible refuses damage and debuffs and clears existing
/// debuffs when it starts, stop refuses movement and skills and interrupts the current skill, and
/// the animation variant of stop also pauses the animator and returns the owner to Idle when it
/// ends. Violent clears debuffs when it starts.
/// </summary>
public class UnusualDying : BaseUnusual
{
    public override void Init(GameBattler gb, config_unusual_condition _data, object[] param)
    {
        base.Init(gb, _data, param);
    }
}

public class UnusualInvincible : BaseUnusual
{
    private float _time;

    public override void Init(GameBattler gb, config_unusual_condition _data, object[] param)
    {
        base.Init(gb, _data, param);
        // param[0] must be a boxed float; unboxing any other numeric type throws.
        _time = (float)param[0];
    }

    public override bool can_damage()
    {
        return false;
    }

    public override bool can_debuff()
    {
        return false;
    }

    public override void ResetParam(config_unusual_condition _data, object[] param)
    {
        base.ResetParam(_data, param);
        float newTime = (float)param[0];
        // Keeps the longer time, e.g. 1.5 left and a new 3 gives 3, while a new 1 leaves 1.5.
        if (newTime > _time)
            _time = newTime;
        if (!isOn)
            SetOn(true);
    }

    public override void OnAdd()
    {
        base.OnAdd();
        owner.RemoveDebuff();
    }

    public override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);
        // A duration of zero or less is never counted down, so the state lasts until it is removed
        // or its condition fails.
        if (_time > 0f)
        {
            _time -= delta;
            if (_time <= 0f)
            {
                _time = 0f;
                SetOn(false);
            }
        }
    }
}

public class UnusualStop : BaseUnusual
{
    private float _time;

    public override void Init(GameBattler gb, config_unusual_condition _data, object[] param)
    {
        base.Init(gb, _data, param);
        _time = (float)param[0];
    }

    public override bool can_move()
    {
        return false;
    }

    public override bool can_skill()
    {
        return false;
    }

    public override void ResetParam(config_unusual_condition _data, object[] param)
    {
        base.ResetParam(_data, param);
        float newTime = (float)param[0];
        if (newTime > _time)
            _time = newTime;
        if (!isOn)
            SetOn(true);
    }

    public override void OnAdd()
    {
        base.OnAdd();
        // The skill is interrupted after base.OnAdd, so the stop flag is already on the owner when
        // it happens.
        owner.InteruptSkill();
    }

    public override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);
        if (_time > 0f)
        {
            _time -= delta;
            if (_time <= 0f)
            {
                _time = 0f;
                SetOn(false);
            }
        }
    }
}

public class UnusualStopAni : UnusualStop
{
    public override bool can_animate()
    {
        return false;
    }

    public override void OnAdd()
    {
        base.OnAdd();
        owner.PauseAnimator(true);
    }

    public override void OnRemove()
    {
        // The animator resumes before the owner is put back into Idle.
        base.OnRemove();
        owner.PauseAnimator(false);
        owner.ChangeState(EState.Idle);
    }
}

public class UnusualViolent : BaseUnusual
{
    private float _time;

    public override void Init(GameBattler gb, config_unusual_condition _data, object[] param)
    {
        base.Init(gb, _data, param);
        _time = (float)param[0];
    }

    public override void ResetParam(config_unusual_condition _data, object[] param)
    {
        base.ResetParam(_data, param);
        float newTime = (float)param[0];
        if (newTime > _time)
            _time = newTime;
        if (!isOn)
            SetOn(true);
    }

    public override void OnAdd()
    {
        base.OnAdd();
        // Violent keeps the default can_* answers, so it clears debuffs once when it starts but
        // does not refuse new ones.
        owner.RemoveDebuff();
    }

    public override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);
        if (_time > 0f)
        {
            _time -= delta;
            if (_time <= 0f)
            {
                _time = 0f;
                SetOn(false);
            }
        }
    }
}
