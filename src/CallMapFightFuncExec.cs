/*
 * Calls a public method of the MapFight singleton by name through reflection, using the trigger's
 * parameters as arguments. init keeps the first parameter as the method name and copies the rest
 * as string arguments. exec finds the method on the singleton's runtime type and requires the
 * argument count to match. It converts each argument whose type differs and then invokes the
 * method.
 */
using System;
using System.Reflection;
using UnityEngine;

public class CallMapFightFuncExec : IExec
{
    private string func;
    private object[] paramer;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            func = param[0];
        }
        // Math.Max keeps the length at zero when param is empty, so ["Foo"] gives name Foo and an
        // empty argument array.
        paramer = new object[Math.Max(0, param.Length - 1)];
        for (int i = 1; i < param.Length; i++)
        {
            paramer[i - 1] = param[i];
        }
    }

    public void exec()
    {
        if (string.IsNullOrEmpty(func))
        {
            return;
        }
        if (MapFight.Instance == null)
        {
            return;
        }
        //检测参数
        Type type = MapFight.Instance.GetType();
        MethodInfo method = type.GetMethod(func);
        if (method != null)
        {
            ParameterInfo[] pars = method.GetParameters();
            if (pars.Length != paramer.Length)
            {
                return;
            }
            for (int i = 0; i < paramer.Length; i++)
            {
                Type t = pars[i].ParameterType;
                // A string "3" bound for an int parameter becomes the int 3 through
                // Convert.ChangeType; if conversion throws, the original string stays in the slot
                // and is passed to Invoke as it is.
                if (paramer[i].GetType() != t)
                {
                    try
                    {
                        paramer[i] = Convert.ChangeType(paramer[i], t);
                    }
                    catch (Exception e)
                    {
                        continue;
                    }
                }
            }
            method.Invoke(MapFight.Instance, paramer);
        }
    }
}
