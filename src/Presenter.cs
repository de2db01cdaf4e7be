/*
 * Base class for presenters, each of which ties one model to a named set of views it may open.
 * Init stores the name, the allowed view names, the default view and the model, and links the
 * model back to the presenter. Views are created on their first OpenView through FrameworkFactory
 * and cached by name in _Views. Resume opens the default view, Pause destroys every cached view
 * and clears the model, and UpdateLogic forwards each frame to views that are neither closed nor
 * destroyed. The cache and the context map are created only in Init, so Init must run before any
 * view member is used.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public abstract class Presenter
{
    /// <summary>
    /// 此为这个发言者的名字
    /// </summary>
    protected string _name;

    /// <summary>
    /// 此为这个发言都已经打开对应的所有界面的信息
    /// </summary>
    protected Dictionary<string, BaseView> _Views;

    /// <summary>
    /// 此为这个界面相关的所有界面列表
    /// </summary>
    protected List<string> BindViews;

    /// <summary>
    /// 每一个发言者都会有一个自己的数据结构
    /// </summary>
    protected IModel model;

    /// <summary>
    /// 此为界面的打开上下文参数
    /// </summary>
    protected Dictionary<string, string[]> ViewContexts;
    /// <summary>
    /// 此发言者是否被其他界面关联
    /// </summary>
    public bool _isLink = false;

    /// <summary>
    /// 需要被隐藏的界面列表
    /// </summary>
    public List<string> hideViews;

    /// <summary>
    /// 该发言者关闭时要显示的界面
    /// </summary>
    public string defaultView = "";

    public Texture GaussTexture;

    /// <summary>
    /// 每隔发言者打开方法
    /// </summary>
    public abstract bool Open();

    // 获取发言者名字
    public string Name { get { return _name; } }

    /// <summary>
    /// A view counts as open while it is Open or still Openning; views never created report false.
    /// </summary>
    public bool IsViewOpen(string name)
    {
        BaseView v = null;
        if (_Views.TryGetValue(name, out v))
        {
            if (v.State == ViewState.Open || v.State == ViewState.Openning)
            {
                return true;
            }
        }
        return false;
    }
    
    // 语言改变
    public void OnLanguageChange()
    {
        // Only views that are open right now receive the language change.
        foreach (BaseView v in _Views.Values)
        {
            if (v.IsOpen)
            {
                v.OnLanguageChange();
            }
        }
    }
    
    /// <summary>
    /// 每次界面打开的时候设置对应的想要监听的的打开关闭事件
    /// </summary>
    protected virtual void InitViewEvent(BaseView view)
    {
        // Handlers are added on every call, so OpenView calls this once per view, right after
        // creating it.
        view.ViewOpenEvent += new BaseView.delViewOpenEvent(ViewOpened);
        view.ViewCloseEvent += new BaseView.delViewCloseEvent(ViewClosed);
    }

    /// <summary>
    /// 界面打开事件
    /// </summary>
    protected virtual void ViewOpened(BaseView view)
    {
    }

    /// <summary>
    /// 获取模型
    /// </summary>
    public virtual T GetModel<T>() where T : class, IModel
    {
        // Returns null when the model is not a T.
        return model as T;
    }

    /// <summary>
    /// 界面关闭事件
    /// </summary>
    protected virtual void ViewClosed(BaseView view)
    {
    }

    public string[] GetViewContext(string viewname)
    {
        string[] context = null;
        // Returns null for a view with no stored context; ViewContexts starts empty in Init.
        if (ViewContexts.TryGetValue(viewname, out context))
        {
            return context;
        }
        return null;
    }

    public void OpenViewWithModelData(string[] param)
    {
        model.PreViewData(param);
    }

    public void ResumeViews()
    {
    }

    /// <summary>
    /// 当前是否有开着的界面
    /// </summary>
    public bool HasOpenView()
    {
        foreach (BaseView view in _Views.Values)
        {
            if (view == null)
            {
                continue;
            }

            if (view.State == ViewState.Open || view.State == ViewState.Openning)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 打开一个界面
    /// </summary>
    /// <param name="name">界面名字</param>
    public virtual BaseView OpenView(string name, bool popStackWhenClose = false)
    {
        // Names that are not bound to this presenter return null without creating anything.
        if (!BindViews.Contains(name))
        {
            return null;
        }
        BaseView view;
        if (!_Views.TryGetValue(name, out view))
        {
            // A new view is opened before Init gives it its name and presenter.
            view = FrameworkFactory.GetView(name);
            InitViewEvent(view);
            _Views[name] = view;
            view.Open(popStackWhenClose);
            view.Init(name, this);
        }
        else
        {
            // A cached view is reopened only when it is closed. An open one is returned as it is,
            // so popStackWhenClose is not applied again.
            if (view.IsOpen == false)
            {
                view.Open(popStackWhenClose);
            }
        }
        return view;
    }

    /// <summary>
    /// 关闭一个界面
    /// </summary>
    /// <param name="name">界面名字</param>
    private void M_CloseView(string name)
    {
        BaseView view;
        if (_Views.TryGetValue(name, out view))
        {
            view.Close();
        }
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    public virtual void CloseView(string name)
    {
        M_CloseView(name);
    }

    /// <summary>
    /// 关闭所有界面
    /// </summary>
    public void CloseAllView()
    {
        foreach (BaseView v in _Views.Values)
        {
            // Only Open and Openning views are closed, and they stay cached for reuse.
            if (v.State == ViewState.Open || v.State == ViewState.Openning)
            {
                v.Close();
            }
        }
    }


    public void CloseAllView(List<string> excludes)
    {
        // Clearing the global stack first means PopStack cannot later restore the views closed
        // here.
        PresenterMgr.Instance.ClearStack();
        foreach (BaseView v in _Views.Values)
        {
            if (v == null) continue;
            if (v.State == ViewState.Open || v.State == ViewState.Openning)
            {
                // Exclusions are matched against each view's Name.
                if (!excludes.Contains(v.Name))
                {
                    v.Close();
                }
            }
        }
    }

    /// <summary>
    /// 直接关闭所有界面
    /// </summary>
    public void CloseAllViewDirectly()
    {
        // Same as CloseAllView(), except that the global view stack is cleared first.
        PresenterMgr.Instance.ClearStack();
        foreach (BaseView v in _Views.Values)
        {
            if (v == null) continue;
            if (v.State == ViewState.Open || v.State == ViewState.Openning)
            {
                v.Close();
            }
        }
    }

    public bool HasbindView(string name)
    {
        if (BindViews.Contains(name))
            return true;
        return false;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    private void M_Init(string name, List<string> views, IModel mod, string viewname)
    {
        _name = name;
        _Views = new Dictionary<string, BaseView>();
        BindViews = views;
        defaultView = viewname;
        model = mod;
        // The model gets a back reference to this presenter.
        mod.presenter = this;
        ViewContexts = new Dictionary<string, string[]>();
    }
    /// <summary>
    /// 初始化虚函数，方便其他不同的Presenter作不同的初始化动作
    /// </summary>
    public virtual void Init(string name, List<string> views, IModel mod, string viewname = "")
    {
        M_Init(name, views, mod, viewname);
    }
    private void M_Resume()
    {
        // An empty defaultView means Resume opens nothing.
        if (!string.IsNullOrEmpty(defaultView))
            OpenView(defaultView);
    }
    /// <summary>
    /// 每次打开发言者的时候直接调用的方法
    /// </summary>
    public virtual bool Resume()
    {
        M_Resume();
        return true;
    }
    private void M_Pause()
    {
        // Every cached view is destroyed and the cache is replaced, so the next OpenView builds
        // fresh views.
        foreach (KeyValuePair<string, BaseView> kvp in _Views)
        {
            kvp.Value.Destroy();
        }
        _Views = new Dictionary<string, BaseView>();
        //增加对Model的清空
        if(model != null)
            model.Clear();
    }
    /// <summary>
    /// 暂停发言者
    /// </summary>
    public virtual bool Pause()
    {
        M_Pause();
        return true;
    }
    private void M_Close()
    {
    }
    /// <summary>
    /// 关闭发言者
    /// </summary>
    public virtual bool Close()
    {
        M_Close();
        return true;
    }

    private void M_UpdateLogic(float deltatime)
    {
        foreach (KeyValuePair<string, BaseView> kvp in _Views)
        {
            // Null entries and closed or destroyed views get no update.
            if (kvp.Value != null && kvp.Value.State != ViewState.Close && kvp.Value.State != ViewState.Destroy)
            {
                kvp.Value.UpdateView(deltatime);
            }
        }
    }

    public virtual void UpdateLogic(float deltatime)
    {
        M_UpdateLogic(deltatime);
    }

    public BaseView GetView(string viewName)
    {
        BaseView bv = null;
        _Views.TryGetValue(viewName, out bv);
        return bv;
    }

    /// <summary>
    /// 清空model
    /// </summary>
    public void Clear()
    {
        if (model != null)
        {
            // Replaces the model with a new instance of the same name, then relinks it and
            // registers its network messages again.
            model = FrameworkFactory.GetModel(model.Name);
            //重新初始化网络消息
            model.presenter = this;
            model.RegistNetMessage();
        }
    }

    /// <summary>
    /// 销毁界面
    /// </summary>
    public virtual void DestroyView(string name)
    {
        BaseView v = null;
        if (_Views.TryGetValue(name, out v))
        {
            // Removing the view from the cache makes a later OpenView create a new one.
            v.Destroy();
            _Views.Remove(name);
        }
    }

    /// <summary>
    /// 销毁该发言者的所有界面
    /// </summary>
    public virtual void DestroyViews()
    {
        foreach (BaseView v in _Views.Values)
        {
            v.Destroy();
        }
        _Views.Clear();
    }

    /// <summary>
    /// 界面关闭清除了
    /// </summary>
    public virtual void OnViewDestroy(BaseView v)
    {
        
    }

    /// <summary>
    /// 界面关闭了
    /// </summary>
    public virtual void OnViewClose(BaseView v)
    {
        
    }

    /// <summary>
    /// 此为界面的所有信息
    /// </summary>
    public List<BaseView> AllViews
    {
        // ToList returns a new list, so callers may iterate it while the cache changes.
        get { return _Views.Values.ToList(); }
    }
}
