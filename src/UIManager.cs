/*
 * A MonoBehaviour singleton, assigned in Awake, that survives scene loads together with four
 * prefab instances loaded from Resources. It finds the UIRoot and UITop scene objects by name, and
 * fetches their cameras and canvases lazily, then caches them. ShowUI parents a view under one of
 * the two roots by layer and stretches it over that root. Panels are hidden by moving them far
 * off-screen rather than deactivating them. The panel list and sort table are only read, re-sorted
 * or pruned here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;


using UnityEngine.EventSystems;


public class UIManager : MonoBehaviour {
    /// <summary>
    /// Null until Awake runs.
    /// </summary>
    private static UIManager _instance;
    /// <summary>
    /// Unity的UI摄像机
    /// </summary>
    private Camera _camera;
    private Camera _topCamera;
    /// <summary>
    /// 游戏中的所有UI根节点
    /// </summary>
    private GameObject _uiRoot;
    private GameObject _uiTopRoot;

    private Canvas root;
    private Canvas top_root;

    public static System.Action OnMainInit;

    #region GM
    /// <summary>
    /// The gu istyle.
    /// </summary>
    GUIStyle _guiStyle;

    /// <summary>
    /// 打开调戏工具
    /// </summary>
    public bool IsOpenGm = true;
    #endregion
    /// <summary>
    /// UI管理器
    /// </summary>
    /// <value>The instance.</value>
    public static UIManager Instance { get { return _instance; } }

    /// <summary>
    /// 当前UI摄像机
    /// </summary>
    /// <value>The current camera.</value>
    public Camera uiCamera
    {
        get
        {
            // Found by path on first access and cached; a missing or destroyed camera compares as
            // null, so the lookup runs again next time.
            if (_camera == null)
            {
                GameObject cam = GameObject.Find("UIRoot/UICamera");
                if (cam != null) { _camera = cam.GetComponent<Camera>(); }
            }

            return _camera;
        }
    }
    public Camera uiTopCamera
    {
        get
        {
            if (_topCamera == null)
            {
                var cam = GameObject.Find("UITop/UICamera");
                if (cam != null) { _topCamera = cam.GetComponent<Camera>(); }
            }
            return _topCamera;
        }
    }

    /// <summary>
    /// 界面根节点
    /// </summary>
    public Transform UIRoot { get { return _uiRoot.transform; } }

    public RectTransform UIRootAnchor
    {
        get
        {
            // Null if there is no child named Anchor or the child is not a RectTransform.
            Transform anchor = _uiRoot.transform.Find("Anchor");
            return anchor != null ? anchor as RectTransform : null;
        }
    }

    public Transform UITopRoot { get { return _uiTopRoot.transform; } }

    public Canvas UIRootCanvas
    {
        get
        {
            if (root == null)
                root = UIRoot.GetComponent<Canvas>();
            return root;
        }
    }

    public Canvas UITopRootCanvas
    {
        get
        {
            if (top_root == null)
                top_root = _uiTopRoot.GetComponent<Canvas>();
            return top_root;
        }
    }

    /// <summary>
    /// Kept in step with BaseUISorts; RemovePanel removes from both only when the dictionary has
    /// the panel.
    /// </summary>
    private List<GameObject> BaseUI = new List<GameObject>();
    private Dictionary<GameObject, int> BaseUISorts = new Dictionary<GameObject, int>();

    /// <summary>
    /// 管理器开始运作
    /// </summary>
    public System.Action EndOfFrameAction;

    public ItemChildren DefaultPos;
    public ItemChildren GiftPos;
    public ItemChildren SkillPos;
    public ItemChildren DefeatRPos;

    /// <summary>
    /// Resources.Load returning null here makes Instantiate throw. The four instances and this
    /// object are all kept across scene loads.
    /// </summary>
    void Awake()
    {
        GiftPos = Instantiate(Resources.Load("GiftPos")as GameObject).GetComponent<ItemChildren>();
        DefaultPos = Instantiate(Resources.Load("DefaultPos") as GameObject).GetComponent<ItemChildren>();
        SkillPos = Instantiate(Resources.Load("SkillPos") as GameObject).GetComponent<ItemChildren>();
        DefeatRPos = Instantiate(Resources.Load("DefeatRPos") as GameObject).GetComponent<ItemChildren>();
        DontDestroyOnLoad(DefeatRPos.gameObject);
        DontDestroyOnLoad(SkillPos.gameObject);
        DontDestroyOnLoad(GiftPos.gameObject);
        DontDestroyOnLoad(DefaultPos.gameObject);
        DontDestroyOnLoad(gameObject);
        _uiRoot = GameObject.Find("UIRoot");
        _uiTopRoot = GameObject.Find("UITop");
        _instance = this;

        _guiStyle = new GUIStyle();
        _guiStyle.normal.background = null;
        _guiStyle.normal.textColor = new Color(69f / 255, 250f / 255, 252f / 255);
        _guiStyle.fontSize = 40;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        
    }

    public void ShowPanel(config_view data,string panelName)
    {
    }

    /// <summary>
    /// Moves a panel far outside the view while leaving it active.
    /// </summary>
    readonly Vector2 hideOffset = new Vector2(10000, 10000);
    /// <summary>
    /// The panel must have a RectTransform, or the cast gives null and the assignment throws.
    /// </summary>
    public void HidePanel(GameObject go)
    {
        (go.transform as RectTransform).anchoredPosition = hideOffset;
    }

    public void ReshowPanel(GameObject go)
    {
        (go.transform as RectTransform).anchoredPosition = Vector2.zero;
    }

    public void RemovePanel(GameObject go)
    {
        if (BaseUISorts.ContainsKey(go))
        {
            BaseUISorts.Remove(go);
            BaseUI.Remove(go);
        }
    }

    /// <summary>
    /// Records 9999 as its sort value and draws it last, on top, among its siblings;
    /// SetPanelAsFirstSibling does the reverse with 0.
    /// </summary>
    public void SetPanelAsLastSibling(GameObject go)
    {
        if (BaseUISorts.ContainsKey(go))
        {
            BaseUISorts[go] = 9999;
        }
        go.transform.SetAsLastSibling();
    }

    public void SetPanelAsFirstSibling(GameObject go)
    {
        if (BaseUISorts.ContainsKey(go))
        {
            BaseUISorts[go] = 0;
        }
        go.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Layer 5 is Unity's built-in UI layer and goes under UIRoot; layer 24 goes under UITop; other
    /// layers keep their parent. Anchors stretch to the parent, but sizeDelta is unchanged, so the
    /// view exactly fills the parent only if sizeDelta is zero.
    /// </summary>
    public void ShowUI(GameObject go,config_view data)
    {
        if (go.layer == 5)
        {
            go.transform.SetParent(UIRoot, false); 
        } 
        else if (go.layer == 24)
        {
            go.transform.SetParent(UITopRoot, false);
        }
        
        RectTransform view = go.transform as RectTransform;
        if (view != null)
        {
            view.anchorMin = Vector2.zero;
            view.anchorMax = Vector2.one;
            view.anchoredPosition = Vector2.zero;
        }
    }

    public static void ShowLoading()
    {
    }

    public static void HideLoading()
    {
    }

    /// <summary>
    /// Returns the nearest object, starting with root itself and then its ancestors, that has a
    /// component implementing IEventSystemHandler, or null.
    /// </summary>
    GameObject GetHandler(GameObject root)
    {
        if (root == null)
        {
            return null;
        }

        for (Transform trans = root.transform; trans != null; trans = trans.parent)
        {
            if (trans.GetComponent<IEventSystemHandler>() != null)
            {
                return trans.gameObject;
            }
        }

        return null;
    }

    //执行夹缝里的帧率管理器的逻辑
    public System.Collections.IEnumerator WaitForEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        if (EndOfFrameAction != null)
        {
            EndOfFrameAction();
        }
    }

    void OnGUI()
    {
        GUIStyle fontStyle = new GUIStyle();
        fontStyle.normal.textColor = Color.green;
        fontStyle.fontSize = 25;
    }

    public void ShowNetLoading()
    {
    }

    public void CloseNetLoading()
    {
    }
}
