/*
 * Runs a battler's behaviour-tree AI and answers the skill and target queries that the tree's
 * nodes can call. SetAI records the tree id and asset. OnAttach binds the owner and, for enemies,
 * subscribes to tile walkability changes. Update clones the matching Node_Root on an active tick,
 * then executes it each frame. The skill and Cal* queries scan GameMap.Instance.actors for
 * battlers on the owner's map, and some sort the result in place. They share the temp field: Cal*
 * methods assign a fresh list, but SelectSkill clears whatever list temp currently holds, which
 * can be one a Cal* call already returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BT2;
using Fighting.PathFind;
using TinySkill;


public class AIController
{
	/// <summary>
	/// Set by SetAI; while false, Update neither builds nor runs the tree.
	/// </summary>
	public bool isActive;
	protected GameBattler owner;
	/// <summary>
	/// Per-owner clone of the tree, null until Update finds a root whose id equals ai_id.
	/// </summary>
	protected Node_Root aiNode;
	protected int ai_id;
	protected NodeAsset aiAsset;
	/// <summary>
	/// Last result of GetStrightBlock; CheckPathBlocked compares against it and acts only when it
	/// flips.
	/// </summary>
	public bool pathBlocked;
	List<GameBattler> temp = new List<GameBattler>();
	/// <summary>
	/// Raised by SetDirty and cleared in Update when the tree finishes while the owner is moving.
	/// </summary>
	bool _dirty = true;
	public void SetDirty()
	{
		_dirty = true;
	}


	/// <summary>
	/// Only stores the id and asset; an already cloned aiNode is kept, because Update clones only
	/// while aiNode is null.
	/// </summary>
	public void SetAI(int ai)
	{
		ai_id = ai;
		aiAsset = Data.BTree;
		isActive = true;
	}

	/// <summary>
	/// The subscription is made only for enemies, matching the condition OnDettach uses to
	/// unsubscribe. CheckPathBlocked then sets pathBlocked for the new owner.
	/// </summary>
	public virtual void OnAttach(GameBattler gb)
	{
		owner = gb;
		if (owner.aType == ActorType.Enemy)
		{
			owner.mapData.pathFinding.onTilesWalkable += OnTilesWalkable;
		}
		CheckPathBlocked();
	}
	
	/// <summary>
	/// Clears the owner's path when a changed tile on a row with larger y than the owner offers an
	/// x closer to the owner, or to the path's final tile, than the path's waypoint on that row.
	/// Example: owner at x=2, waypoint on row 5 at x=6, changed tile (3,5): |2-3|=1 &lt; |2-6|=4,
	/// so the path is cleared. The first such match ends the scan.
	/// </summary>
	public void OnTilesWalkable(PathCore path)
	{
        // An empty path has no final tile to read for tarp and nothing to replan.
        if (owner.WalkPath.Count <= 0)
        {
            return;
        }
        Point curp = owner.GetMapPoint();
        Point tarp = owner.mapData.GetMapPoint(owner.WalkPath[owner.WalkPath.Count - 1]);
		for(int i = 0; i < path.changeTile.Count; i++)
		{
			Point tp = path.changeTile[i];
			if(tp.y > curp.y)
			{
				 for(int j = 0; j < owner.WalkPath.Count; j++)
				{
					Point wp = owner.mapData.GetMapPoint(owner.WalkPath[j]);
					if(wp.y == tp.y)
					{
						if(Mathf.Abs(curp.x - tp.x) < Mathf.Abs(curp.x - wp.x) || Mathf.Abs(tarp.x - tp.x) < Mathf.Abs(tarp.x - wp.x))
						{
							owner.ClearPath();
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The path is cleared only when the blocked state changes. On becoming unblocked, the Unusual
	/// entry with id 32 is also removed.
	/// </summary>
	public void CheckPathBlocked()
	{
		Point target;
		bool res = owner.mapData.pathFinding.GetStrightBlock(owner.GetMapPoint(), out target);
		if(pathBlocked != res)
		{
			owner.ClearPath();
			pathBlocked = res;
			if(!pathBlocked)
			{
				owner.Unusual.RemoveUnusual(32);
			}
		}
	}

	/// <summary>
	/// Acts only when gb is the attached owner. Nulling aiNode means a later attach and Update
	/// clone a fresh tree.
	/// </summary>
	public virtual void OnDettach(GameBattler gb)
	{
		if (owner != null && gb != null && owner == gb)
		{
			if (owner.aType == ActorType.Enemy)
			{
				owner.mapData.pathFinding.onTilesWalkable -= OnTilesWalkable;
			}
			owner = null;
			aiNode = null;
		}
	}

	public virtual void Update(float delta)
	{
        if (owner != null && owner._dead)
        {
            return;
        }
		if(isActive && owner != null)
		{
			if (aiNode != null)
			{
				// Finish or Success resets the tree so the next frame starts again from the root.
				EResult result = aiNode.Exec(Time.deltaTime);
				if(result == EResult.Finish || result == EResult.Success)
				{
					aiNode.ResetState();
					if(owner.Moving())
					{
						_dirty = false;
					}
				}
			}

			// This runs after the exec block, so a freshly cloned tree first executes on the next
			// Update. The deep clone keeps node state apart from the shared asset, and userObject
			// gives nodes the owner.
			if(aiNode == null && aiAsset != null)
			{
				foreach (Node_Root node in aiAsset.nodes)
				{
					if (node.id == ai_id)
					{
						aiNode = node.DeepClone() as Node_Root;
						aiNode.userObject = owner;

						aiNode.ResetState();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Range entries are offsets from the owner's TilePos. Returns true if any battler of atype on
	/// the owner's map stands exactly on one of them. Example: owner at (4,4) with offset (0,1)
	/// matches an actor at (4,5). An empty range returns false.
	/// </summary>
	public bool ActorInRange(List<Vector2Int> range, ActorType atype)
	{
		if(range.Count > 0)
		{
			Point path = owner.TilePos;
			for(int i = 0; i < GameMap.Instance.actors.Count; i++)
			{
				if(GameMap.Instance.actors[i].aType == atype)
				{
					GameBattler gb = GameMap.Instance.actors[i] as GameBattler;
					if(gb != null && gb.mapData == owner.mapData)
					{
						Point other = gb.TilePos;
						for(int j = 0; j < range.Count; j++)
						{
							if(new Point(path.x + range[j].x, path.y + range[j].y) == other)
							{
                                return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Finds the skill by id in sortSkills and sets it as current only if at least one battler on
	/// the same map passes TargetValid. MaxTarget only ends the scan early. An unknown id changes
	/// nothing.
	/// </summary>
	public void SelectSkillTarget(int skillid)
	{
		for(int i = 0; i < owner.sortSkills.Count; i++)
		{
			Skill skill = owner.sortSkills[i];
			if(skill.id == skillid)
			{
				bool flag = false;
				for(int j = 0; j < GameMap.Instance.actors.Count; j++)
				{
					if(GameMap.Instance.actors[j] is GameBattler)
					{
						GameBattler gb = GameMap.Instance.actors[j] as GameBattler;
						if(gb.mapData == owner.mapData && skill.TargetValid(owner, gb, true))
						{
							flag = true;
							if(skill.MaxTarget())
							{
								break;
							}
						}
					}
				}

				if(!flag)
					break;

				owner.SetCurSkill(skill.id);
				
				break;
			}
		}
	}

	/// <summary>
	/// Returns the id of the first skill in sortSkills order that is off cooldown, not use-limited
	/// and not the basic attack, with at least one valid target. Deathrattle skills qualify only
	/// while the owner is Dying. Returns -1 otherwise. Sets no current skill.
	/// </summary>
	public int GetAvailableSkill()
	{
		if(owner.state.can_skill())
		{
			int attackId = owner.GetAttackID();
			for(int i = 0; i < owner.sortSkills.Count; i++)
			{
				Skill skill = owner.sortSkills[i];
				if(skill.CD <= 0 && skill.hasUseLimitSkill == false && skill.id != attackId)
				{
					if(!skill.data.isDeathrattle || owner.state.id == EState.Dying)
					{
						for(int j = 0; j < GameMap.Instance.actors.Count; j++)
						{
							if(GameMap.Instance.actors[j] is GameBattler)
							{
								GameBattler gb = GameMap.Instance.actors[j] as GameBattler;
								if(gb.mapData == owner.mapData && skill.TargetValid(owner, gb, false))
								{
									return skill.id;
								}
							}
						}
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Applies the same filters as GetAvailableSkill, but also requires targets to be alive and
	/// attackable. For the first qualifying skill, it collects all valid targets, registers them
	/// and sets the skill as current. Returns false with nothing set when no skill qualifies.
	/// </summary>
	public bool SelectSkill()
	{
		if(owner.state.can_skill())
		{
			int attackId = owner.GetAttackID();
			for(int i = 0; i < owner.sortSkills.Count; i++)
			{
				Skill skill = owner.sortSkills[i];
				if(skill.CD <= 0 && skill.hasUseLimitSkill == false && skill.id != attackId)
				{
					if(!skill.data.isDeathrattle || owner.state.id == EState.Dying)
					{
						bool flag = false;
						temp.Clear();
						for(int j = 0; j < GameMap.Instance.actors.Count; j++)
						{
							if(GameMap.Instance.actors[j] is GameBattler)
							{
								GameBattler gb = GameMap.Instance.actors[j] as GameBattler;
								if(!gb._dead && owner.CanAttackBatter(gb) && gb.mapData == owner.mapData && skill.TargetValid(owner, gb, false))
								{
									flag = true;
									temp.Add(gb);
								}
							}
						}
						
						if(flag)
						{
							if(owner.aType == ActorType.Enemy)
							{
								OrderByEnemy(temp);
							}
							skill.AddSkillTargets(skill, temp, null);
							owner.SetCurSkill(skill.id);
							return true;
						}
					}
				}
			}
		}
        return false;
	}

	/// <summary>
	/// Swaps into index 0 the first battler that holds the tile at the owner's y+1; the rest keep
	/// their order apart from that swap.
	/// </summary>
	public void OrderByEnemy(List<GameBattler> battlers)
	{
		if(owner.aType == ActorType.Enemy)
		{
			Point curPoint = owner.GetMapPoint();
			curPoint.y ++;
			for(int i = 0; i< battlers.Count; i++)
			{
				if(battlers[i].HoldMapPoint(curPoint))
				{
					GameBattler gb = battlers[0];
					battlers[0] = battlers[i];
					battlers[i] = gb;
					return;
				}
			}
		}
	}

	/// <summary>
	/// In-place bubble sort. HpGreater sorts by descending hp, HpLess by ascending hp, and
	/// NearestEnd by ascending Distance2End. Only strict comparisons swap, so ties keep their
	/// order. None leaves the list untouched.
	/// </summary>
	public void ReorderBattler(List<GameBattler> battlers, AIPriorityOrder order)
	{
		if(order != AIPriorityOrder.None)
		{
			GameBattler temp = null;
			for(int i = 0; i < battlers.Count - 1; i++)
			{
				for(int j = 0; j < battlers.Count - 1 - i; j++)
				{
					if((order == AIPriorityOrder.HpGreater && battlers[j].hp < battlers[j+1].hp) ||
					   (order == AIPriorityOrder.HpLess && battlers[j].hp > battlers[j+1].hp) ||
						order == AIPriorityOrder.NearestEnd && battlers[j].Distance2End() > battlers[j + 1].Distance2End())
					{
						temp = battlers[j];
						battlers[j] = battlers[j + 1];
						battlers[j + 1] = temp;
					}
				}
			}
		}
	}

	public List<GameBattler> CalRandomTarget(int skillid)
	{
		return null;
	}

	/// <summary>
	/// Heroes target enemies and enemies target heroes; any other owner type gets an empty list.
	/// Targets in skill range are sorted by ascending Distance2End.
	/// </summary>
	public List<GameBattler> CalNearestEndTarget(int skillid)
	{
		temp = new List<GameBattler>();
		ActorType atype = ActorType.None;
		if(owner.aType == ActorType.Hero)
		{
			atype = ActorType.Enemy;
		}
		else if(owner.aType == ActorType.Enemy)
		{
			atype = ActorType.Hero;
		}
		
		if(atype != ActorType.None)
		{
			Skill skill = owner.GetSkill(skillid);
			if(skill != null)
			{
				for(int i = 0; i < GameMap.Instance.actors.Count; i++)
				{
					if(GameMap.Instance.actors[i].aType == atype)
					{
						GameBattler gb = GameMap.Instance.actors[i] as GameBattler;
						if(owner.CanAttackBatter(gb) && !gb._dead && gb.mapData == owner.mapData && skill.InSkillRange(owner, gb))
						{
							temp.Add(gb);
						}
					}
				}
				
				GameBattler tem = null;
				for(int i = 0; i < temp.Count - 1; i++)
				{
					for(int j = 0; j < temp.Count - 1 - i; j++)
					{
						if(temp[j].Distance2End() > temp[j+1].Distance2End())
						{
							tem = temp[j];
							temp[j] = temp[j+1];
							temp[j+1] = tem;
						}
					}
				}
			}
		}
		return temp;
	}

	/// <summary>
	/// Only hero owners get results. has=true keeps enemies whose EnemyCfg.type equals type; false
	/// keeps all other types.
	/// </summary>
	public List<GameBattler> CalEnemyByType(int skillid, int type, bool has = true)
	{
		temp = new List<GameBattler>();
		Skill skill = owner.GetSkill(skillid);
		if(owner.aType == ActorType.Hero && skill != null)
		{
			for(int i = 0; i < GameMap.Instance.actors.Count; i++)
			{
				if(GameMap.Instance.actors[i].aType == ActorType.Enemy)
				{
					GameBattler gb = GameMap.Instance.actors[i] as GameBattler;
					if(!gb._dead && owner.CanAttackBatter(gb))
					{
						if(has)
						{
							if(gb.mapData == owner.mapData && (gb as GameEnemy).EnemyCfg.type == type
		                  		&& skill.InSkillRange(owner, gb))
							{
								temp.Add(gb);
							}
						}
						else
						{
							if(gb.mapData == owner.mapData && (gb as GameEnemy).EnemyCfg.type != type
		                  		&& skill.InSkillRange(owner, gb))
							{
								temp.Add(gb);
							}
						}
					}
				}
			}
		}
		return temp;
	}

	public List<GameBattler> CalTargetWithBuffInfo(int skillid, int bufftype, bool without = true)
	{
		temp = new List<GameBattler>();
		Skill skill = owner.GetSkill(skillid);
		ActorType atype = ActorType.None;
		
		if(owner.aType == ActorType.Hero)
		{
			atype = ActorType.Enemy;
		}
		else if(owner.aType == ActorType.Enemy)
		{
			atype = ActorType.Hero;
		}
		
		if(atype != ActorType.None && skill != null)
		{
			for(int i = 0; i < GameMap.Instance.actors.Count; i++)
			{
				if(GameMap.Instance.actors[i].aType == atype)
				{
					GameBattler gb = GameMap.Instance.actors[i] as GameBattler;
					if(!gb._dead && owner.CanAttackBatter(gb) && gb.mapData == owner.mapData)
					{
						// && binds tighter than ||: without=true keeps targets lacking the buff
						// type, and false keeps those having it.
						if(gb.HasBuffOfType(bufftype) && !without || !gb.HasBuffOfType(bufftype) && without)
						{
							if(skill.InSkillRange(owner, gb))
							{
								temp.Add(gb);
							}
						}
					}
				}
			}
		}
		return temp;
	}

	/// <summary>
	/// less=true orders by ascending hp, weakest first; false orders by descending hp.
	/// </summary>
	public List<GameBattler> CalTargetWithHP(int skillid, bool less = true)
	{
		temp = new List<GameBattler>();
		ActorType atype = ActorType.None;
		
		if(owner.aType == ActorType.Hero)
		{
			atype = ActorType.Enemy;
		}
		else if(owner.aType == ActorType.Enemy)
		{
			atype = ActorType.Hero;
		}
		
		if(atype != ActorType.None)
		{
			Skill skill = owner.GetSkill(skillid);
			if(skill != null)
			{
				for(int i = 0; i < GameMap.Instance.actors.Count; i++)
				{
					if(GameMap.Instance.actors[i].aType == atype)
					{
						GameBattler gb = GameMap.Instance.actors[i] as GameBattler;
						if(owner.CanAttackBatter(gb) && !gb._dead && gb.mapData == owner.mapData && skill.InSkillRange(owner, gb))
						{
							temp.Add(gb);
						}
					}
				}
				
				GameBattler tem = null;
				for(int i = 0; i < temp.Count - 1; i++)
				{
					for(int j = 0; j < temp.Count - 1 - i; j++)
					{
						if(less && temp[j].hp > temp[j+1].hp || !less && temp[j].hp < temp[j+1].hp)
						{
							tem = temp[j];
							temp[j] = temp[j+1];
							temp[j+1] = tem;
						}
					}
				}
			}
		}
		return temp;
	}
	
	public virtual void Release()
	{
	}
}
