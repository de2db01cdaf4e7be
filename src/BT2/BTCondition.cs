/*
 * Behaviour-tree condition nodes that test a battler, read through userData, and return Success or
 * Fail. ConditionAttackRange does the most work. It prunes the normal skill's target list and
 * keeps that list when the skill is full or cooling down. Otherwise it fills the list by a
 * configured priority before deciding. ConditionHP compares hit points against a fixed or
 * per-mille threshold, and the remaining nodes turn path, block, cut-path and horizontal-movement
 * flags into a result. ConditionAttackRange also changes state: it adds skill targets and drops an
 * attacking battler back to Idle when no target remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fighting.PathFind;
using TinySkill;
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 普攻能否触发
    /// </summary>
    public class ConditionAttackRange : BattlerAINode
    {
        const string editor_name = "AI/普攻能否触发";

        /// <summary>
        /// 优先选择对象类型
        /// </summary>
        public AIPriorityType target = AIPriorityType.None;
        /// <summary>
        /// Comma-separated, but only the first field is read. It is parsed with int.Parse and
        /// passed to the aiCtrl lookups, so it must begin with an integer whenever target is not
        /// None.
        /// </summary>
        public string targetParam = "";
        /// <summary>
        /// 敌方优先顺序
        /// </summary>
        public AIPriorityOrder order = AIPriorityOrder.None;
        public string orderParam = "";
        /// <summary>
        /// Battler taken from userData on the first execution and reused on every later one.
        /// </summary>
        GameBattler _user;

        /// <summary>
        /// Scratch list for the fallback scan, cleared at the start of each scan and refilled
        /// rather than reallocated.
        /// </summary>
        List<GameBattler> temp = new List<GameBattler>();
        protected override EResult OnExec(float deltaTime)
        {
            if (_user == null)
            {
                _user = userData;
            }
            // A battler whose Unusual state forbids skills fails at once, before its target list
            // is touched.
            if(!_user.Unusual.can_skill())
            {
                return EResult.Fail;
            }
            Skill skill = _user.GetNormalSkill();
            if (skill != null)
            {
                List<GameBattler> curTargets = skill.SkillTargets;
                if (curTargets.Count > 0)
                {
                    // The index advances only when an entry is kept, so after RemoveAt the entry
                    // that moved into slot i is not skipped. Null, dead and no-longer-valid
                    // targets are dropped.
                    for (int i = 0; i < curTargets.Count;)
                    {
                        if (curTargets[i] == null || curTargets[i]._dead || !skill.NormalTargetValid(_user, curTargets[i]))
                        {
                            curTargets.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                // A skill that already holds its maximum number of targets needs no search.
                if (skill.MaxTarget() == true)
                {
                    return EResult.Success;
                }
                if (curTargets.Count > 0)
                {
                    // While the skill is cooling down, the surviving targets are kept and no new
                    // ones are sought. With zero CD and targets present, the code goes on to look
                    // for more.
                    if (skill.CD > 0)
                    {
                        return EResult.Success;
                    }
                }

                // Each priority can yield two candidate lists. results1 is offered to
                // AddSkillTargets first, and results2 only if the first offer did not return true.
                List<GameBattler> results1 = null;
                List<GameBattler> results2 = null;
                if (target != AIPriorityType.None)
                {
                    string[] p = targetParam.Split(',');
                    if (target == AIPriorityType.EnemyType)
                    {
                        results1 = _user.aiCtrl.CalEnemyByType(skill.id, int.Parse(p[0]), true);
                        results2 = _user.aiCtrl.CalEnemyByType(skill.id, int.Parse(p[0]), false);
                    }
                    // The bool argument flips between passes. WithBuff asks with false first and
                    // WithoutBuff with true first, so the two types offer the same two lists in
                    // opposite order.
                    if (target == AIPriorityType.WithBuff)
                    {
                        results1 = _user.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(p[0]), false);
                        results2 = _user.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(p[0]), true);
                    }
                    if (target == AIPriorityType.WithoutBuff)
                    {
                        results1 = _user.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(p[0]), true);
                        results2 = _user.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(p[0]), false);
                    }
                    if (results1 != null)
                    {
                        // For Enemy battlers OrderByEnemy runs first, and ReorderBattler then
                        // applies the configured order on top.
                        if (_user.aType == ActorType.Enemy)
                        {
                            _user.aiCtrl.OrderByEnemy ( results1 );
                        }
                        _user.aiCtrl.ReorderBattler(results1, order);//多个对象时进行排序
                        if (skill.AddSkillTargets(skill, results1, curTargets))//先添加满足1条件的对象
                        {
                            return EResult.Success;
                        }
                    }
                    if (results2 != null)
                    {
                        if (_user.aType == ActorType.Enemy)
                        {
                            _user.aiCtrl.OrderByEnemy ( results2 );
                        }
                        _user.aiCtrl.ReorderBattler(results2, order);//多个对象时进行排序
                        if (skill.AddSkillTargets(skill, results2, curTargets))//添加满足第2条件的对象
                        {
                            return EResult.Success;
                        }
                    }
                }
                else if (order != AIPriorityOrder.None)
                {
                    // With no target type, the single candidate list comes from the order itself:
                    // NearestEnd, or hit points with false for HpGreater and true for HpLess. Any
                    // other order value leaves results1 null. ReorderBattler is not called in this
                    // branch.
                    if (order == AIPriorityOrder.NearestEnd)
                    {
                        results1 = _user.aiCtrl.CalNearestEndTarget(skill.id);
                    }
                    if (order == AIPriorityOrder.HpGreater)
                    {
                        results1 = _user.aiCtrl.CalTargetWithHP(skill.id, false);
                    }
                    if (order == AIPriorityOrder.HpLess)
                    {
                        results1 = _user.aiCtrl.CalTargetWithHP(skill.id, true);
                    }
                    if (results1 != null)
                    {
                        if (_user.aType == ActorType.Enemy)
                        {
                            _user.aiCtrl.OrderByEnemy ( results1 );
                        }
                        if (skill.AddSkillTargets(skill, results1, curTargets))
                        {
                            return EResult.Success;
                        }
                    }
                }
                // With no priority set, candidates come from every battler on GameMap that is
                // alive and attackable by the user. It must also be on the same mapData, not the
                // user itself (same pid), not already a target, and valid for the normal skill.
                if (target == AIPriorityType.None && order == AIPriorityOrder.None)
                {
                    temp.Clear();
                    for (int i = 0; i < GameMap.Instance.actors.Count; i++)
                    {
                        if (GameMap.Instance.actors[i] is GameBattler)
                        {
                            GameBattler go = GameMap.Instance.actors[i] as GameBattler;
                            if (go._dead)
                            {
                                continue;
                            }
                            if (!_user.CanAttackBatter(go))
                            {
                                continue;
                            }
                            if (go.mapData != _user.mapData)
                            {
                                continue;
                            }
                            if (go.pid == _user.pid)
                            {
                                continue;
                            }
                            if (curTargets.Contains(go))
                            {
                                continue;
                            }
                            if (!skill.NormalTargetValid(_user, go))
                            {
                                continue;
                            }
                            temp.Add(go);
                        }
                    }
                    if (_user.aType == ActorType.Enemy)//怪物没有设置优先级时按照距离终点排序
                    {
                        _user.aiCtrl.OrderByEnemy(temp);
                    }
                    // The return of AddSkillTargets is ignored here; the target count below
                    // decides the outcome.
                    skill.AddSkillTargets(skill, temp);
                }
                // Also reached when a priority pass added nothing new; success then rests on
                // targets kept from earlier frames.
                if (curTargets.Count > 0)
                {
                    return EResult.Success;
                }
            }
            // On failure an attacking or cooling-down battler is put back to Idle, so it does not
            // stay in an attack state with nothing to hit.
            if( _user.state.id == EState.Attack || _user.state.id == EState.AttackCD )
            {
                _user.ChangeState(EState.Idle);
            }
            return EResult.Fail;
        }

    }

    /// <summary>
    /// 血量满足条件
    /// </summary>
    public class ConditionHP : BattlerAINode
    {
        const string editor_name = "AI/血量满足条件";
        /// <summary>
        /// Ratio reads threshold as per mille of max HP; otherwise threshold is used as an absolute
        /// HP value.
        /// </summary>
        public HpType type = HpType.Ratio;
        public LogicType lt = LogicType.Less;
        public int threshold = 0;
        protected override EResult OnExec(float deltaTime)
        {
            int maxHp = userData.maxHP();
            int HP = userData.hp;
            int limit = threshold;
            if (type == HpType.Ratio)
            {
                // Integer math truncates. maxHp 2000 with threshold 300 gives 2000*300/1000 = 600,
                // and maxHp 1234 with threshold 500 gives 617.
                limit = maxHp * threshold / 1000;
            }
            bool success = false;
            // A LogicType with no case here leaves success false, so the node fails.
            switch (lt)
            {
                case LogicType.Equal:
                    if (HP == limit)
                    {
                        success = true;
                    }
                    break;
                case LogicType.Less:
                    if (HP < limit)
                    {
                        success = true;
                    }
                    break;
                case LogicType.Great:
                    if (HP > limit)
                    {
                        success = true;
                    }
                    break;
                case LogicType.GreatAndEqual:
                    if (HP >= limit)
                    {
                        success = true;
                    }
                    break;
                case LogicType.LessAndEqual:
                    if (HP <= limit)
                    {
                        success = true;
                    }
                    break;
            }
            if (success)
            {
                return EResult.Success;
            }
            return EResult.Fail;
        }
    }

    /// <summary>
    /// 是否还有路点
    /// </summary>
    public class ConditionHasPath : BattlerAINode
    {
        const string editor_name = "AI/怪物/是否还有路点";
        /// <summary>
        /// When true, a path that exists but is flagged blocked also fails.
        /// </summary>
        public bool judgeBlock = true;
        protected override EResult OnExec(float deltaTime)
        {
            if (!userData.HasPath())
            {
                return EResult.Fail;
            }
            if (judgeBlock && userData.aiCtrl.pathBlocked)//路径被阻挡
            {
                return EResult.Fail;
            }
            return EResult.Success;
        }
    }

    /// <summary>
    /// 地图阻挡
    /// </summary>
    public class ConditionMapBlock : BattlerAINode
    {
        const string editor_name = "AI/怪物/地图阻挡";
        protected override EResult OnExec(float deltaTime)
        {
            // Success here means the path is blocked, the opposite sense of the block test in
            // ConditionHasPath.
            if (userData.aiCtrl.pathBlocked)
            {
                return EResult.Success;
            }
            return EResult.Fail;
        }
    }

    /// <summary>
    /// 是否水平移动
    /// </summary>
    public class ConditionPathCorner : BattlerAINode
    {
        const string editor_name = "AI/是否水平移动";
        protected override EResult OnExec(float deltaTime)
        {
            if (userData.MovingHorizontal())
            {
                return EResult.Success;
            }
            return EResult.Fail;
        }
    }

    /// <summary>
    /// 路径被切断
    /// </summary>
    public class ConditionPathCut : BattlerAINode
    {
        const string editor_name = "AI/怪物/路被截断";
        protected override EResult OnExec(float deltaTime)
        {
            if (userData.PathCut)
            {
                return EResult.Success;
            }
            return EResult.Fail;
        }
    }
}
