/*
 * Implements a timed effect that one battler (user) places on another (owner), with its settings
 * read from the config row selected by id. on_add must run first: it stores id, user and owner,
 * plays the animation, sound and effect, applies an instant HP change, and builds one Function
 * object per name in class_type by reflection, giving each its own entry of the JSON args. Later
 * calls to update, on_removed, on_prev_variant and on_post_variant are forwarded to every built
 * function in array order, and can_debuff asks each of them. The Function subclasses below the
 * Buff class implement the concrete behaviours: shields, stat gains, HP over time, stored damage
 * and resistances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Buff {
	public int id;
	public GameBattler user;
	public GameBattler owner;

	/// <summary>
	/// Looked up again on every access. Every property below therefore reads the row for the
	/// current id.
	/// </summary>
	public config_buff data {
		get{ return Data.GetBuff(id); }
	}

	Function[] functions;

	/// <summary>
	/// Copied from data.time in on_add and passed as the duration of the visual effect. Nothing in
	/// this file counts it down.
	/// </summary>
	public float time;
	public bool isGrowUp; //能否升级

	public void on_add(GameBattler user, GameBattler owner, int id){
		this.owner = owner;
		this.user = user;
		this.id = id;
        time = data.time;
		if (!string.IsNullOrEmpty (data.anim)) {
			owner.PlayAnimation(data.anim);
		}
		if (data.sound > 0) {
			SoundMgr.Instance.PlaySoundEffect(data.sound);
		}

		{ //特效
			if (data.fx > 0) {
                var e = Data.AllEffects[data.fx];
				owner.PlayEffect(e.eff_path, e.eff_point, time);
			}
		}

		{ //瞬时加血
			// Instant HP change. For example, with hp_factor 0.1, maxHP 1000 and hp_plus 50 the
			// owner gets (int)100 + 50 = 150; the cast truncates toward zero.
			var hp = 0;
			if (hp_factor != 0) {
				hp += (int)(owner.maxHP () * hp_factor);
			}
			if (hp_plus != 0) {
				hp += hp_plus;
			}
			if (hp != 0) {
				owner.ChangeHP (hp);
			}
		}
		if (data.class_type != null && data.class_type.Length > 0) {
			functions = new Function[data.class_type.Length];
			// Any failure while building the functions is only logged, so the buff keeps only the
			// functions that were fully built.
			try{
                // args stays null when the config has no args, and every function then receives
                // null in on_add.
                List<object> args = null;
                if(!string.IsNullOrEmpty(data.args))
                {
                    args = fastJSON.JSON.ToObject<List<object>>(data.args);
                }
                // Type.GetType must resolve each class_type name to a Function subclass; otherwise
                // the call throws inside the try.
                for (var i = 0; i < data.class_type.Length; ++i) {
					var function = Activator.CreateInstance(Type.GetType(data.class_type[i])) as Function;
					function.buff = this;
					// When there are fewer intervals than functions, the last interval is reused.
					// Intervals [1, 2] with three class types give 1, 2, 2. With no intervals,
					// update_interval is 0, which turns off update_logic for that function.
					if (data.update_interval != null && data.update_interval.Length > 0) {
						function.update_interval = i < data.update_interval.Length ? data.update_interval[i] : data.update_interval[data.update_interval.Length - 1];
					} else {
						function.update_interval = 0;
					}
                    // When args is present it must hold one entry per class type. A shorter list
                    // throws at args[i], and the functions after that point are not built.
                    if(args == null){
                        function.on_add(null);
                    }else{
                        function.on_add(args[i]);
                    }
                    functions[i] = function;
				}
			}catch(Exception e){
                Debug.LogError(e.ToString());
                functions = Array.FindAll(functions, f => f != null);
			}
		}
	}

	/// <summary>
	/// Returns false as soon as any function refuses, as Buff_ResistDebuff always does. With no
	/// functions it returns true.
	/// </summary>
	public bool can_debuff(){
		for (var i = 0; functions != null && i < functions.Length; ++i) {
			if (!functions [i].can_add_debuff ()) {
				return false;
			}
		}
		return true;
	}

	WrapMode GetWrapMode(int mode){
		switch(mode){
		case 0:
			return WrapMode.Default;
		case 1:
			return WrapMode.Loop;
		case 2:
			return WrapMode.ClampForever;
		default:
			return WrapMode.Default;
		}
	}

	/// <summary>
	/// Functions are told about the removal first, and then the same data.anim that on_add played
	/// is played again on the owner.
	/// </summary>
	public void on_removed(){
		for (var i = 0; functions != null && i < functions.Length; ++i) {
			functions [i].on_removed();
		}
		if (!string.IsNullOrEmpty (data.anim)) {
			owner.PlayAnimation(data.anim);
		}
	}

	public void on_prev_variant(){
		for (var i = 0; functions != null && i < functions.Length; ++i) {
			functions [i].on_prev_variant();
		}
	}

	public void on_post_variant(){
		for (var i = 0; functions != null && i < functions.Length; ++i) {
			functions [i].on_post_variant();
		}
	}

	/// <summary>
	/// The stat properties below pass the config values through unchanged. This class does not
	/// apply them to the owner.
	/// </summary>
	public float attack_factor {
		get { return data.attack_factor; }
	}

	public int attack_plus {
		get { return data.attack_plus; }
	}

	public float hp_factor {
		get { return data.hp_factor; }
	}

	public int hp_plus {
		get { return data.hp_plus; }
	}

	public float maxhp_factor {
		get { return data.maxhp_factor; }
	}

	public int maxhp_plus {
		get { return data.maxhp_plus; }
	}

	public float def_factor {
		get { return data.def_factor; }
	}

	public int def_plus {
		get { return data.def_plus; }
	}

	public float cri_dmg_factor {
		get { return data.cri_dmg_factor; }
	}

	public int cri_dmg_plus {
		get { return data.cri_dmg_plus; }
	}

	public float tenacity_factor {
		get { return data.tenacity_factor; }
	}

	public int tenacity_plus {
		get { return data.tenacity_plus; }
	}

	public float penetrate_factor {
		get { return data.penetrate_factor; }
	}

	public int penetrate_plus {
		get { return data.penetrate_plus; }
	}

	public float cri_ratio_factor {
		get { return data.cri_ratio_factor; }
	}

	public int cri_ratio_plus {
		get { return data.cri_ratio_plus; }
	}

	public float attack_speed_factor {
		get { return data.attack_speed_factor; }
	}

	public int attack_speed_plus {
		get { return data.attack_speed_plus; }
	}

	public float hp_recover_factor {
		get { return data.hp_recover_factor; }
	}

	public int hp_recover_plus {
		get { return data.hp_recover_plus; }
	}

	public float move_speed_factor {
		get { return data.move_speed_factor; }
	}

	public int move_speed_plus {
		get { return data.move_speed_plus; }
	}

	public void update(float deltaTime){
		for (var i = 0; functions != null && i < functions.Length; ++i) {
			functions [i].Update (deltaTime);
		}
	}

	/// <summary>
	/// Base class for the buff behaviours. The owning Buff sets buff before it calls on_add, so
	/// subclasses can use buff.owner there.
	/// </summary>
	public abstract class Function {
		public Buff buff;
		public float update_interval;
		public virtual void on_add(object arg){}
		public virtual void on_removed(){}
		public virtual void on_prev_variant(){}
		public virtual void on_post_variant(){}
		public virtual bool can_add_debuff(){return true;}
		protected virtual void update_logic(float update_interval){}
		float update_timer;
		/// <summary>
		/// Runs update_logic at most once per call and keeps the leftover time. With an interval of
		/// 1, two calls of 0.6 give 1.2, fire once, and leave 0.2 on the timer.
		/// </summary>
		public void Update(float deltaTime){
			if (update_interval <= 0) {
				return;
			}
			update_timer += deltaTime;
			if (update_timer >= update_interval) {
				update_timer -= update_interval;
				update_logic (update_interval);
			}
		}
	}
}
//-----------------------------------------------------------------
public class Buff_AddShield : Buff.Function {
	Args args;
	/// <summary>
	/// The shield is computed once, from maxHP at add time: a ratio of 0.2 with maxHP 1000 sets
	/// Shield to 200. Removal sets Shield to 0 whatever is left of it.
	/// </summary>
	public override void on_add (object arg){
		base.on_add (arg);
		args = fastJSON.deserializer.ChangeType<Args>(arg);
		var maxHp = buff.owner.maxHP ();
		var shield = (int)(args.ratio * maxHp);
		buff.owner.Shield = shield;
	}
	public override void on_removed (){
		base.on_removed ();
		buff.owner.Shield = 0;
	}
    private class Args
    {
        public float ratio;
    }
}
//-----------------------------------------------------------------
public class Buff_AddStatus : Buff.Function {
	Args args;
	uint availableState;
	public override void on_add (object arg){
	}
	public override void on_removed (){
		base.on_removed ();
	}
	private class Args {
		public int status;
		public float time;
	}
}
//-----------------------------------------------------------------
public class Buff_ChangeAttri : Buff.Function { //一个攻击+a 一个防御+b
	Args args;
	/// <summary>
	/// Attributes change only through update_logic. With update_interval 0 this function never
	/// changes the owner.
	/// </summary>
	public override void on_add (object arg){
		base.on_add (arg);
		args = fastJSON.deserializer.ChangeType<Args>(arg);
	}

	/// <summary>
	/// Running totals of what has been added, so that on_removed takes away exactly that amount. An
	/// att of 5 that fires three times adds 15, and removal then applies -15.
	/// </summary>
	int att;
	int def;
	int ten;
	int pen;

	protected override void update_logic (float update_interval){
		base.update_logic (update_interval);
		this.buff.owner.ChangeExtraAttack (args.att);
		this.buff.owner.ChangeExtraDef (args.def);
		this.buff.owner.ChangeExtraTenacity (args.ten);
		this.buff.owner.ChangeExtraPenetrate (args.pen);

		att += args.att;
		def += args.def;
		ten += args.ten;
		pen += args.pen;
	}
	public override void on_removed (){
		base.on_removed ();
		this.buff.owner.ChangeExtraAttack (-att);
		this.buff.owner.ChangeExtraDef (-def);
		this.buff.owner.ChangeExtraTenacity (-ten);
		this.buff.owner.ChangeExtraPenetrate (-pen);
	}
	private class Args {

		public int att;
		public int def;
		public int ten;
		public int pen;
	}
}
//-----------------------------------------------------------------
public class Buff_ChangeHP : Buff.Function {
	Args args;
	public override void on_add (object arg){
		base.on_add (arg);
		args = fastJSON.deserializer.ChangeType<Args>(arg);
	}
	/// <summary>
	/// A nonzero hp takes precedence and goes through ChangeHP. Otherwise hp is scaled and assigned
	/// directly: 400 with hpratio -0.25 becomes 300.
	/// </summary>
	protected override void update_logic (float update_interval){
		base.update_logic (update_interval);
		if (args.hp != 0) {
			this.buff.owner.ChangeHP (args.hp);
		} else {
			int hp = this.buff.owner.hp;
			hp = (int)(hp * (1f + args.hpratio));
			this.buff.owner.hp = hp;
		}
	}
	private class Args {
		public int hp;
		/// <summary>
		/// hpratio is a fraction of current hp: 1 doubles hp and -1 sets it to zero.
		/// </summary>
		public float hpratio;
	}
}
//-----------------------------------------------------------------
public class Buff_DeepDamage : Buff.Function { //持续死亡伤害
	Args args;
	public int totalDmg;
	/// <summary>
	/// Adds up all damage the owner receives while the buff is active.
	/// </summary>
	public override void on_add (object arg){
		base.on_add (arg);
		args = fastJSON.deserializer.ChangeType<Args>(arg);
		buff.owner.onDamage += OnDamage;
	}
	/// <summary>
	/// The handler is unsubscribed before the total is applied, so the final ApplyDamage is not
	/// added to totalDmg. The damage is applied with a null source.
	/// </summary>
	public override void on_removed (){
		base.on_removed ();
		buff.owner.onDamage -= OnDamage;
		buff.owner.ApplyDamage (null, totalDmg);
	}
	public void OnDamage(GameBattler b, int dmg){
		totalDmg += dmg;
	}
    private class Args
    {
        public float ratio;
    }
}
//-----------------------------------------------------------------
public class Buff_Normal : Buff.Function {
	public Buff_Normal():base(){
	}
}

public class Buff_ResistDebuff : Buff.Function
{
    public override bool can_add_debuff()
    {
        return false;
    }
    /// <summary>
    /// Clears the owner's current debuffs on add. can_add_debuff then blocks new ones for as long
    /// as this buff stays.
    /// </summary>
    public override void on_add(object arg)
    {
        base.on_add(arg);
        buff.owner.RemoveDebuff();
    }
}

public class Buff_ResistStatus : Buff.Function
{
    Args args;
    /// <summary>
    /// The status id is cast to uint and removed again with the same value in on_removed.
    /// </summary>
    public override void on_add(object arg)
    {
        base.on_add(arg);
        args = fastJSON.deserializer.ChangeType<Args>(arg);
        buff.owner.AddResistState((uint)args.status);
    }
    public override void on_removed()
    {
        base.on_removed();
        buff.owner.RemoveResistState((uint)args.status);
    }
    private class Args
    {
        public int status;
    }
}
