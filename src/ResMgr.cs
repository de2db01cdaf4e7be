/*
 * Wraps Addressables loading behind callback and handle helpers for the config table, prefabs,
 * audio clips, generic assets, labelled batches and scenes. It also loads FairyGUI packages. The
 * first package request starts loading the shared "Common" package, and other requests are parked
 * in _pkg2Load until it finishes. _loadedPkg and _pkgWaiting stop a package from being loaded
 * twice and join callers onto a load already running. Each package is loaded by a pooled
 * UIPackageLoader. The loader fetches a "<name>_fui" descriptor and the "<name>_Label" assets,
 * then builds the package with CustomLoad resolving its resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.AddressableAssets.ResourceLocators;
using System.Linq;
using FairyGUI;
using System;

public class ResMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened ResMgr is the one every caller reaches.
    /// </summary>
    public static ResMgr Instance;
    /// <summary>
    /// Holds package names whose load has been started, not only finished ones, so a second request
    /// while a load is in flight waits for that load instead of starting another.
    /// </summary>
    HashSet<string> _loadedPkg=new HashSet<string>();
    /// <summary>
    /// Maps a package whose load is running to the combined callbacks of every caller asking for
    /// it. The entry is removed when the loader completes.
    /// </summary>
    Dictionary<string, Action<UIPackage>> _pkgWaiting = new Dictionary<string, Action<UIPackage>>();
    /// <summary>
    /// Every started loader, the common one included; RemoveUIPackage finds loaders here by package
    /// name.
    /// </summary>
    List<UIPackageLoader> _pkgLoaders=new List<UIPackageLoader>();
    ObjectPool<UIPackageLoader> _pool=new ObjectPool<UIPackageLoader>(null, null);
    bool _isCommonPkgLoaded;
    string _commonPkg="Common";
    /// <summary>
    /// Requests made before the common package is ready, keyed by package name. A second request
    /// for the same name overwrites the first callback, so only the later caller is answered.
    /// </summary>
    Dictionary<string, Action<UIPackage>> _pkg2Load = new Dictionary<string, Action<UIPackage>>();

    const string _config="config";

    public bool HasResUpdate;
    [Range(0,3000)]
    public float H=1280;
    [Range(0,1000)]
    public float W=720;

    /// <summary>
    /// Repeat rate in seconds for CheckUpdate once update checking is enabled.
    /// </summary>
    readonly float CheckInternal=10;
    AsyncOperationHandle<Font> _fontHandler;
    private void Awake()
    {
        Instance = this;
    }

    

    // Start is called before the first frame update
    void Start()
    {
        

        InitUIConfig();
    }

    

    private bool _enableUpdateCheck;
    /// <summary>
    /// Acts only when the value changes. Turning it on runs CheckUpdate at once and then every
    /// CheckInternal seconds; turning it off cancels those calls.
    /// </summary>
    public bool EnableUdateCheck
    {
        get { return _enableUpdateCheck; }
        set
        {
            if (_enableUpdateCheck != value)
            {
                _enableUpdateCheck = value;
                if (value)
                {
                    InvokeRepeating("CheckUpdate", 0, CheckInternal);
                }
                else
                {
                    CancelInvoke("CheckUpdate");
                }
            }
        }
    }


    void InitUIConfig()
    {
        _fontHandler = Addressables.LoadAssetAsync<Font>("Font");
        // When the "Font" asset arrives it is wrapped as a DynamicFont, registered under that name
        // and made the FairyGUI default.
        _fontHandler.Completed += (rs) =>
        {
            UIConfig.defaultFont = "SOURCEHANSANSCN-BOLD";
            var font = new DynamicFont("SOURCEHANSANSCN-BOLD", rs.Result);
            FontManager.RegisterFont(font, null);
        };


        // This is the first package request, so it also starts the common package load.
        LoadUIPackage("SpineAnim",null);
    }

    private List<string> _keys = new List<string>();
    /// <summary>
    /// Asks Addressables which catalogs changed and copies their ids into _keys. The check handle
    /// is created without auto-release, so it is released here by hand.
    /// </summary>
    private async void CheckUpdate()
    {
        Addressables.InitializeAsync();
        var checkH = Addressables.CheckForCatalogUpdates(false);

        await checkH.Task;
        if (checkH.Result.Count > 0)
        {
            _keys.Clear();
            _keys.AddRange(checkH.Result);
            
        }

        Addressables.Release(checkH);
    }

    /// <summary>
    /// Updates every changed catalog, then awaits the download size of each updated locator's keys
    /// one at a time.
    /// </summary>
    private async void UdateRes()
    {
        float totalSize = 0;
        var catalogHandler = Addressables.UpdateCatalogs(null, false);
        await catalogHandler.Task;

        foreach (var item in catalogHandler.Result)
        {
            var updateHandler = Addressables.GetDownloadSizeAsync(item.Keys);

            await updateHandler.Task;

            totalSize += updateHandler.Result;
        }
    }

    /// <summary>
    /// Only ever sets HasResUpdate to true, when the check returned at least one catalog.
    /// </summary>
    void OnCheckResult(AsyncOperationHandle<List<string>> rs)
    {
        if (rs.Result.Count > 0)
        {
            HasResUpdate = true;
        }
    }

    [ContextMenu("测试加载")]
    private void TestLoad()
    {

        var tip = NetTips.Inst;
        tip.Param.Content = "nettips_2";
        tip.Param.Type = TipsType.PopWin;
        tip.ShowTip();
    }

    [ContextMenu("测试分辨率")]
    void TestFit()
    {
        // Applies the inspector height H to the UI root and to the Login view, then stretches both
        // to full screen.
        GRoot.inst.height = H;
        GRoot.inst.MakeFullScreen();

        BaseView v=PresenterMgr.Instance.GetView("Login");
        v.FGUIComp.height = H;
        v.FGUIComp.MakeFullScreen();
    }

    void OnSingleComplete(UnityEngine.Object g)
    {
        GameObject.Instantiate(g);
    }

    #region 加载配置
    public void LoadConfig(Action<ConfigTable> onComplete)
    {
       // Loads the ConfigTable under the fixed key "config" and passes it on.
       Addressables.LoadAssetAsync<ConfigTable>(_config).Completed+=(rs) =>
       {
           ConfigTable t = rs.Result;
           onComplete?.Invoke(t);
       };
    }
    #endregion


    #region 加载预制体
    public void LoadGameObject(string key, Action<GameObject> result, Transform parent=null)
    {
        // Instantiates under parent when one is given; the caller gets the new GameObject.
        Addressables.InstantiateAsync(key, parent).Completed += (handler) =>
        {
            result?.Invoke(handler.Result);
        };
    }
    #endregion

    #region 加载音效
    public void LoadAudioClip(string key,Action<AudioClip> onComplete)
    {
        Addressables.LoadAssetAsync<AudioClip>(key).Completed += (handler) =>
        {
            onComplete?.Invoke(handler.Result);
        };
    }
    #endregion


    #region 加载GameObject
    /// <summary>
    /// Returns the handle so the caller can await it or release the instance itself.
    /// </summary>
    public AsyncOperationHandle<GameObject> LoadGameObject(string key)
    {
        return Addressables.InstantiateAsync(key);
    }
    #endregion

    #region 加载资源
    /// <summary>
    /// Object is a type parameter here, not UnityEngine.Object, so any type Addressables can load
    /// may be requested.
    /// </summary>
    public void LoadAsset<Object>(string key, Action<Object> onComplete)
    {
        Addressables.LoadAssetAsync<Object>(key).Completed += (result) =>
        {
            onComplete?.Invoke(result.Result);
        };
    }
    #endregion


    #region 批量加载指定LABEL类资源
    public AsyncOperationHandle<IList<Object>> LoadAssets<Object>(IList<object> keys, Action<Object> onComplete)
    {
        // Union mode loads assets matching any of the keys, and onComplete runs once per asset.
        // With the last argument false, dependencies are kept when some assets fail.
        return Addressables.LoadAssetsAsync<Object>(keys,onComplete, Addressables.MergeMode.Union,false);
    }
    #endregion


    #region 加载场景
    /// <param name="mode">叠加和单一</param>
    public AsyncOperationHandle<SceneInstance> LoadScene(string key,Action<AsyncOperationHandle<SceneInstance>> onComplete=null, LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true)
    {
        // The returned handle's SceneInstance is what ReleaseScene needs later to unload the
        // scene.
        var handler = Addressables.LoadSceneAsync(key, mode, activateOnLoad);
        handler.Completed += (si) =>
        {
            onComplete?.Invoke(si);
        };
        return handler;
    }


    #endregion

    #region 释放场景资源
    public AsyncOperationHandle ReleaseScene(SceneInstance scene,Action<AsyncOperationHandle<SceneInstance>> onComplete = null)
    {
        var handler = Addressables.UnloadSceneAsync(scene);
        handler.Completed += (si) =>
        {
            onComplete?.Invoke(si);
        };
        return handler;
    }
    #endregion

    #region FGUi
    /// <summary>
    /// Sets the flag before replaying the queue. The replayed LoadUIPackage calls then pass the
    /// ready check instead of writing back into _pkg2Load while it is being enumerated.
    /// </summary>
    void OnCommonPkgLoaded(UIPackage p)
    {
        _isCommonPkgLoaded = true;

        foreach (var item in _pkg2Load)
        {
            LoadUIPackage(item.Key,item.Value);
        }
        _pkg2Load.Clear();
    }
    /// <summary>
    /// Trace of a first call for "Login": "Common" starts loading and "Login" is queued. When
    /// "Common" completes, the replayed call finds "Login" absent, marks it, and starts its own
    /// loader. A request for "Common" itself made before it has loaded returns without being queued
    /// or answered.
    /// </summary>
    public void LoadUIPackage(string package, Action<UIPackage> onComplete)
    {
        UIPackageLoader loader=null;

        //加载公共包
        if (!_loadedPkg.Contains(_commonPkg))
        {
            _loadedPkg.Add(_commonPkg);
            loader= _pool.Get();
            _pkgLoaders.Add(loader);
            loader.Init(_commonPkg, OnCommonPkgLoaded);
            loader.StartLoad();
        }

        if (!_isCommonPkgLoaded)
        {
            if (package != _commonPkg)
            {
                _pkg2Load[package] = onComplete;
            }
            return;
        }

        if (_loadedPkg.Contains(package))
        {
            // GetByName finds a package only after AddPackage has run, so while its load is in
            // flight the callback waits for that load.
            if (_pkgWaiting.ContainsKey(package))
            {
                _pkgWaiting[package] += onComplete;
                return;
            }
            onComplete?.Invoke(UIPackage.GetByName(package));
            return;
        }

        // The package is marked and its callback recorded before the load starts, so calls made
        // while it loads join _pkgWaiting instead of starting another loader.
        _loadedPkg.Add(package);
        _pkgWaiting[package] = onComplete;
        loader= _pool.Get();
        _pkgLoaders.Add(loader);
        loader.Init(package, (p) =>
        {
            Action<UIPackage> waiting;
            if (_pkgWaiting.TryGetValue(package, out waiting))
            {
                _pkgWaiting.Remove(package);
                waiting?.Invoke(p);
            }
        });
        loader.StartLoad();
    }

    public void RemoveUIPackage(string package)
    {

        // The index is stepped back after RemoveAt so the element shifted into slot i is still
        // checked.
        for (int i = 0; i < _pkgLoaders.Count; i++)
        {
            if(_pkgLoaders[i].PackageName== package)
            {
                // Releases the Addressables handles before the loader returns to the pool; the
                // loader is then taken out of _pkgLoaders.
                _pkgLoaders[i].Release();
                _pool.Release(_pkgLoaders[i]);
                _pkgLoaders.RemoveAt(i);
                i--;

            }
        }

        _loadedPkg.Remove(package);
        // The package is only removed from FairyGUI if AddPackage has already registered it.
        if (UIPackage.GetByName(package) != null)
        {
            UIPackage.RemovePackage(package);
        }
    }
    #endregion

}

/// <summary>
/// Loads one FairyGUI package from Addressables. It keeps both handles until Release, because
/// CustomLoad reads the loaded assets whenever FairyGUI asks for a resource.
/// </summary>
public class UIPackageLoader
{
    private string _packageName;
    private Action<UIPackage> _onComplete;

    AsyncOperationHandle<TextAsset> _des;
    AsyncOperationHandle<IList<object>> _res;

    public string PackageName { get { return _packageName; } }

    public void Init(string name, Action<UIPackage> onComplete)
    {
        _packageName = name;
        _onComplete = onComplete;
    }

    /// <summary>
    /// Loads the descriptor and then the labelled assets in sequence. Both must be complete before
    /// AddPackage, which can call CustomLoad straight away. The callback runs after AddPackage, so
    /// UIPackage.GetByName finds the package inside it.
    /// </summary>
    public async void StartLoad()
    {
        _des=Addressables.LoadAssetAsync<TextAsset>(_packageName + "_fui");
        await _des.Task;

        _res=Addressables.LoadAssetsAsync<object>(_packageName + "_Label", null);
        await _res.Task;

        UIPackage pkg = null;
        pkg = UIPackage.AddPackage(_des.Result.bytes, string.Empty, CustomLoad);

        _onComplete?.Invoke(pkg);
    }

    /// <summary>
    /// Matches a resource FairyGUI asks for against the labelled assets after stripping
    /// "&lt;package&gt;_" from their names. DestroyMethod.None leaves them alone because the
    /// Addressables handles own them.
    /// </summary>
    public object CustomLoad(string name,string extention, Type type, out DestroyMethod destroy)
    {
        destroy = DestroyMethod.None;
        if (extention == ".bytes")
        {
            for (int i = 0; i < _res.Result.Count; i++)
            {
                TextAsset t = _res.Result[i] as TextAsset;
                // Trace: for package "Login", a TextAsset named "Login_data" becomes "data" and
                // matches a request for "data".
                if (t != null && t.name.Replace(_packageName + "_", "").Trim() == name)
                {
                    return t;
                }
            }
            return null;
        }

        for (int i = 0; i < _res.Result.Count; i++)
        {
            object obj = _res.Result[i];
            if (obj != null)
            {
                // Trace: a texture "Login_atlas0" prints as "Login_atlas0
                // (UnityEngine.Texture2D)". Removing the prefix and the type part and trimming
                // leaves "atlas0".
                string clsName = "(" + obj.GetType().FullName + ")";
                if (obj.ToString().Replace(_packageName + "_", "").Replace(clsName, "").Trim() == name)
                {
                    return obj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The name is cleared so a pooled loader no longer matches in RemoveUIPackage.
    /// </summary>
    public void Release()
    {
        Addressables.Release(_res);
        Addressables.Release(_des);
        _packageName = "";
        _onComplete = null;
    }
}
