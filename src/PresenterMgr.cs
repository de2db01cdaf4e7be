/*
 * Lazily created single registry of presenters keyed by name, which routes view requests to
 * whichever presenter binds the view name. RegistPresenter creates a presenter and its model
 * through FrameworkFactory, initialises the model and its network messages, then the presenter,
 * and can open it straight away. A stack of snapshots lets PushStack record which other views were
 * open and PopStack reopen them later. It also owns a shared full-screen mask placed under pop-up
 * windows, and UpdateLogic forwards frame updates and pending language changes to every presenter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using fastJSON;
using FairyGUI;
using UnityEngine;
using XLua;

/// <summary>
/// presenter 管理类
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class PresenterMgr {
	/// <summary>
	/// Created on first access to Instance.
	/// </summary>
	private static PresenterMgr _instance = null;

	/// <summary>
	/// 所有presenter
	/// </summary>
	private Dictionary<string, Presenter> _allPresenters = new Dictionary<string, Presenter>();

    /// <summary>
    /// 界面切换栈
    /// </summary>
    private Stack<StackInfoItem> _stack = new Stack<StackInfoItem>();

    public bool IsLockOrientation = false;

    /// <summary>
    /// Created once from the Common package and re-added under each pop-up.
    /// </summary>
    private FairyGUI.GComponent _mask;
    /// <summary>
    /// Stays -1 until the first ShowMask reads the main view's layer.
    /// </summary>
    private int _sorttingLayer = -1;

	private PresenterMgr()
    {
	}

	public static PresenterMgr Instance
	{
		get {
			if( _instance == null)
				_instance = new PresenterMgr();
			return _instance;
		}
	}

    /// <summary>
    /// 清空栈
    /// </summary>
    public void ClearStack()
    {
        _stack.Clear();
    }

    /// <summary>
    /// 向栈中压栈
    /// </summary>
    /// <param name="v"></param>
    public void PushStack(BaseView v)
    {
        // Snapshots every fully Open view except v and the guide view; Openning views are not
        // recorded.
        StackInfoItem item = new StackInfoItem();

        foreach (Presenter pres in _allPresenters.Values)
        {
            List<BaseView> views = pres.AllViews;
            for (var i = 0; i < views.Count; i++)
            {
                if (views[i] != v && views[i].State == ViewState.Open && !views[i].Name.Equals("guide"))
                {
                    InfoItem info = new InfoItem();
                    info.Pres = pres;
                    info.View = views[i];
                    item.Info.Add(info);
                }
            }
        }
        // Empty snapshots are not pushed, so each pop restores at least one view.
        if (item.Info.Count > 0)
        {
            _stack.Push(item);
        }
    }

    /// <summary>
    /// 从栈中弹栈
    /// </summary>
    public void PopStack()
    {
        if (_stack.Count == 0) return;

        StackInfoItem item = _stack.Pop();

        foreach (InfoItem info in item.Info)
        {
            BaseView view = info.View;

            // Views already open or opening are left alone, and the rest reopen through
            // OpenFromStack.
            if (view.State != ViewState.Open && view.State != ViewState.Openning)
            {
                view.OpenFromStack();
            }
        }
    }

    public static string GetPresenterNameByView(string viewname){
        
        // Reads the static _instance, so Instance must have been accessed before this call.
        // Returns an empty string when no presenter binds the view.
        foreach (KeyValuePair<string, Presenter> kvp in _instance._allPresenters)
        {
            if (kvp.Value.HasbindView(viewname))
            {
                return kvp.Value.Name;
            }
        }
        return "";
    }

    public void OpenViewBySequence(List<string> views)
    {
    }

    public BaseView OpenView(string name,bool stack = false)
    {
        // The first presenter whose bindings contain the name handles the call.
        foreach (KeyValuePair<string,Presenter> kvp in _allPresenters)
        {
            if (kvp.Value.HasbindView(name))
            {
                return kvp.Value.OpenView(name,stack);
            }
        }
        //如果没有找到，那么就直接返回
        return null;
    }

    public BaseView GetView(string name)
    {
        foreach (KeyValuePair<string, Presenter> kvp in _allPresenters)
        {
            if (kvp.Value.HasbindView(name))
            {
                return kvp.Value.GetView(name);
            }
        }
        //如果没有找到，那么就直接返回null;
        return null;
    }
    
    public void CloseView(string name)
    {
        foreach (KeyValuePair<string, Presenter> kvp in _allPresenters)
        {
            if (kvp.Value.HasbindView(name))
            {
                // Closes the view only if it is open, and stops searching at the first binding
                // presenter either way.
                if (kvp.Value.IsViewOpen(name))
                {
                    kvp.Value.CloseView(name);
                }
                return;
            }
        }
        //如果没有找到，那么就直接返回
    }

	public void RegistPresenter(string name, List<string> views, string modelname, string defaultview = "", bool defaultopen = false) {
        // A name that is already registered is ignored, and the first presenter is kept.
        if (_allPresenters.ContainsKey(name))
            return;
		Presenter pre = FrameworkFactory.GetPresenter(name);
		_allPresenters[name] = pre;
		// The model is initialised and its network messages registered before the presenter's Init
		// links the two.
		IModel mod = FrameworkFactory.GetModel(modelname);
		//先初始化本地数据结构
		mod.Init();
		//初始化网络消息
		mod.RegistNetMessage();
		pre.Init(name, views, mod,defaultview);
		if(defaultopen)
			pre.Open();
	}

	public bool Open(string name)
	{
		Presenter pre;
		if( _allPresenters.TryGetValue(name, out pre) == true)
		{
			// Unknown names and an Open that returns false both give false.
			if(pre.Open())
				return true;
		}
		return false;
	}

    /// <summary>
    /// 关闭发言者
    /// </summary>
    /// <param name="name">发言者名字</param>
	public bool Close(string name)
	{
		Presenter pre;
        if (_allPresenters.TryGetValue(name, out pre))
		{
			if(pre.Close())
				return true;
		}
		return false;
	}

    /// <summary>
    /// 获取presenter
    /// </summary>
    public Presenter GetPresenter(string presName)
    {
        Presenter p = null;
        _allPresenters.TryGetValue(presName, out p);
        return p;
    }

    /// <summary>
    /// 获取指定类型的presenter
    /// </summary>
    public T GetPresenter<T>(string presName) where T : Presenter
    {
        return GetPresenter(presName) as T;
    }

    /// <summary>
    /// 更新管理类
    /// </summary>
    public void UpdateLogic(float deltatime)
    {
        foreach (KeyValuePair<string, Presenter> kvp in _allPresenters)
        {
            kvp.Value.UpdateLogic(deltatime);
            //处理语言改变
            if (langFlag)
            {
                kvp.Value.OnLanguageChange();
            }
        }
        //清空所有标记
        flag = false;
        langFlag = false;
    }
    
    private bool flag = false;
    private bool langFlag = false;
    public void TestChangeLanguage()
    {
        // Sets the flag that the next UpdateLogic applies.
        langFlag = true;
    }
    

    /// <summary>
    /// 界面打开情况
    /// </summary>
    /// <param name="name">界面名字</param>
    public bool IsViewOpenOrOpening(string name)
    {
        BaseView view= GetView(name);
        if (view == null) return false;
        return view.State == ViewState.Open  || view.State == ViewState.Openning;
    }

    /// <summary>
    /// 获取当前已经打开的所有界面信息，需要注意的是只有界面完全打开才会算打开，正在打开动画的界面不会算
    /// </summary>
    public List<BaseView> GetAllViews()
    {
        List<BaseView> list = new List<BaseView>();

        foreach (Presenter pres in _allPresenters.Values)
        {
            foreach (BaseView v in pres.AllViews)
            {
                // Openning views are left out, unlike in IsViewOpenOrOpening.
                if (v.State == ViewState.Open)
                {
                    list.Add(v);
                }
            }
        }
        return list;
    }

    public void CloseAllViews()
    {
        foreach (Presenter mPres in _allPresenters.Values)
        {
            mPres.CloseAllView();
        }
    }
    
    /// <summary>
    /// 关闭所有界面，但是部分界面不需要关闭
    /// </summary>
    public void CloseAllViews(List<string> excludes)
    {
        foreach (Presenter mPres in _allPresenters.Values)
        {
            mPres.CloseAllView(excludes);
        }
    }
	/// <summary>
	/// 销毁所有界面
	/// </summary>
	public void DestroyAllViews()
	{
        foreach (Presenter mPres in _allPresenters.Values)
        {
            mPres.DestroyViews();
        }
    }

    public void DestroyView(string name)
    {
        foreach (Presenter mPres in _allPresenters.Values)
        {
            // Matches by presenter name, not view name, and destroys all of that presenter's
            // views.
            if (mPres.Name == name)
            {
                mPres.DestroyViews();
                break;
            }
        }
    }

    /// <summary>
    /// 关联界面
    /// </summary>
    /// <param name="viewName">关联的界面名字</param>
    /// <param name="hideViews">需要隐藏的界面</param>
    /// <param name="func">需要执行的关联界面方法名字</param>
    /// <param name="param">执行方法参数</param>
    public bool LinkToView(string viewName,List<string> hideViews,string func = null,object[] param = null)
    {
        if (string.IsNullOrEmpty(viewName)) return false;
        // Looks for a presenter named viewName; if there is none, it falls back to opening a view
        // of that name.
        Presenter p = GetPresenter(viewName);
        if (p == null)
        {
            OpenView(viewName);
            return true;
        }
        p.hideViews = hideViews;
        p._isLink = true;

        if (string.IsNullOrEmpty(func))
        {
            //不指定执行关联界面方法，那么重新打开界面
            p.OpenView(viewName,true);
        }
        else
        {
            // func is a public method name on the presenter, called by reflection. Arguments are
            // converted to each parameter type, and missing ones use the parameter default: for
            // M(int a, string b = "x") with param {"5"}, a gets 5 and b gets "x".
            MethodInfo info = p.GetType().GetMethod(func);
            ParameterInfo[] infos = info.GetParameters();
            object[] p1 = new object[infos.Length];
            for (int i = 0; i < infos.Length;i++)
            {
                if (param != null && i < param.Length)
                {
                    p1[i] = Convert.ChangeType(param[i],infos[i].ParameterType);
                }
                else
                {
                    p1[i] = infos[i].DefaultValue;
                }
            }
            info.Invoke(p,p1);
        }
        return true;
    }


    public FairyGUI.GComponent ShowMask(FairyGUI.GComponent popWin, bool overTopMenu = false)
    {
        if (_sorttingLayer == -1)
        {
            // The order is cached once as one above the main view's configured layer.
            _sorttingLayer = Data.Views["main"].layer + 1;
        }
        
        if (_mask == null)
        {
            _mask = FairyGUI.UIPackage.CreateObject("Common", "Mask").asCom;
        }
        // The mask is added to the root before the pop-up, so at equal sorting order the pop-up
        // lies above it.
        FairyGUI.GRoot.inst.AddChild(_mask);
        _mask.MakeFullScreen();

        if (overTopMenu == true)
        {
            // With overTopMenu both the mask and the pop-up take the cached order; otherwise the
            // mask uses 0 and the pop-up keeps its own order.
            _mask.sortingOrder = _sorttingLayer;
            FairyGUI.GRoot.inst.AddChild(popWin);
            popWin.sortingOrder = _sorttingLayer;
        }
        else
        {
            _mask.sortingOrder = 0;
            FairyGUI.GRoot.inst.AddChild(popWin);
        }

        // The mask is taken off the root when the pop-up leaves the stage.
        popWin.onRemovedFromStage.Add(OnCloseMask);

        popWin.MakeFullScreen();

        return _mask;
    }

    void OnCloseMask()
    {
        if (_mask != null)
        {
            FairyGUI.GRoot.inst.RemoveChild(_mask);
        }
    }

}

/// <summary>
/// One PushStack snapshot: the views that were fully open, each paired with its presenter.
/// </summary>
public class StackInfoItem
{
    public List<InfoItem> Info = new List<InfoItem>();

    /// <summary>
    /// 清理掉
    /// </summary>
    public void Clear()
    {
        if (Info != null)
        {
            for (int i = 0; i < Info.Count; i++)
            {
                if (Info[i].View != null)
                {
                    // PopStackWhenClose is turned off before each recorded view is closed.
                    Info[i].View.PopStackWhenClose = false;
                    Info[i].View.Close();
                }
            }
        }
    }
}

public class UIType
{
     public bool ClearStack;
     public UIShowMode ShowMode;
}
