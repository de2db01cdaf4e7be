/*
 * Recycles instances of one prefab. Init loads the prefab asynchronously through ResMgr, creates
 * minCount instances with Get and hands them straight back with Remove, so the queue starts
 * filled; it then sets InitFinish and fires onPoolInitComplete. Get reuses the oldest parked
 * object or instantiates a new one. Remove parks an object inactive under the pool's parent. A
 * second queue records the server timestamp at which each object was parked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Obeject缓存池
/// 
/// 
/// </summary>
public class GameObjectPool
{
    private Queue<GameObject> m_PoolQueue;

    /// <summary>
    /// Enqueued and dequeued in step with m_PoolQueue, so the nth timestamp belongs to the nth
    /// parked object.
    /// </summary>
    private Queue<int> ObjUnactiveTime;

    private bool _initFinish;
    public bool InitFinish
    {
        get
        {
            return this._initFinish;
        }
    }

    private string m_PoolName;

    protected Transform m_Parent;

    public Transform Parent
    {
        get
        {
            return this.m_Parent;
        }
    }

    private GameObject prefab;

    public GameObject Prefab
    {
        get
        {
            return prefab;
        }
        set
        {
            prefab = value;
        }
    }

    protected const int exitTime = 60;

    public System.Action onPoolInitComplete;

    /// <summary>
    /// Read inside Init's load callback, so it must be set before the prefab finishes loading.
    /// </summary>
    public int minCount = 5; // 最小初始数量

    public GameObjectPool()
    {
        m_PoolQueue = new Queue<GameObject>();
        ObjUnactiveTime = new Queue<int>();
    }

    public virtual void Init(string poolName, string prefabName, Transform transform)
    {
        this.m_PoolName = poolName;
        this.m_Parent = transform;
        ResMgr.Instance.LoadGameObject(prefabName,
            (GameObject go) =>
            {
                this.prefab = go;
                this.prefab.SetActive(false);
                // The 5 is only the initial capacity; the list grows if minCount is larger.
                List<GameObject> tempList = new List<GameObject>(5);
                for(int i = 0; i < minCount; i ++)
                {
                    // Runs before InitFinish is true; prefab has just been set, so the queue is
                    // empty and each call instantiates.
                    tempList.Add(Get(Vector3.zero, transform));
                }

                for(int i= 0; i < tempList.Count; i ++)
                {
                    Remove(tempList[i]);
                }

                _initFinish = true;
                onPoolInitComplete?.Invoke();
            }, m_Parent);
    }

    // 缓存池自身逻辑，例如几分钟定時释放一次之类的
    public virtual void UpdateLogic()
    { }

    public virtual GameObject Get(Vector3 pos, Transform parent = null)
    {
        GameObject obj = null;
        if (m_PoolQueue.Count > 0)
        {
            // 如果当前 Pool 中仍有未被添加的 Obj， 则直接出栈
            obj = m_PoolQueue.Dequeue();
            // The timestamp is discarded with its object to keep the two queues aligned.
            this.ObjUnactiveTime.Dequeue();
        }
        else
        {
            // 如果出栈完毕， 则重新实例化
            obj = GameObject.Instantiate(prefab);
            obj.name = prefab.name;
            obj.transform.SetParent(parent);
            obj.SetActive(false);
        }

        obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.SetActive(true);

        return obj;
    }

    public virtual void Remove(GameObject obj)
    {
        // A linear scan; returning early keeps an object that is already parked from being queued
        // twice.
        if (m_PoolQueue.Contains(obj))
            return;

        m_PoolQueue.Enqueue(obj);
        this.ObjUnactiveTime.Enqueue(TimeManager.Instance.ServerTimeStamp);
        obj.SetActive(false);
        obj.transform.SetParent(Parent);
        // Only rotation is reset here. Get sets local position on reuse, and scale is left as it
        // was.
        obj.transform.rotation = Quaternion.identity;
    }

    public virtual void Destroy()
    {
        // Only forgets the parked objects; the GameObjects stay in the scene under Parent.
        m_PoolQueue.Clear();
        this.ObjUnactiveTime.Clear();
    }
}
