/*
 * Serializable buff row with display and animation fields, flags such as is_debuff, a time, and
 * for each stat a float _factor paired with an int _plus. The class_type and update_interval
 * fields are arrays, and args is a free string.
 */
using System;

[Serializable]
public class config_buff
{
		public int id;
		public string name; 
		public string des; 
		public string icon; 
		public int sound; 
		public int fx; 
		public string anim; 
		public int wrap_mode; 
		public int type; 
		public int priority; 
		public int is_debuff;
	
		public int unusual;
		public float time;
		public float attack_factor;
		public int attack_plus;
		public float hp_factor;
		public int hp_plus;
		public float maxhp_factor;
		public int maxhp_plus;
		public float def_factor;
		public int def_plus;
		public float cri_dmg_factor;
		public int cri_dmg_plus;
		public float tenacity_factor;
		public int tenacity_plus;
		public float penetrate_factor;
		public int penetrate_plus;
		public float cri_ratio_factor;
		public int cri_ratio_plus;
		public float attack_speed_factor;
		public int attack_speed_plus;
		public float hp_recover_factor;
		public int hp_recover_plus;
		public float move_speed_factor;
		public int move_speed_plus;
		public string[] class_type;
		public float[] update_interval; 
		public string args;
		/// <summary>
		/// Starts at 20 on a newly constructed instance.
		/// </summary>
		public int anim_priority = 20;
}
