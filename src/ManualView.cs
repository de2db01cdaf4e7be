/*
 * Bare view: Init records the presenter and subscribes the open and close handlers once. Each open
 * calls an empty Init, so the view shows its package content with no added behaviour.
 */
using FairyGUI;
using UnityEngine;
using DG.Tweening;
using protobuf;

public class ManualView : BaseView
{
    Presenter _present;
    public ManualView(string name):base(name)
    { }

    
    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
        InitOnce();

        return base.Init(name, pre);
    }

    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }
    void OnViewOpen(BaseView v)
    {
        Init();
    }
    void OnViewClose(BaseView v)
    {
    }

    void Init()
    {
    }

    
}
