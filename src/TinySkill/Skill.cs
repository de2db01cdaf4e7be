using System.Collections.Generic;
using Fighting.PathFind;
using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// A battler's (or, for card skills, the player's) instance of a config_skill: its cooldown,
    /// the targets picked for the next cast and the extra bullet modes. Effect runs one cast.
    /// </summary>
    public class Skill
    {
        public int id;
        public config_skill data;
        public bool isNormal;
        /// <summary>
        /// Card skill level; action_cardskill_attack reads damage entry Level - 1.
        /// </summary>
        public int Level = 1;
        public int TroopID;
        /// <summary>
        /// The most targets one cast picks; 0 or less means no limit.
        /// </summary>
        public int AttackCount;
        public List<GameBattler> SkillTargets = new List<GameBattler>();
        public List<ExternMode> allExternModes = new List<ExternMode>();
        /// <summary>
        /// Card skills: the range offsets and the tile they were cast on.
        /// </summary>
        public List<Vector2Int> range;
        public MapTileHolder mapTile;

        private float _cdTime;
        private float _cd;
        private bool _isRandomTarget;
        private int _randomTargetNum;

        public int priority
        {
            get { return data.priority; }
        }

        /// <summary>
        /// Seconds left before the skill can be used again.
        /// </summary>
        public float CD
        {
            get { return _cd; }
        }

        public bool isCardSkill
        {
            get { return data.isCardSkill; }
        }

        public bool hasUseLimitSkill
        {
            get { return data.isUseLimit; }
        }

        public bool IsRandomTarget
        {
            get { return _isRandomTarget; }
        }

        public int RandmonTargetNum
        {
            get { return _randomTargetNum; }
        }

        /// <summary>
        /// The id must be in SkillData.Skill. A new skill is ready at once.
        /// </summary>
        public void Init(int id, bool isNormal = false)
        {
            this.id = id;
            this.isNormal = isNormal;
            data = SkillData.Skill[id];
            _cdTime = data.cd;
            _cd = 0;
            TroopID = data.troop_id;
            AttackCount = data.target_num;
        }

        /// <summary>
        /// Sets the cooldown length and starts it.
        /// </summary>
        public void InitCD(float cd)
        {
            _cdTime = cd;
            _cd = cd;
        }

        /// <summary>
        /// Makes the skill ready now, whatever its cooldown.
        /// </summary>
        public void InitCurrentCD()
        {
            _cd = 0;
        }

        public void ResetCD()
        {
            _cd = _cdTime;
        }

        public void Update(float deltaTime)
        {
            if (_cd > 0)
            {
                _cd -= deltaTime;
                if (_cd < 0)
                {
                    _cd = 0;
                }
            }
        }

        /// <summary>
        /// Called by Effect when a cast ends: the random-target setting lasts one cast, and skills
        /// other than the normal attack pick new targets for their next cast.
        /// </summary>
        public void SkillDone()
        {
            _isRandomTarget = false;
            _randomTargetNum = 0;
            if (!isNormal)
            {
                SkillTargets.Clear();
            }
        }

        public void InitRandomTargetNum(bool isRandom, int num)
        {
            _isRandomTarget = isRandom;
            _randomTargetNum = num;
        }

        /// <summary>
        /// A mode already on the skill keeps its place and takes the new parameters, so modes added
        /// on every cast do not pile up.
        /// </summary>
        public void AddExtMode(BulletType type, params object[] extParams)
        {
            for (int i = 0; i < allExternModes.Count; i++)
            {
                if (allExternModes[i].type == type)
                {
                    allExternModes[i] = new ExternMode(type, extParams);
                    return;
                }
            }
            allExternModes.Add(new ExternMode(type, extParams));
        }

        public bool MaxTarget()
        {
            return AttackCount > 0 && SkillTargets.Count >= AttackCount;
        }

        /// <summary>
        /// Adds live targets in list order, skipping ones already picked (or in curTargets), until
        /// the limit is reached. Returns true when the skill has all the targets it can take.
        /// </summary>
        public bool AddSkillTargets(Skill skill, List<GameBattler> targets, List<GameBattler> curTargets = null)
        {
            if (targets != null)
            {
                for (int i = 0; i < targets.Count && !skill.MaxTarget(); i++)
                {
                    GameBattler t = targets[i];
                    if (t == null || t._dead || skill.SkillTargets.Contains(t))
                    {
                        continue;
                    }
                    if (curTargets != null && curTargets != skill.SkillTargets && curTargets.Contains(t))
                    {
                        continue;
                    }
                    skill.SkillTargets.Add(t);
                }
            }
            return skill.MaxTarget();
        }

        /// <summary>
        /// Drops dead targets and tells whether any is left.
        /// </summary>
        public bool HasTarget()
        {
            SkillTargets.RemoveAll(t => t == null || t._dead);
            return SkillTargets.Count > 0;
        }

        public void ClearTargets()
        {
            SkillTargets.Clear();
        }

        /// <summary>
        /// Partner skills aim at the user's own side.
        /// </summary>
        public bool IsPartner()
        {
            switch (data.targetType)
            {
                case ETargetType.Self:
                case ETargetType.Group:
                case ETargetType.SelfAndGroup:
                case ETargetType.Friends:
                case ETargetType.GroupAndFriends:
                case ETargetType.AllFriends:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A live target of the skill's target type, in range unless ignoreRange. The user itself is
        /// always in range.
        /// </summary>
        public bool TargetValid(GameBattler user, GameBattler target, bool ignoreRange)
        {
            if (target == null || target._dead || !IsTargetType(user, target))
            {
                return false;
            }
            return ignoreRange || target == user || InSkillRange(user, target);
        }

        public bool NormalTargetValid(GameBattler user, GameBattler target)
        {
            return TargetValid(user, target, false);
        }

        /// <summary>
        /// True when the target holds a tile of the user's attack range for this skill (offsets
        /// from the user's tile) on the same map.
        /// </summary>
        public bool InSkillRange(GameBattler user, GameBattler target)
        {
            if (target.mapData != user.mapData)
            {
                return false;
            }
            List<Vector2Int> offsets = user.GetSkillAttackRange(id);
            if (offsets == null)
            {
                return false;
            }
            Point p = user.TilePos;
            for (int i = 0; i < offsets.Count; i++)
            {
                if (target.HoldMapPoint(new Point(p.x + offsets[i].x, p.y + offsets[i].y)))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTargetType(GameBattler user, GameBattler target)
        {
            bool sameSide = user.aType == target.aType;
            switch (data.targetType)
            {
                case ETargetType.All:
                    return true;
                case ETargetType.Enemy:
                    return !sameSide;
                case ETargetType.Self:
                    return target == user;
                case ETargetType.Group:
                    return sameSide && target != user && InTeam(user, target);
                case ETargetType.SelfAndGroup:
                    return sameSide && (target == user || InTeam(user, target));
                case ETargetType.Friends:
                    return sameSide && target != user && !InTeam(user, target);
                case ETargetType.GroupAndFriends:
                    return sameSide && target != user;
                case ETargetType.AllFriends:
                    return sameSide;
                case ETargetType.Others:
                    return target != user;
            }
            return false;
        }

        /// <summary>
        /// Enemies have no troops, so every enemy counts as in the group of another.
        /// </summary>
        private static bool InTeam(GameBattler user, GameBattler target)
        {
            if (!(user is BattleHero))
            {
                return true;
            }
            List<GameBattler> team = user.GetTeam();
            return team != null && team.Contains(target);
        }

        /// <summary>
        /// Card skills: picks the battlers of the skill's target type standing on the range offsets
        /// around the holder's tile (the holder's tile alone without a range; the whole map for an
        /// all-screen skill). The player casts, so Enemy means enemies and the friendly types mean
        /// heroes.
        /// </summary>
        public void SelectSkillTarget(List<Vector2Int> range, MapTileHolder holder)
        {
            this.range = range;
            mapTile = holder;
            if (holder == null || GameMap.Instance == null)
            {
                return;
            }
            Point center = new Point(holder.TileX, holder.TileY);
            List<GameActor> actors = GameMap.Instance.actors;
            for (int i = 0; i < actors.Count && !MaxTarget(); i++)
            {
                GameBattler gb = actors[i] as GameBattler;
                if (gb == null || gb._dead || gb.mapData != holder.mapData || SkillTargets.Contains(gb))
                {
                    continue;
                }
                if (!IsCardTargetType(gb))
                {
                    continue;
                }
                if (data.isAllScreen || HoldsRangeTile(gb, center, range))
                {
                    SkillTargets.Add(gb);
                }
            }
        }

        private bool IsCardTargetType(GameBattler gb)
        {
            if (data.targetType == ETargetType.All || data.targetType == ETargetType.Others)
            {
                return gb.aType == ActorType.Enemy || gb.aType == ActorType.Hero;
            }
            if (data.targetType == ETargetType.Enemy)
            {
                return gb.aType == ActorType.Enemy;
            }
            return gb.aType == ActorType.Hero;
        }

        private static bool HoldsRangeTile(GameBattler gb, Point center, List<Vector2Int> range)
        {
            if (range == null || range.Count == 0)
            {
                return gb.HoldMapPoint(center);
            }
            for (int i = 0; i < range.Count; i++)
            {
                if (gb.HoldMapPoint(new Point(center.x + range[i].x, center.y + range[i].y)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
