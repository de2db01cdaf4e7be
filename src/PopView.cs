/*
 * View with no behaviour of its own: it subscribes open and close handlers once, Init and the
 * close handler are empty, and OnClick only closes it.
 */
using FairyGUI;
using UnityEngine;
using DG.Tweening;
using protobuf;

public class PopView : BaseView
{
    public PopView(string name):base(name)
    { }

    
    public override bool Init(string name, Presenter pre)
    {
        InitOnce();

        return base.Init(name, pre);
    }

    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    void OnViewClose(BaseView v)
    {
    }

    void OnViewOpen(BaseView v)
    {
        Init();
    }

    void Init()
    {
        
    }




    void OnClick()
    {
        Close();
    }

}
