using UnityEngine;

/// <summary>
/// The game's start, on the object of scene "Login": it stays across scene loads, brings up ResMgr,
/// SoundMgr and NetTips, loads the settings and the config, registers the presenters and opens the
/// Login view; every frame it ticks the presenters, the timers, the network and, through
/// LockstepManager, the current map.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<ResMgr>();
        gameObject.AddComponent<SoundMgr>();
        Instantiate(Resources.Load<GameObject>("NetTips"));
    }

    private void Start()
    {
        Singleton<TinySDKInterface>.Instance.Init();
        Data.StartUp(() =>
        {
            GetComponent<SoundMgr>().Init();
            FrameworkFactory.GloblInit();
            NetTips.Inst.Enable = true;
            GameNetManager.Connect();
            PresenterMgr.Instance.OpenView("Login");
        });
    }

    private void Update()
    {
        PresenterMgr.Instance.UpdateLogic(Time.deltaTime);
        TimeManager.Instance.Update(Time.deltaTime, Time.realtimeSinceStartup);
        GameNetManager.ProcessPackets();
        GameNetManager.UpdateLogic(Time.deltaTime);
        LockstepManager.instance.Update(Time.deltaTime);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            TimeManager.Instance.OnApplicationPause();
            Data.SaveGameSetting();
        }
        else
        {
            TimeManager.Instance.OnApplicationResume();
        }
    }

    private void OnApplicationQuit()
    {
        Data.SaveGameSetting();
    }

    public void BackToLogin()
    {
        if (GameMap.Instance != null)
        {
            GameMap.Instance.DestroyMap();
        }
        PresenterMgr.Instance.DestroyAllViews();
        PresenterMgr.Instance.ClearStack();
        PresenterMgr.Instance.OpenView("Login");
    }
}
