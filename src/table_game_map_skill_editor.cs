/*
 * Inspector settings for the editor map; InitScene reads player_id, hp and maxhp.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class table_game_map_skill_editor : MonoBehaviour
{
    [Title("玩家id")]
    public int player_id = 1;

    [Title("塔id")]
    public int hero_id = 1;
    
    [Title("塔血量")]
    public int hp = 100;
    
    [Title("塔最大血量")]
    public int maxhp = 1000;


  
}
