/*
 * Builds, once, a full-screen FairyGUI overlay from the Common package's Transitions component,
 * drawn above everything and hidden at first. TransitionStart shows it, plays its start transition
 * with the callback tied to the finish label, and shows a tip. TransitionEnd plays the end
 * transition. Clicking the tips field cycles tips. Destroy removes the overlay and clears the
 * singleton, so the next access builds it again.
 */
using UnityEngine;
using FairyGUI;

public class TransitionManager
{
    private static TransitionManager _inst;
    GComponent transfromComp;
    public bool isShow;
    int curTipId;

    public static TransitionManager inst
    {
        get
        {
            if (_inst == null)
                _inst = new TransitionManager();
            return _inst;
        }
    }

    public TransitionManager()
    {
        if (transfromComp == null)
        {
            transfromComp = UIPackage.CreateObject("Common", "Transitions").asCom;
            GRoot.inst.AddChild(transfromComp);
            transfromComp.MakeFullScreen();
            transfromComp.sortingOrder = int.MaxValue;
            transfromComp.visible = false;
            transfromComp.GetChild("tips").onClick.Add(ClickChangeTip);
        }
    }

    public void TransitionStart(PlayCompleteCallback onComplete)
    {
        isShow = true;
        transfromComp.visible = true;
        Transition trans = transfromComp.GetTransition("start");
        trans.SetHook("finish", (string label) => { onComplete?.Invoke(); });
        trans.Play();
        ClickChangeTip();
    }

    public void TransitionEnd(PlayCompleteCallback onComplete = null)
    {
        transfromComp.visible = true;
        transfromComp.GetTransition("end").Play(onComplete);
        // Cleared as soon as the end transition starts, not when it completes.
        isShow = false;
    }

    //销毁Transform
    public void Destroy()
    {
        FairyGUI.GRoot.inst.RemoveChild(transfromComp);
        transfromComp.Dispose();
        transfromComp = null;
        _inst = null;
    }

    private void ClickChangeTip()
    {
        // Asks Data for the next tip id; an id without an entry leaves the tip text empty.
        curTipId = Data.GetTipValue(1, curTipId);
        config_tips tipData = null;
        if (Data.Tipss.TryGetValue(curTipId, out tipData))
        {
            transfromComp.GetChild("tips").asTextField.text = Data.GetLanguage(tipData.des);
        }
        else
        {
            transfromComp.GetChild("tips").asTextField.text = "";
        }
    }
}
