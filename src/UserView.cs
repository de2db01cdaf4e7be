/*
 * View that stores its presenter and subscribes to the open and close events; the open handler
 * calls Init, which does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TinySkill;

public class UserView : BaseView
{
    Presenter _present;
    public UserView(string name) : base(name)
    {
    }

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
        this.Init();
    }

    void OnViewClose(BaseView v)
    {

    }
    void Init()
    {
        
    }

    
}
