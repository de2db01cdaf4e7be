/*
 * MonoBehaviour root for a view that indexes the objects listed in objs by name on Awake, so that
 * GetGO can fetch them. Init reruns Awake to rebuild that index on demand, and TweenCallBack
 * invokes tweenFinishCallBack when one is set.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using XLua;


public class UIViewRoot : MonoBehaviour
{
    public GameObject[] objs;

    private Dictionary<string, GameObject> _objDic = null;

    public ItemChildren[] allItemChildren;

    public System.Action tweenFinishCallBack;

    public string Name = "";

    protected virtual void Awake()
    {
        //给我做成一个字典吧，将所有界面内的gameobject放进去
        if (objs != null && objs.Length > 0)
        {
            _objDic = new Dictionary<string, GameObject>(objs.Length);
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i] != null)
                {
                    // Null slots are skipped, and a later object with the same name replaces an
                    // earlier one.
                    _objDic[objs[i].name] = objs[i];
                }
            }
        }
    }

    public void AnimationCallBack(object o)
    {
    }

    public void Init()
    {
        Awake();
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    public GameObject GetGO(string name)
    {
        GameObject obj = null;
        // Returns null when no index was built or the name is unknown.
        if (_objDic != null)
        {
            _objDic.TryGetValue(name, out obj);
        }
        return obj;
    }
	protected void OnDestroy() {
	}
    private void OnDisable()
    {
    }
    public void TweenCallBack()
    {
        if (tweenFinishCallBack != null)
        {
            tweenFinishCallBack();
        }
    }

    public void ScaleZero()
    {
        this.transform.localScale = Vector3.zero;
    }
}
