/*
 * Shows short popups on top of the UI that remove themselves: tips given by language code or by
 * text, and a popup with an old and a new value. Each call creates its own component, adds it to
 * GRoot at sorting order 999 and disposes it when its t0 transition finishes, so several popups
 * may be on screen at once.
 */
using UnityEngine;
using FairyGUI;


public class TipsManager
{
    /// <summary>
    /// Created lazily on the first access to inst.
    /// </summary>
    static TipsManager _inst;

    public static TipsManager inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new TipsManager();
            }
            return _inst;
        }
    }

    public void ShowTipsByCode(string code)
    {
        // Resolves the code to display text through Data.GetLanguage.
        string tips = Data.GetLanguage(code);
        this.ShowTips(tips);
    }

    public void ShowTips(string tips)
    {

		GComponent gcom = UIPackage.CreateObject("Common", "tipsbar_001").asCom;
        GRoot.inst.AddChild(gcom);
        gcom.sortingOrder = 999;
        gcom.GetChild("tips").asTextField.text = tips;

        gcom.GetTransition("t0").Play(() => {
            GRoot.inst.RemoveChild(gcom);
            gcom.Dispose();
        });
    }
    public void ShowOffLineChangeTip(string oldV, string newV)
    {

		GComponent gcom = UIPackage.CreateObject("Common", "addgold_tips").asCom;
        GRoot.inst.AddChild(gcom);
        gcom.sortingOrder = 999;
        gcom.GetChild("old").asTextField.text = oldV;
        gcom.GetChild("new").asTextField.text = newV;

        gcom.GetTransition("t0").Play(() => {
            GRoot.inst.RemoveChild(gcom);
            gcom.Dispose();
        });
    }
}
