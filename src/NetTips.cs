/*
 * Shows a network overlay: a touch-blocking collider plus either a loading spinner, which appears
 * only after half a second, or a dialog window with localized title, text and buttons, set up
 * through a shared NetTipParam. While it is shown, FairyGUI's root stops taking touches; closing
 * restores that and resets the param. ShowTip does nothing until Enable is set, which
 * Splash.Finish does.
 */
using System;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

public class NetTipParam
{
    private NetTipParam()
    {
    }

    public TipsType Type;

    public ButtonStyle BtStyle;

    public string Title;

    public string Content;

    public object[] Formats;
    private static NetTipParam _inst;

    public static NetTipParam Create()
    {
        return _inst == null ? new NetTipParam() : _inst;
    }

    public Action<int> OnClick;

    public string BtnName1;
    public string BtnName2;

    /// <summary>
    /// Title, BtStyle and the button names are not reset, so they carry over to the next tip.
    /// </summary>
    public void Reset()
    {
        Formats = null;
        Content = "";
        OnClick = null;
        Type = TipsType.Loading;
    }
}

public class NetTips : MonoBehaviour
{
    public static NetTips Inst;

    public GameObject Coll;
    public GameObject Win;

    public GameObject Loading;

    public Text Title;
    public Text Tip;
    public Text Btn1;
    public Text Btn2;

    public Transform Anim;

    public NetTipParam Param;

    public bool Enable;
    private void Awake()
    {
        Param = NetTipParam.Create();
        Loading.SetActive(false);
        Win.SetActive(false);
        Coll.SetActive(false);
        // Inst is set in Awake and the object survives scene loads, so ShowTip/CloseTip callers
        // can reach it later.
        Inst = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowTip()
    {
        if (!Enable)
            return;  
        Coll.SetActive(true);
        GRoot.inst.touchable = false;
        // The 0.5-second delay means short waits show only the blocker; no second delay is queued
        // while the spinner is already visible.
        if (Param.Type == TipsType.Loading)
        {
            Win.SetActive(false);
            if(!Loading.activeSelf)
                Invoke("ShowAnim",0.5f);
        }
        else
        {
            // Cancels a pending spinner so it cannot appear over the dialog.
            CancelInvoke();
            Win.SetActive(true);
            Loading.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(Param.Title))
            {
                Title.text = Data.GetLanguage(Param.Title);
            }

            if (!string.IsNullOrEmpty(Param.Content))
            {
                if (Param.Formats == null)
                {
                    Tip.text = Data.GetLanguage(Param.Content);   
                }
                else
                {
                    // Formats fill the placeholders of the localized content string.
                    Tip.text = string.Format(Data.GetLanguage(Param.Content), Param.Formats);
                }
            }
        }

        // Button labels are updated even for the Loading type.
        if (!string.IsNullOrEmpty(Param.BtnName1))
        {
            Btn1.text = Data.GetLanguage(Param.BtnName1);
        }

        if (!string.IsNullOrEmpty(Param.BtnName2))
        {
            Btn2.text = Data.GetLanguage(Param.BtnName2);
        }
    }

    private void ShowAnim()
    {
        Loading.gameObject.SetActive(true);
    }

    /// <summary>
    /// 主动调用关闭界面
    /// </summary>
    public void CloseTip()
    {
        CancelInvoke();
        this.Close();
    }

    public void OnConfirm()
    {
        // The callback receives 0 for confirm and 1 for cancel, then the tip closes and the param
        // resets.
        Param.OnClick?.Invoke(0);
        this.Close();
    }

    public void OnCancel()
    {
        Param.OnClick?.Invoke(1);
        this.Close();
    }

    void Update()
    {
        if(null != Loading && Loading.activeSelf)
            Anim.Rotate(Vector3.back * 6);

    }

    void Close()
    {
        Loading.SetActive(false);
        Win.SetActive(false);
        Coll.SetActive(false);
        if (GRoot.inst.touchable == false)
            GRoot.inst.touchable = true;
        Param.Reset();
    }
}
