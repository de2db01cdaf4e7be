/*
 * Asks MapFight to create one gear object per trigger parameter. init parses each parameter
 * "id,posX,posY,mapid" into a para entry. exec passes the entries to CreateMachineGear in
 * parameter order, provided MapFight exists.
 */
using System;
using UnityEngine;

//创建ClickMachine的子物体
public class CreateMachineGearExec : IExec
{
    private para[] allParam;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            allParam = new para[param.Length];
            for (int i = 0; i < param.Length; i++)
            {
                allParam[i] = new para();
                // For example "5,10,4,2" gives id 5, posX 10, posY 4 and mapid 2; fields that are
                // missing or unparsable stay 0.
                string[] oneParam = param[i].Split(',');
                if (oneParam.Length > 0)
                {
                    int.TryParse(oneParam[0], out allParam[i].id);
                }
                if (oneParam.Length > 1)
                {
                    int.TryParse(oneParam[1], out allParam[i].posX);
                }
                if (oneParam.Length > 2)
                {
                    int.TryParse(oneParam[2], out allParam[i].posY);
                }
                if (oneParam.Length > 3)
                {
                    int.TryParse(oneParam[3], out allParam[i].mapid);
                }
            }
        }
    }

    public void exec()
    {
        if (MapFight.Instance == null)
        {
            return;
        }
        // Entries are created in the order they were given, one CreateMachineGear call each.
        for (int i = 0; i < allParam.Length; i++)
        {
            MapFight.Instance.CreateMachineGear(allParam[i].id, allParam[i].posX, allParam[i].posY, allParam[i].mapid);
        }
    }

    struct para
    {
        public int id;
        public int posX;
        public int posY;
        public int mapid;

    }
}
