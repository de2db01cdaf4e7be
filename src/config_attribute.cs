/*
 * Serializable stat row keyed by id. It holds base values such as hp, att and def, most paired
 * with a _grow field, plus crit_radio, crit_damage and hp_recover.
 */
using System;

[Serializable]
public class config_attribute
{
		public int id;
		public int hp; 
		public int hp_grow; 
		public int att; 
		public int att_grow; 
		public int att_speed; 
		public int att_speed_grow; 
		public int def; 
		public int def_grow; 
		public int crit_radio; 
		public int crit_damage; 
		public int crit_damage_grow; 
		public int tenacity; 
		public int tenacity_grow;
		public int pierce; 
		public int pierce_grow;  
		public int hp_recover; 
		 
		 
}
