/*
 * Hosts the skill editor's test map. OnInit builds a one-state FSM whose "Fight" state, on entry,
 * builds the scene and turns off automatic physics stepping and transform syncing; both are
 * restored on leave. InitScene creates an actor for each child of GameMap and sets the first
 * hero's hp from the map component. It then wraps the hero in a player driven by
 * SkillEditorPlayerController and gives it the debug skill, first loading skill config from the
 * "skill" asset when SkillData.Skill is null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TinySkill;
using System.IO;

   
public class GameMapSkillEditor : GameMap {

    /// <summary>
    /// The as-cast yields null when the current map is not a MapFight.
    /// </summary>
    public static new MapFight Instance
    {
        get { return GameMap.Instance as MapFight; }
    }

    private table_game_map_skill_editor mapData;

    public override void OnInit () {
        base.OnInit ();
        FsmState<GameMap>[] states = new FsmState<GameMap>[1];
        states [0] = new State_Map_Fight ();
        State = FsmManager.Instance.CreateFsm<GameMap> ("GameMapSkillEditor", this, states) as Fsm<GameMap>;        
        // "Fight" must match State_Map_Fight's name.
        State.Start ("Fight");
    }

     private void InitScene () {

     	// Every child of GameMap must have a table_game_actor whose className resolves with
     	// Type.GetType; SkillEditorEngine.InitActor gives each actor its row and the map data.
     	GameObject map = GameObject.Find ("GameMap");
        
        
        mapData = map.GetComponent<table_game_map_skill_editor>();
    	for (int i = 0; i < map.transform.childCount; i++)
    	{
    	    table_game_actor tab = map.transform.GetChild(i).GetComponent<table_game_actor>();
            GameActor actor = ObjectMgr.Create (Type.GetType (tab.className)) as GameActor;
    	    AddActor(actor);
    		SkillEditorEngine.Instance.InitActor(this, actor, tab);
    	}

        // Uses the first BattleHero found, so the map needs at least one; otherwise indexing the
        // result throws.
        BattleHero hero = Find<BattleHero>(null, null)[0];
        hero.hp = mapData.hp;
        hero.maxHp = mapData.maxhp;

        BattlePlayer player = new BattlePlayer();
        player.Init(mapData.player_id);

        SkillEditorPlayerController ctrl = new SkillEditorPlayerController();
        player.AttachController(ctrl);

        player.AddHero(hero);
       


        AddPlayer(player, mapData.player_id);

        // With skills already loaded, the debug skill is added only if its id exists; otherwise
        // the hero gets no skill.
        if (SkillData.Skill != null)
        {
            if (SkillData.Skill.ContainsKey(SkillEditorEngine.Instance.debug_skill_id))
                hero.AddSkill(SkillEditorEngine.Instance.debug_skill_id);
        }
        else
        {
            List<config_skill> skillList = null; 
            // The hero is captured by the callback, so the skill is added whenever the asset load
            // completes.
            ResMgr.Instance.LoadAsset<TextAsset>("skill", delegate(TextAsset obj)
            {
                MemoryStream ss = new MemoryStream(obj.bytes);
                ss.Position = 0;
                skillList = ProtoBuf.Serializer.Deserialize<List<config_skill>>(ss);
                // Sorts runs only in play mode.
                if (Application.isPlaying)
                {
                    foreach (var s in skillList)
                    {
                        s.Sorts();
                    }
                }
                SkillData.Skill = new Dictionary<int, TinySkill.config_skill>();
                foreach (var s in skillList)
                {
                    // Dictionary.Add throws on a duplicate skill id.
                    SkillData.Skill.Add(s.id,s);
                }
                for (int i = 0; i < skillList.Count; i++)
                {
                    if (skillList[i].id == SkillEditorEngine.Instance.debug_skill_id)
                    {
                        hero.AddSkill(SkillEditorEngine.Instance.debug_skill_id);
                        return;
                    }
                }
            });
        }
        
	}

	private class State_Map_Fight : State_Map
    {
        public override string name
        {
            get { return "Fight"; }
        }

        GameMapSkillEditor Map {
            get { return (GameMapSkillEditor)fsm.Owner; }
        }
        float timer;
        protected internal override void OnEnter (IFsm<GameMap> fsm)
        {
            base.OnEnter (fsm);
            Debug.Log ("State_Map_Fight.OnEnter");
            Map.InitScene();
	        // While this state is active, physics is not stepped automatically, and Transform
	        // changes reach the physics scene only when a sync happens, so physics queries see
	        // collider poses from the last sync.
	        Physics.autoSimulation = false;
	        Physics.autoSyncTransforms = false;
        }

        protected internal override void OnLeave (IFsm<GameMap> fsm, bool isShutdown)
        {
            Debug.Log ("State_Map_Fight.OnLeave");
            base.OnLeave (fsm, isShutdown);
	        Physics.autoSimulation = true;
	        Physics.autoSyncTransforms = true;
        }

        protected internal override void OnUpdate (IFsm<GameMap> fsm, float elapseSeconds)
        {
            base.OnUpdate (fsm, elapseSeconds);
        }
    }
   
}   
