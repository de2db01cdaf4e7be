/*
 * Drives the lifecycle of one FairyGUI screen. A view looks up its config row by name. Opening it
 * loads the UI package asynchronously and creates the component. At the end of that frame the
 * component is added to GRoot with the configured sorting layer, the shared mask and optional
 * full-screen sizing, and then the open event and an open message fire. State moves through
 * Openning, Open, Hide, Close and Destroy, and the deferred completion step rechecks it, so a
 * close, hide or destroy issued while loading still takes effect. A ViewAssetItem on the created
 * GameObject links Unity destruction back to Destroy.
 */
using UnityEngine;
using System.Collections;
using XLua;
using System;
using FairyGUI;

[LuaCallCSharp(XLua.GenFlag.No)]
public abstract class BaseView
{
    /// <summary>
    /// OnStart and OnComplete are one-shot. Open and OpenFromStack run OnStart and then null it,
    /// and OnOpenComplete does the same with OnComplete, so a caller must assign them again before
    /// every open.
    /// </summary>
    public delegate void ViewCallBack();
    /// <summary>
    /// 界面开启
    /// </summary>
    public ViewCallBack OnStart;
    //界面开启后
    public ViewCallBack OnComplete;
    /// <summary>
    /// Only this class writes State; subclasses and callers can only read it.
    /// </summary>
    public ViewState State { get; private set; }
    public delegate void delBaseView(BaseView view);
    public delegate void delViewCloseEvent(BaseView view);
    public delegate void delViewDestoryEvent(BaseView view);
    public delegate void delViewOpenEvent(BaseView view);
    /// <summary>
    /// ViewOpenEvent is raised at the end of OnOpenComplete and ViewCloseEvent in M_Close; both are
    /// invoked without a null check.
    /// </summary>
    public event delViewOpenEvent ViewOpenEvent;
    public event delViewCloseEvent ViewCloseEvent;
    public event delViewDestoryEvent ViewDestroyEvent;
    protected string _name; //界面
    /// <summary>
    /// Set by Open. When true, M_Close pops PresenterMgr's stack once and clears the flag, so a
    /// second close does not pop again.
    /// </summary>
    public bool PopStackWhenClose;

    protected Presenter _presenter = null;

    protected object Param = null;
    /// <summary>
    /// Stays true until the first package load callback has created the component.
    /// </summary>
    private bool _isInit = true;
    public bool IsInit
    {
        get
        {
            return _isInit;
        }
    }
    public bool IsOpen
    {
        get { return State == ViewState.Open; }
    }

    public bool IsOpenFinish
    {
        get
        {

            // State reaches Open inside the load callback even if CreateObject gave no component,
            // so this also requires FGUIComp.
            if (!IsOpen || FGUIComp == null)
            {
                return false;
            }
            return true;
        }
    }

    public bool IsDestroy
    {
        get { return State == ViewState.Destroy; }
    }
    /// <summary>
    /// Config row for this view. It stays null when Data.Views has no entry for the name; Open and
    /// OpenFromStack then set State to None and load nothing.
    /// </summary>
    protected config_view Table = null;
    protected FairyGUI.UIPackage Package = null;
    public GComponent FGUIComp = null;
    /// <summary>
    /// One background shared by every view, created by ShowCommonBg.
    /// </summary>
    static GComponent _CommonBg = null;

    /// <summary>
    /// Created lazily by ShowMask from the Common package and reused on later opens until Destroy
    /// disposes it.
    /// </summary>
    public GComponent Mask = null;

    public BaseView(string name)
    {
        Data.Views.TryGetValue(name, out Table);
    }

    public void OnLanguageChange()
    {

    }
    public virtual void SetParam(object param)
    {
        Param = param;
    }
    private void M_Init(string name, Presenter pre)
    {
        _name = name;
        _presenter = pre;
    }

    /// <summary>
    /// The name and presenter are stored before InitializeView runs, so subclass overrides can
    /// already use them; the result is the subclass's result.
    /// </summary>
    public virtual bool Init(string name, Presenter pre)
    {
        M_Init(name, pre);
        return InitializeView();
    }

    protected virtual bool InitializeView()
    {
        return true;
    }
    public virtual void UpdateView(float deltatime)
    {

    }

    /// <summary>
    /// On Android and iOS this reads touch index 0, so it belongs in code that runs while a touch
    /// is active; elsewhere it returns the mouse position.
    /// </summary>
    protected Vector3 GetInputDevicePos()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Touch curTouch = Input.GetTouch(0);
            return curTouch.position;
        }
        else
        {
            return Input.mousePosition;
        }
    }

    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Returns this so calls can be chained; the component becomes visible only after the load and
    /// the end-of-frame step in OnOpenComplete.
    /// </summary>
    public virtual BaseView Open(bool popStackWhenClose)
    {
        if (FGUIComp != null && (State == ViewState.Hide))
        {
            FGUIComp.displayObject.gameObject.SetActive(true);
            State = ViewState.Open;
        }

        PopStackWhenClose = popStackWhenClose;
        // Any parameter set before Open is discarded here, so SetParam has to be called after
        // Open.
        Param = null;
        State = ViewState.Openning;
        if (OnStart != null)
        {
            OnStart();
            OnStart = null;
        }
        if (Table != null)
        {
            // 跳转功能控制
            LoginModel loginModel = PresenterMgr.Instance.GetPresenter<LoginPresent>(AllView.LoginP).GetModel<LoginModel>();
            // The view name is reported to TGInterface only when logged in and no GameMap instance
            // exists.
            if (loginModel.LoginFlag && GameMap.Instance == null)
            {
                Singleton<TGInterface>.Instance.OpenView(Table.view_name);
            }
            UpdateMenuDisplayMode();
            if (FGUIComp == null)
            {
                // The callback may run after Close, Hide or Destroy were called, so it promotes
                // State to Open only if it is still Openning.
                ResMgr.Instance.LoadUIPackage(Table.package, (package) =>
                {
                    Package = package;
                    var asset = UIPackage.CreateObject(Table.package, Table.component);
                    FGUIComp = asset.asCom;
                    if (FGUIComp != null)
                    {
                        FGUIComp.fairyBatching = true;
                        // Destroying this GameObject by any route calls back into the view through
                        // ViewAssetItem.
                        var assetItem = GoUtils.AddMissingComponent<ViewAssetItem>(FGUIComp.displayObject.gameObject);
                        assetItem.View = this;
                    }
                    if (State == ViewState.Openning)
                    {
                        State = ViewState.Open;
                    }
                    _isInit = false;
                    GameManager.Instance.StartCoroutine(OnOpenComplete());
                });

            }
            else
            {
                State = ViewState.Open;
                GameManager.Instance.StartCoroutine(OnOpenComplete());
            }
        }
        else
        {
            // Without a config row nothing is loaded, but a popStackWhenClose view is still pushed
            // below.
            State = ViewState.None;
        }
        // The push happens as soon as loading starts, so the stack follows call order, not load
        // completion order.
        if (popStackWhenClose)
        {
            PresenterMgr.Instance.PushStack(this);
        }

        return this;
    }

    /// <summary>
    /// Unlike Open, it does not change PopStackWhenClose or Param, does not push, and skips the
    /// TGInterface report. It shows the mask at once and parents a newly loaded component in the
    /// callback. An already open view is left untouched.
    /// </summary>
    public void OpenFromStack()
    {
        if (State == ViewState.Open)
        {
            return;
        }
        State = ViewState.Openning;
        if (OnStart != null)
        {
            OnStart();
            OnStart = null;
        }

        if (Table != null)
        {
            UpdateMenuDisplayMode();
            // 显示一个公共遮罩
            ShowMask();
            if (FGUIComp == null)
            {
                ResMgr.Instance.LoadUIPackage(Table.package, (package) =>
                {
                    Package = package;
                    FGUIComp = UIPackage.CreateObject(Table.package, Table.component).asCom;
                    if (FGUIComp != null)
                    {
                        FGUIComp.fairyBatching = true;
                        // A view closed or hidden during the load is not attached.
                        if (State == ViewState.Openning)
                        {
                            GRoot.inst.AddChild(FGUIComp);
                        }
                        if (Table.full_screen == true)
                        {
                            FGUIComp.MakeFullScreen();
                        }
                        var assetItem = GoUtils.AddMissingComponent<ViewAssetItem>(FGUIComp.displayObject.gameObject);
                        assetItem.View = this;
                    }
                    if (State == ViewState.Openning)
                    {
                        State = ViewState.Open;
                    }
                    _isInit = false;
                    GameManager.Instance.StartCoroutine(OnOpenComplete());
                });

            }
            else
            {
                State = ViewState.Open;
                GameManager.Instance?.StartCoroutine(OnOpenComplete());
            }
        }
        else
        {
            State = ViewState.None;
        }

    }
    /// <summary>
    /// 设置公共遮罩
    /// </summary>
    /// <param name="_dontCheck"></param>
    /// <param name="layer"></param>
    public void ShowMask(bool _dontCheck = false, int layer = -1)
    {
        // Passing true for _dontCheck ignores Table.mask; otherwise Table must exist. A layer of
        // -1 means Table.layer, so ShowMask(true, 50) puts the mask at sorting order 50.
        if (_dontCheck == false)
        {
            if (Table.mask == false)
            {
                return;
            }
        }
        if (Mask == null)
        {
            Mask = UIPackage.CreateObject("Common", "Mask").asCom;
        }
        if (layer == -1)
        {
            Mask.sortingOrder = Table.layer;
        }
        else
        {
            Mask.sortingOrder = layer;
        }

        GRoot.inst.AddChild(Mask);
        Mask.MakeFullScreen();
    }

    /// <summary>
    /// 关闭遮罩
    /// </summary>
    void HideMask()
    {
        if (Mask != null)
        {
            Mask.RemoveFromParent();
        }
    }
    /// <summary>
    /// After waiting for the end of the frame, the component is attached and shown first, then
    /// State is rechecked. Close detaches it, Destroy disposes it and Hide makes it invisible; each
    /// of these also removes the mask and stops before any event or message is sent.
    /// </summary>
    IEnumerator OnOpenComplete()
    {
        yield return new WaitForEndOfFrame();
        if (FGUIComp == null)
        {
            yield break;
        }
        // The component and the mask share Table.layer unless ShowMask is given another layer.
        FGUIComp.sortingOrder = Table.layer;
        ShowMask();
        GRoot.inst.AddChild(FGUIComp);
        FGUIComp.visible = true;
        if (this.State == ViewState.Close)
        {
            if (FGUIComp != null)
            {
                FGUIComp.RemoveFromParent();
            }
            HideMask();
            yield break;
        }

        if (State == ViewState.Destroy)
        {
            if (FGUIComp != null)
            {
                FGUIComp.Dispose();
            }
            HideMask();
            yield break;
        }
        else if (State == ViewState.Hide)
        {
            if (FGUIComp != null)
            {
                FGUIComp.visible = false;
            }
            HideMask();
            yield break;
        }

        
        if (Table.full_screen == true)
        {
            FGUIComp.MakeFullScreen();
        }


        // Fixed order: open event, then a message keyed by view_name with value 1 (M_Close sends
        // 0), then OnComplete, then guide setup.
        ViewOpenEvent(this);
        KeyValuesUpdate kv = new KeyValuesUpdate(Table.view_name, 1);
        MessageCenter.SendMessage(Table.view_name, kv);

        if (OnComplete != null)
        {
            OnComplete();
            OnComplete = null;
        }

        // Guide setup runs for every view except the one named guide.
        if (Name.Equals("guide") == false)
        {
            GuideManager.Instance.InitGuide(FGUIComp, this);
        }

        FGUIComp.position = Vector3.zero;
    }

    /// <summary>
    /// Does nothing when Table.menu is empty or for the main view itself. Otherwise the main
    /// presenter updates its menu mode only if one of its views is open.
    /// </summary>
    void UpdateMenuDisplayMode()
    {
        if (Table.menu.Length == 0)
        {
            return;
        }
        if (Table.view_name != AllView.MainV)
        {
            var present = PresenterMgr.Instance.GetPresenter<MainPresent>(AllView.MainP);
            if (present.HasOpenView())
            {
                present.UpdateDisplayMode(Table.menu);
            }
        }
    }
    /// <summary>
    /// State becomes Close first, so a pending OnOpenComplete detaches the component. The component
    /// is removed from its parent but kept, so the next Open reuses it without loading again.
    /// </summary>
    private void M_Close()
    {
        State = ViewState.Close;
        HideMask();
        if (FGUIComp != null)
        {
            FGUIComp.RemoveFromParent();
        }

        if (PopStackWhenClose)
        {
            //界面关闭时自动移除
            PresenterMgr.Instance.PopStack();
            PopStackWhenClose = false;
        }
        ViewCloseEvent(this);
        KeyValuesUpdate kv = new KeyValuesUpdate(Table.view_name, 0);
        MessageCenter.SendMessage(Table.view_name, kv);
    }

    public void CloseDirectly()
    {
    }
    /// <summary>
    /// Closing first means the close event and the 0 message fire before disposal.
    /// </summary>
    private void M_Destroy()
    {
        M_Close();
        if (FGUIComp != null)
        {
            FGUIComp.Dispose();
        }

        FGUIComp = null;

        // The Common package also supplies the mask and the shared background, so it is never
        // removed here.
        if (Table.package != "Common" && Package != null)
        {
            ResMgr.Instance.RemoveUIPackage(Package.name);
        }
    }

    /// <summary>
    /// The mask is disposed even on a second call. PopStackWhenClose is cleared before M_Destroy,
    /// so destroying a view does not pop the stack.
    /// </summary>
    public virtual void Destroy()
    {
        if (Mask != null)
        {
            Mask.Dispose();
        }
        Mask = null;
        if (State == ViewState.Destroy) {
            return;
        }
        PopStackWhenClose = false;
        M_Destroy();
        State = ViewState.Destroy;

    }
    public virtual void Close()
    {
        M_Close();
    }

    /// <summary>
    /// Only hides the component: it stays parented, the mask stays, and no close event or message
    /// is sent.
    /// </summary>
    public virtual void Hide()
    {
        if (FGUIComp != null)
        {
            FGUIComp.visible = false;
        }
        State = ViewState.Hide;
    }
    /// <summary>
    /// The background is created once at sorting order -100 so it sits below the views; later calls
    /// only make it visible again.
    /// </summary>
    public static void ShowCommonBg()
    {
        if (null == _CommonBg)
        {
            _CommonBg = UIPackage.CreateObject("Common", "Background").asCom;
            if (null != _CommonBg)
            {
                GRoot.inst.AddChild(_CommonBg);
                _CommonBg.MakeFullScreen();
                _CommonBg.sortingOrder = -100;
                return;
            }
        }
        else
        {
            _CommonBg.visible = true;
        }
    }

    public static void HidCommonBg()
    {
        if (null != _CommonBg)
        {
            _CommonBg.visible = false;
        }
    }

    /// <summary>
    /// 注册OnClick事件
    /// </summary>
    /// <param name="buttonName"> 按钮对象名</param>
    /// <param name="delHandle"> 响应函数</param>
    protected void RigisterButtonObjectEvent(string buttonName, EventTriggerListener.VoidDelegate delHandle)
    {
    }

    /// <summary>
    /// 注册OnClick事件重载2个参数
    /// </summary>
    /// <param name="goButton"> 按钮对象 </param>
    /// <param name="delHandle"> 响应函数</param>
    protected void RigisterButtonObjectEvent(GameObject goButton, EventTriggerListener.VoidDelegate delHandle)
    {
    }

    /// <summary>
    /// 取消OnClick事件
    /// </summary>
    /// <param name="goButton"> 按钮对象 </param>
    protected void DeRigisterButtonObjectEvent(GameObject goButton)
    {
    }

    /// <summary>
    /// 注册OnPress事件
    /// </summary>
    /// <param name="go"> 对象 </param>
    /// <param name="delHandle"> 响应函数 </param>
    protected void RigisterPressEvent(GameObject go, EventTriggerListener.VoidDelegate delHandle)
    {
    }

    /// <summary>
    /// 注册OnPressUp事件
    /// </summary>
    /// <param name="go"> 对象</param>
    /// <param name="delHandle"> 响应函数</param>
    protected void RigisterPressUpEvent(GameObject go, EventTriggerListener.EventDelegate delHandle)
    {
    }

    //长按注册事件
    protected void RigisterLongPressEvent(GObject obj, EventCallback1 action, float pressTime = 0.5f, EventCallback1 begin = null,
        EventCallback1 end = null)
    {
        // With once set, the action fires a single time per press after pressTime seconds of
        // holding (0.5 by default).
        var longPress = new FairyGUI.LongPressGesture(obj);
        longPress.once = true;
        longPress.trigger = pressTime;
        longPress.onBegin.Add(begin);
        longPress.onAction.Add(action);
        longPress.onEnd.Add(end);
    }

    #region  SendMessage(用于MVC中MessageCenter处理函数)
    /// <summary>
    /// Wraps the name and content in a KeyValuesUpdate and dispatches it under msgType.
    /// </summary>
    protected void SendMessage(string msgType, string msgName, object msgContent)
    {
        //构建键值更新信息结构体实例
        KeyValuesUpdate kv = new KeyValuesUpdate(msgName, msgContent);
        //构建全局消息类实例，将消息推送给全局消息类，全局消息类会对模块消息类进行调度(分发收到的事件给模块处理)
        MessageCenter.SendMessage(msgType, kv);

    }
    #endregion

    #region ReceiveMessage(用于MVC中MessageCenter处理函数)
    public void ReceiveMessage(string messagType, MessageCenter.MessageDelivery handler)
    {
        MessageCenter.AddMsgListener(messagType, handler);
    }
    #endregion

}

/// <summary>
/// Ties the lifetime of a view's GameObject to the view.
/// </summary>
public class ViewAssetItem : MonoBehaviour
{
    public BaseView View;

    protected void OnDestroy()
    {
        // When the GameObject is destroyed without a prior Close or Destroy, the presenter stack
        // is cleared before the view is destroyed.
        if (View.State != ViewState.Close && View.State != ViewState.Destroy)
        {
            PresenterMgr.Instance.ClearStack();
        }
        View.Destroy();
    }

}
