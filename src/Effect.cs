/*
 * Runs one cast of a skill as a fixed-rate frame timeline. Init binds the caster, the skill and
 * its config. Each Update turns real time into 1/30 s logic frames through Tick. On each frame,
 * UpdateLogic starts an action_processor for every config frame whose start has passed, updates
 * the live ones until their window closes, and applies any pending Jump. The cast ends once it is
 * past frame_count with no live processors, and End then notifies each remaining processor and the
 * skill. Static helpers collect actors whose hitbox colliders overlap spheres or boxes, and
 * compute damage from the attacker's and target's stats.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TinySkill;
using Random = System.Random;

public class Effect
{
    /// <summary>
    /// Leftover real time, always less than one frame after Tick returns normally; it carries over
    /// between Update calls so no time is lost.
    /// </summary>
    protected float _timer;
    /// <summary>
    /// Maps each frame action to the processor type that UpdateLogic instantiates by reflection. An
    /// action with no entry here, such as LOOP, still gets a base action_processor, which does
    /// nothing but occupies its frame window.
    /// </summary>
    public static Dictionary<SkillFrameAction, Type> ActionProcessors;
    static Effect()
    {
        ActionProcessors = new Dictionary<SkillFrameAction, Type>();
        ActionProcessors[SkillFrameAction.PLAY_SOUND] = typeof(action_play_sound);
        ActionProcessors[SkillFrameAction.ADD_HP] = typeof(action_add_hp);
        ActionProcessors[SkillFrameAction.PLAY_EFFECT] = typeof(action_play_effect);
        ActionProcessors[SkillFrameAction.PLAY_ANIM] = typeof(action_play_anim);
        ActionProcessors[SkillFrameAction.BUFF] = typeof(action_add_buff);
        ActionProcessors[SkillFrameAction.BULLET_ATTACK] = typeof(action_bullet_attack);
        ActionProcessors[SkillFrameAction.ATTACK] = typeof(action_attack);
        ActionProcessors[SkillFrameAction.BULLET_SHOOT] = typeof(action_bullet_shoot);
        ActionProcessors[SkillFrameAction.CARDSKILL_ATTACK] = typeof(action_cardskill_attack);
        ActionProcessors[SkillFrameAction.HIDE_POINT] = typeof(action_hide_point);
        ActionProcessors[SkillFrameAction.RANDOM_TARGET] = typeof(action_random_target);
        ActionProcessors[SkillFrameAction.CHOOSE_TARGET] = typeof(action_choose_target);
    }

    GameBattler _user;
    public GameBattler user
    {
        get { return _user; }
    }

    private Skill _skill;

    public Skill skill
    {
        get { return _skill; }
    }

    private config_skill _effect;

    public config_skill data
    {
        get { return _effect; }
    }

    /// <summary>
    /// Call this before the first Update, because UpdateLogic reads _effect.frames and End calls
    /// skill.SkillDone.
    /// </summary>
    public void Init(GameBattler u, Skill skill)
    {
        _user = u;
        _skill = skill;
        _effect = skill.data;
    }

    /// <summary>
    /// True if any live processor blocks movement; with no live processors it is false. Processors
    /// count only from begin until they are removed in UpdateLogic, so the answer changes from
    /// frame to frame.
    /// </summary>
    public bool cant_move
    {
        get
        {
            for (int i = 0; i < frames.Count; i++)
            {
                if (frames[i].cant_move)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool cant_rotate
    {
        get
        {
            for (int i = 0; i < frames.Count; i++)
            {
                if (frames[i].cant_rotate)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool cant_control
    {
        get
        {
            for (int i = 0; i < frames.Count; i++)
            {
                if (frames[i].cant_control)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The sphere center is in the user's local space and TransformPoint turns it into world space;
    /// only colliders on the "hitbox" layer are tested. Matches are appended to the caller's list,
    /// so calling this with several shapes and the same list builds their union.
    /// </summary>
    public static void OverlapSphere<T>(GameActor user, Sphere sphere, ref List<T> gameActors, Func<T, bool> condition = null) where T : GameActor
    {
        var colliders = Physics.OverlapSphere(user.transform.TransformPoint(sphere.center), sphere.radius,
            LayerMask.GetMask("hitbox"));
        foreach (var j in colliders)
        {
            var j_tga = j.gameObject.GetComponentInParent<table_game_actor>();
            // Each collider is mapped to the table_game_actor on it or a parent. The Contains
            // check adds an actor with several hitbox colliders only once, including across
            // repeated calls on the same list.
            if (j_tga != null && j_tga.actor is T && !gameActors.Contains(j_tga.actor as T))
            {
                if (condition == null || condition(j_tga.actor as T))
                {
                    gameActors.Add(j_tga.actor as T);
                }
            }
        }
    }

    /// <summary>
    /// pos is already in world space, and only sphere.radius is used; sphere.center is ignored
    /// here.
    /// </summary>
    public static void OverlapSphere<T>(Vector3 pos, Sphere sphere, ref List<T> gameActors, Func<T, bool> condition = null) where T : GameActor
    {
        var colliders = Physics.OverlapSphere(pos, sphere.radius,
            LayerMask.GetMask("hitbox"));
        foreach (var j in colliders)
        {
            var j_tga = j.gameObject.GetComponentInParent<table_game_actor>();
            if (j_tga != null && j_tga.actor is T && !gameActors.Contains(j_tga.actor as T))
            {
                if (condition == null || condition(j_tga.actor as T))
                {
                    gameActors.Add(j_tga.actor as T);
                }
            }
        }
    }

    /// <summary>
    /// A null array adds nothing; each sphere is tested in turn against the same list, so
    /// duplicates across spheres are skipped.
    /// </summary>
    public static void OverlapSphere<T>(GameActor user, Sphere[] sphere, ref List<T> gameActors,
        Func<T, bool> condition = null) where T : GameActor
    {
        if (sphere != null)
        {
            for (int k = 0; k < sphere.Length; k++)
            {
                OverlapSphere(user, sphere[k], ref gameActors, condition);
            }
        }
    }

    public static void OverlapBox<T>(GameActor user, Box box, ref List<T> gameActors,
        Func<T, bool> condition = null) where T :  GameActor
    {
        // Physics.OverlapBox takes half extents, so a box.size of (2,1,4) tests half extents
        // (1,0.5,2). The box is rotated with the user and centered in its local space.
        var colliders = Physics.OverlapBox(user.transform.TransformPoint(box.center), box.size / 2, user.rotation,
            LayerMask.GetMask("hitbox"));
        foreach (var j in colliders)
        {
            var j_tga = j.gameObject.GetComponentInParent<table_game_actor>();
            if (j_tga != null && j_tga.actor is T && !gameActors.Contains(j_tga.actor as T))
            {
                if (condition == null || condition(j_tga.actor as T))
                {
                    gameActors.Add(j_tga.actor as T);
                }
            }
        }
    }

    /// <summary>
    /// Same union-over-shapes behavior as the sphere array overload; a null array adds nothing.
    /// </summary>
    public static void OverlapBox<T>(GameActor user, Box[] sphere, ref List<T> gameActors,
        Func<T, bool> condition = null) where T : GameActor
    {
        if (sphere != null)
        {
            for (int k = 0; k < sphere.Length; k++)
            {
                OverlapBox(user, sphere[k], ref gameActors, condition);
            }
        }
    }

    /// <summary>
    /// Returns true once the effect has ended, and calls after that do nothing else. ForceEnd also
    /// makes it return true, but without calling SkillDone.
    /// </summary>
    public bool Update(float deltaTime)
    {
        if (!_start)
        {
            Start();
        }

        if (!_end)
        {
            if (Tick(deltaTime))
            {
                End();
            }
        }

        return _end;
    }

    bool _start = false;
    bool _end = false;
    /// <summary>
    /// Index of the next config frame that has not started yet. UpdateLogic stops at the first
    /// frame whose start has not passed, so a frame listed after a later-starting one waits for it;
    /// this relies on frames being in ascending frame_index order.
    /// </summary>
    int current_frame_index;
    public int loop_count;
    public bool _cancel_loop;
    public void Cancel_Loop()
    {
        _cancel_loop = true;
    }
    //按进程结束当前技能
    public void ForceEnd()
    {
        // Calls interrupt on each live processor (by default that is end) and skips
        // skill.SkillDone, unlike End. The guard makes a second call, or a call after End, do
        // nothing.
        if (!_end)
        {
            for (int i = 0; i < frames.Count; ++i)
            {
                frames[i].interrupt();
            }
            _end = true;
        }
    }
    protected void Start()
    {
        _start = true;
    }

    protected void End()
    {
        _end = true;

        for (int i = 0; i < frames.Count; i++)
        {
            frames[i].end();
        }

        skill.SkillDone();
    }

   /// <summary>
   /// Returns f's length extended by the first LOOP frame that starts at or after f and ends
   /// strictly before f ends. Example: f starts at 10 with length 20, and a LOOP starts at 12 with
   /// length 5 and loop_count 3; this gives 5*3+20 = 35. With no such LOOP it returns
   /// f.frame_length. The LOOP frame's data must be a config_action_loop for the cast to succeed.
   /// </summary>
   public int GetLoopedFrameLength(config_skill_frame f)
    {
        for (int i = 0; i < _effect.frames.Length; i++)
        {
            if (_effect.frames[i].action == SkillFrameAction.LOOP)
            {
                if (_effect.frames[i].frame_index >= f.frame_index && _effect.frames[i].frame_index + _effect.frames[i].frame_length < f.frame_index + f.frame_length)
                {
                    config_action_loop loop = (config_action_loop)_effect.frames[i].data;
                    return _effect.frames[i].frame_length * loop.loop_count + f.frame_length;
                }
            }
        }
        return f.frame_length;
    }
    private List<action_processor> frames = new List<action_processor>();

    /// <summary>
    /// The current logic frame. Tick increments it before UpdateLogic, so the first pass sees 1,
    /// and the strict greater-than there starts a frame_index 0 action on frame 1.
    /// </summary>
    protected int frame_num;
    private int frame_action_count;
    private bool UpdateLogic()
    {
        // Several config frames can start in the same logic frame; each is created, added to the
        // live list, and then initialized and begun.
        while (_effect.frames != null && current_frame_index < _effect.frames.Length && frame_num > _effect.frames[current_frame_index].frame_index)
        {
            config_skill_frame f = _effect.frames[current_frame_index];
            Type ap = null;
            if (ActionProcessors.TryGetValue(f.action, out ap))
            {
                // CreateInstance needs a public parameterless constructor. init runs before begin
                // so that begin can read _effect and frame.
                action_processor processor = Activator.CreateInstance(ap) as action_processor;
                frames.Add(processor);
                processor.init(this, f);
                processor.begin();
            }
            else
            {
                action_processor processor = new action_processor();
                frames.Add(processor);
                processor.init(this, f);
                processor.begin();
            }

            current_frame_index++;
        }

        for (int i = 0; i < frames.Count; i++)
        {
            // A processor stays live while frame_num is below start plus length, and an update
            // returning true ends it early. Example: start 5, length 3: it begins and updates on
            // frame 6, updates on frame 7, and is ended on frame 8 without an update.
            int temp = frames[i].frame.frame_index + frames[i].frame.frame_length;
            if (frame_num < temp)
            {
                if (frames[i].update(frame_num))
                {
                    frames[i].end();
                    removed_frame.Add(frames[i]);
                }
            }
            else if (frame_num >= frames[i].frame.frame_index + frames[i].frame.frame_length)
            {
                // A zero-length action falls here on the same pass that began it, so begin and end
                // happen in one frame.
                frames[i].end();
                removed_frame.Add(frames[i]);
            }
        }

        // Removal is deferred until after the loop so the indices in the update loop do not shift
        // while it runs.
        for (int i = 0; i < removed_frame.Count; i++)
        {
            frames.Remove(removed_frame[i]);
        }

        removed_frame.Clear();

        // The jump is applied after this frame's processors have run, so it takes effect from the
        // next frame. Live processors keep running across a jump.
        if (jump)
        {
            JumpImplement(jump_to_frame_index);
            jump = false;
        }

        // Completion needs frame_num past frame_count and no live processors, so a long-running
        // action keeps the effect alive past frame_count.
        if (frame_num > _effect.frame_count && current_frame_index >= frame_action_count && frames.Count == 0)
        {
            return true;
        }

        return false;
    }

    private bool jump;
    private int jump_to_frame_index;
    /// <summary>
    /// Only records the request; a second call before the next logic frame replaces the target.
    /// </summary>
    public void Jump(int frame_index)
    {
        jump = true;
        jump_to_frame_index = frame_index;
    }

    /// <summary>
    /// Sets frame_num and makes the first config frame at or after the target the next to start.
    /// Example: frames start at 0, 10 and 20, and Jump(10) sets the index to 1; the next tick
    /// reaches frame 11 and starts the frame-10 action. Jumping backward restarts actions as new
    /// processors, while jumping forward skips earlier ones entirely. A target past all frames
    /// starts nothing more.
    /// </summary>
    private void JumpImplement(int frame_index)
    {
	    frame_num = frame_index;
        bool find = false;
        for (int i = 0; i < _effect.frames.Length; i++)
        {
            if (_effect.frames[i].frame_index >= frame_index)
            {
                current_frame_index = i;
                find = true;
                break;
            }
        }
        if (!find)
        {
            current_frame_index = _effect.frames.Length;
        }
    }
    /// <summary>
    /// Logic runs at 30 frames per second, whatever the render rate.
    /// </summary>
    public const float FrameLength = 1/30f;
    /// <summary>
    /// A large deltaTime runs several logic frames in one call; 0.1 s gives about three. The loop
    /// stops as soon as UpdateLogic reports completion, keeping any leftover time.
    /// </summary>
    protected bool Tick(float deltaTime)
    {
        _timer += deltaTime;
        while (_timer >= FrameLength)
        {
            _timer = _timer - FrameLength;
            frame_num++;
            if (UpdateLogic())
            {
                return true;
            }
        }

        return false;
    }
    
    List<action_processor> removed_frame = new List<action_processor>();

    /// <summary>
    /// dtype selects the scaled stat: 1 attack, 4 defense, 2 current hp, 8 maxHp. The product is
    /// truncated toward zero, so attack 120 with ratio 1.5 gives 180. Any other dtype still calls
    /// ApplyDamage, with 0.
    /// </summary>
    public static void Damage(GameBattler owner, GameBattler user, int dtype,float ratio)
    {
        int dmg = 0;
        switch (dtype)
        {
            case 1:
                dmg = (int)(owner.attack() * ratio);
                break;
            case 4:
                dmg = (int)(owner.defense() * ratio);
                break;
            case 2:
                dmg = (int)(owner.hp * ratio);
                break;
            case 8:
                dmg = (int)(owner.maxHp * ratio);
                break;
        }

        user.ApplyDamage(owner,dmg, EAttackType.SkillAttack);
    }

    /// <summary>
    /// SkillAttack scales the stat chosen by damageType with dmg_radio, or uses dmg_radio itself as
    /// a flat amount; it has no miss or critical roll. NormalAttack rolls miss and critical from
    /// both battlers' stats. Any other type applies nothing.
    /// </summary>
    public static void Damage(GameBattler owner, GameBattler user, config_action_attack data, EAttackType type)
    {
        if (type == EAttackType.SkillAttack)
        {
            int dmg = 0;
            if (data.damageType == DamageAttributeType.Attack)
            {
                dmg = (int) (owner.attack() * data.dmg_radio);
            }
            else if(data.damageType == DamageAttributeType.Defense)
            {
                dmg = (int)(owner.defense() * data.dmg_radio);
            }
            else if(data.damageType == DamageAttributeType.Hp)
            {
                dmg = (int)(owner.hp * data.dmg_radio);
            }
            else if(data.damageType == DamageAttributeType.MaxHp)
            {
                dmg = (int) (owner.maxHp * data.dmg_radio);
            }
            else
            {
                dmg = (int)(data.dmg_radio);
            }
            user.ApplyDamage(owner, dmg, type);
        }

        if (type == EAttackType.NormalAttack)
        {
            // A miss needs a positive miss_ratio and a roll below it; it calls MissDamage and
            // deals no damage.
            if (user.miss_ratio() > 0 && RandomManager.Range(0, 100) < user.miss_ratio())
            {
                user.MissDamage();
                return;
            }
            
            // Example: attack 100, defense 50 and penetrate 20 give defense 30 and damage 70. A
            // critical turns that into 105 plus max(0, critical_damage - tenacity), so 30 against
            // 10 gives 125.
            int def = user.defense() - owner.penetrate();
            if (def < 0)
            {
                def = 0;
            }
            
            int dmg = owner.attack() - def;
            // The floor of 1 means a hit that lands always deals damage, even when defense exceeds
            // attack.
            if (dmg < 1)
            {
                dmg = 1;
            }
            int cri = owner.critical_ratio(); 
            var isCri = false;
            if (cri > 0 && RandomManager.Range(0, 100) < cri)
            {
                dmg = (int)(dmg * 1.5f);
                int crid = owner.critical_damage() - user.tenacity();
                if (crid < 0)
                {
                    crid = 0;
                }

                dmg += crid;
                isCri = true;
            }
            user.ApplyDamage(owner, dmg, type, isCri);
        }
    }
}
