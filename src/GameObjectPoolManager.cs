/*
 * Keeps GameObjectPool instances by name under one root object that carries DontDestroyGo.
 * Creating a pool gives it its own child transform and starts its asynchronous Init. Lookups by
 * name pass Get and Remove to that pool; an unknown name returns null or does nothing. A timer
 * registered with TimeManager calls every pool's UpdateLogic.
 */
using System.Collections.Generic;
using UnityEngine;
#region GameObject缓存池管理器
/// <summary>
/// GameObject缓存池管理器
/// </summary>
public class GameObjectPoolManager : Singleton<GameObjectPoolManager>
{
    private Dictionary<string, GameObjectPool> m_PoolDic;

    private Transform m_RootPoolTrans;

    public GameObjectPoolManager()
    {
        m_PoolDic = new Dictionary<string, GameObjectPool>();
        GameObject poolGo = new GameObject("ObjcetPoolManager");
        m_RootPoolTrans = poolGo.transform;
        poolGo.AddComponent<DontDestroyGo>();

        TimeManager.Instance.GetTimer("GameObjectPool").RegistCallBack(60f, 0, UpdateLogic, null, true);
    }

    public void UpdateLogic(object o)
    {
        foreach (var pool in m_PoolDic)
        {
            pool.Value.UpdateLogic();
        }
    }

    /// <summary>
    /// Returns true for an empty dictionary; a pool reports false until its prefab load has called
    /// back.
    /// </summary>
    public bool CheckAllPoolInitFinish()
    {
        foreach(var pool in m_PoolDic)
        {
            if (!pool.Value.InitFinish)
            {
                return false;
            }
        }
        return true;
    }

    public T CreateObjectPool<T>(string poolName, string prefabName) where T : GameObjectPool,new()
    {
        // An existing name returns that pool and ignores prefabName. If the pool was created as
        // another type, the as cast yields null.
        if (m_PoolDic.ContainsKey(poolName))
            return m_PoolDic[poolName] as T;

        GameObject poolGo = new GameObject(poolName);
        poolGo.transform.SetParent(m_RootPoolTrans);
        T pool = new T();
        // Init only starts the load, so the returned pool may not be ready; check InitFinish or
        // onPoolInitComplete.
        pool.Init(poolName, prefabName, poolGo.transform);
        m_PoolDic.Add(poolName,pool);
        return pool;
    }

    public GameObject GetGameObject(string poolName, Vector3 position, Transform parent = null)
    { 
        GameObjectPool pool = null;
        if(m_PoolDic.TryGetValue(poolName,out pool))
        {
            return pool.Get(position, parent);
        }
        return null;
    }

    public void RemoveGameObject(string poolName, GameObject go)
    {
        if (m_PoolDic.ContainsKey(poolName))
        {
            m_PoolDic[poolName].Remove(go);
        }
    }

    public void Destroy()
    {
        foreach(var pool in m_PoolDic)
        {
            // Destroying each pool's parent also destroys the objects parked under it. Objects
            // handed out and reparented elsewhere are not affected.
            GameObject.Destroy(pool.Value.Parent.gameObject);
        }

        m_PoolDic.Clear();
    }
}
#endregion
