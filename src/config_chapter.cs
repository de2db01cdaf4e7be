/*
 * Serializable chapter row holding an icon, a resource and the id of the next chapter.
 */
using System;

[Serializable]
public class config_chapter
{
		public int id;
		public string icon; 
		public string res; 
		public int next_id; 
}
