/*
 * Base class for actions created from network command ids. A static registry maps each id to a
 * NetAction subclass, and Create instantiates the registered type or falls back to a plain
 * NetAction whose ExecAction does nothing. pid and tid start at -1.
 */
using System;
using System.Collections.Generic;
using TinyNet;
using UnityEngine;

public class NetAction : IAction
{
    private int playerid = -1;
    public int pid
    {
        get
        {
            return this.playerid;
        }
        set
        {
            this.playerid = value;
        }
    }

    private int turnid = -1;
    public int tid
    {
        get
        {
            return this.turnid;
        }
        set
        {
            this.turnid = value;
        }
    }

    private static Dictionary<int, Type> actionTypes = new Dictionary<int, Type>();

    public virtual void ExecAction()
    {

    }

    public static NetAction Create(int cmd_id)
    {
        if (actionTypes.ContainsKey(cmd_id))
        {
            // Activator.CreateInstance needs the registered type to have a public parameterless
            // constructor.
            return Activator.CreateInstance(actionTypes[cmd_id]) as NetAction;
        }
        else
        {
            return new NetAction();
        }
    }

    protected static void RegistType<T>(int cmd_id) where T : NetAction
    {
        // Registering an id again replaces the earlier type; being protected, only subclasses can
        // register.
        actionTypes[cmd_id] = typeof(T);
    }

}
