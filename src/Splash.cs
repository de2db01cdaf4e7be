/*
 * Plays the "Splash" state on this object's Animator. Finish runs the OnFinshed callback and then
 * enables NetTips, so network tips stay suppressed until the splash ends. Close hides the parent
 * object.
 */
using DX;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class Splash : MonoBehaviour
{
    public static Splash Instance;

    public DXCallBack OnFinshed;

    private void Awake()
    {
        Instance = this;
    }

    [ContextMenu("播放闪屏")]
    public void StartSplash()
    {
        this.GetComponent<Animator>().Play("Splash");
    }

    public void Finish()
    {
        if (OnFinshed != null)
        {
            OnFinshed();
        }

        // Requires a NetTips instance to have woken already, since Inst is read directly.
        NetTips.Inst.Enable = true;
    }

    public void Close()
    {
        this.transform.parent.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Instance = null;
    }

}
