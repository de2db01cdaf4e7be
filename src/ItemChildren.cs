/*
 * Holds references to a UI item's child objects and animates a number in one Text slot.
 * SetStartValue shows a base value. SetValue queues an increase that Set applies in steps,
 * rescheduling itself with Invoke every _freq seconds until the pending amount is used up. Each
 * step is 6% of the pending amount at the last SetValue, at least 1. For example, from 0,
 * SetValue(100) gives steps of 6 for 16 steps (96), then a final step of 4, reaching 100 after 17
 * steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemChildren : MonoBehaviour
{
    public int id;
    public string presentName;      //用于接入表现器，独立部分逻辑
    private Presenter presenter;
    public GameObject[] objList;
    public Image[] imgList;
    public RawImage[] rimgList;
    public Text[] textList;
    
    public TextMeshProUGUI[] textListEx;    //弃用Text保留
    public ItemChildren[] children;
    public MonoBehaviour[] Monos;


    #region 属性变化
    private float _r = 0.06f;
    private float _freq = 0.03f;
    private string _format = "";
    private int _ind;
    private int _left;
    private int _inc;
    private int _current;


    #endregion

    private void ScrollCellIndex(int idx)
    {
        // Resolves the presenter only once, and only when presentName is set.
        if (presenter == null && !string.IsNullOrEmpty(presentName)) presenter = PresenterMgr.Instance.GetPresenter(presentName);
        
        
    }

    /// <summary>
    /// format is a string.Format pattern with the value as {0}; an empty format shows the plain
    /// number.
    /// </summary>
    public void SetStartValue(int v, int ind = 0, string format = "")
    {

        _ind = ind;
        _format = format;
        _current = v;
        if (string.IsNullOrEmpty(format))
        {
            this.textList[_ind].text = v.ToString();
        }
        else
        {
            textList[_ind].text = String.Format(format, v);
        }
    }

    public void SetValue(int amount, int ind = 0)
    {
        _ind = ind;
        //每帧增幅
        _left += amount;
        // The rate is recomputed from the whole pending amount, so calling SetValue again while
        // counting enlarges the step.
        _inc = (int)(_r * _left);
        if (_inc == 0) _inc = 1;
        // Dropping the scheduled step keeps a single Set chain running.
        CancelInvoke();
        Invoke("Set", _freq);
    }


    void Set()
    {
        // The last step is clamped to what remains, so _current lands exactly on the target.
        if (_left >= _inc)
        {
            _left -= _inc;
        }
        else
        {
            _inc = _left;
            _left = 0;
        }

        _current += _inc;

        if (string.IsNullOrEmpty(_format))
        {
            this.textList[_ind].text = _current.ToString();
        }
        else
        {
            textList[_ind].text = String.Format(_format, _current);
        }

        if (_left > 0) Invoke("Set", _freq);

    }

    public void Clear()
    {
        // Only resets the base value; pending amount and shown text are left as they are.
        _current = 0;
    }

    void OnDisable()
    {
         
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
