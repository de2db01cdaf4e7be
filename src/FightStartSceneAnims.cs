/*
 * Drives a list of scene Animators: each entry either plays until its layer 0 state reaches
 * normalized time 1, or is forced to its end state by Skip. When an entry finishes, its flags can
 * disable, hide or destroy its object, and the entry's linked objects are toggled. Awake consumes
 * a static skip flag, so the next instance to wake jumps straight to the end. Update polls every
 * frame until every entry is marked finished and then disables itself. Each completion, and the
 * final stop, call Recaculate on the CameraAdapter components under this object. A separate method
 * tweens a shader float forward or backward on listed renderers.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
/// <summary>
/// 主场景动画播放控制
/// </summary>
public class FightStartSceneAnims : SerializedMonoBehaviour 
{
    /// <summary>
    /// Assigned at the end of Awake, after any skip has run, so the most recently woken instance is
    /// the one exposed.
    /// </summary>
    public static FightStartSceneAnims Instance;

    /// <summary>
    /// Entries are walked backward in Skip and Update and forward in PlayAnim; a null entry is
    /// skipped, and an entry with no Animator is only marked finished.
    /// </summary>
    public List<AnimItem> Anims = new List<AnimItem>();
    public TextureMapping textureMappings;
    // 跳过动画，用于跨场景跳转
    public static bool SkipSceneAnim;

    private void Awake()
    {
        // The flag is cleared before Skip runs, so it affects only the next scene instance to
        // wake.
        if (SkipSceneAnim) 
        { 
            SkipSceneAnim = false; 
            Skip(); 
        }
        Instance = this;
    }

    /// <summary>
    /// 播放结束
    /// </summary>
    public void Skip()
    {
        // Each flag is applied independently, so an entry with several flags gets all of them in
        // this order. For example, Enable followed by Delete re-enables the Animator and then
        // destroys its object.
        for (var i = Anims.Count - 1; i >= 0; i--)
        {
            var anim = Anims[i];
            // Entries with no Animator still count as finished, which also runs their
            // HideOther/ShowOther lists.
            if (anim == null || anim.Anim == null)
            {
                if (anim != null)
                    anim.IsFinished = true;
                continue;
            }
            // 直接跳到结尾
            if (anim.SetFinshed) { anim.Anim.Play(0, 0, 1); anim.IsFinished = true; }
            // The SetFinshed branch plays layer 0 from normalized time 1, the end of the state;
            // Disable then marks the entry finished, which runs OnFinished, and stops the
            // Animator.
            if (anim.Disable) { anim.IsFinished = true; anim.Anim.enabled = false; }
            if (anim.Enable) { anim.Anim.enabled = true; }
            if (anim.Delete) { anim.IsFinished = true; Destroy(anim.Anim.gameObject); }
        }
    }

    public void PlayAnim()
    {
        // Only entries not yet finished get their Animator enabled, so entries already completed
        // by Skip stay as Skip left them.
        for (var i = 0; i < Anims.Count; i++)
        {
            if (Anims[i] == null || Anims[i].Anim == null)
            {
                if (Anims[i] != null)
                    Anims[i].IsFinished = true;
                continue;
            }

            if (!Anims[i].IsFinished)
            {
                Anims[i].Anim.enabled = true;
            }
        }
    }

    private void Update()
    {
        // Starts as true and is cleared by any entry still unfinished; entries with no Animator
        // count as finished.
        bool finished = true;
        for (var i = Anims.Count - 1; i >= 0; i--)
        {
            var anim = Anims[i];
            if (anim == null || anim.Anim == null)
            {
                if (anim != null)
                    anim.IsFinished = true;
                continue;
            }
            // Completion is read from layer 0's normalized time, so a looping state counts as done
            // after its first full cycle. Setting IsFinished runs OnFinished each time this branch
            // is reached.
            if (Anims[i].Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                if (anim.FDisable) { anim.Anim.enabled = false; }
                if (anim.FHide) { anim.Anim.gameObject.SetActive(false); }
                // Destroy takes effect at the end of the frame, so on a later frame the Unity null
                // check above catches this entry.
                if (anim.FDelete) { Destroy(anim.Anim.gameObject); }
                anim.IsFinished = true;
                Adapt();
            }
            if (!anim.IsFinished)
                finished = false;
        }

        // An empty list counts as finished, so the component disables itself on its first Update
        // and still runs Adapt once.
        if (Anims.Count == 0 || finished)
        {
            enabled = false;
            Adapt();
        }
    }

    private void Adapt()
    {
        // Passing true includes inactive children, so adapters under objects hidden by FHide or
        // HideOther are recalculated too.
        var adapters = GetComponentsInChildren<CameraAdapter>(true);
        foreach (var item in adapters)
        {
            item.Recaculate();
        }
    }

    /// <summary>
    /// 暂停节点替换
    /// </summary>
    /// <param name="isCache">是否缓存</param>
    public void OnCachePasuChanged(bool isCache)
    {
        if(null !=textureMappings)
        {
            var materials = textureMappings.materials;
            if (null != materials && materials.Length > 0)
            {
                // isCache swaps the ends. For example, with start_val 0, end_val 1 and time 0.5,
                // true tweens 1→0 and false tweens 0→1, each over 0.5 seconds.
                float start_val = isCache ? textureMappings.end_val : textureMappings.start_val;
                float end_val = isCache ? textureMappings.start_val : textureMappings.end_val;
                float time = textureMappings.time;
                
                for (var i = 0; i < materials.Length; ++i)
                {
                    if (null == materials[i])
                        continue;

                    MeshRenderer meshRender = materials[i].GetComponent<MeshRenderer>();
                    if (null != meshRender)
                    {
                        // The getter returns the fixed start value captured above. The setter
                        // writes "_Timeint" through meshRender.material, which gives each renderer
                        // its own material instance.
                        DOTween.To(()=> start_val, x=> meshRender.material.SetFloat("_Timeint", x), end_val, time);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Per-entry settings: SetFinshed, Disable, Enable and Delete act only in Skip, while FDelete,
/// FDisable and FHide act only when Update sees the state complete.
/// </summary>
public class AnimItem
{
    public Animator Anim;
    public bool SetFinshed;
    public bool Disable;

    public bool Enable;

    public bool Delete;


    public bool FDelete;
    
    public bool FDisable;

    public bool FHide;

    /// <summary>
    /// 播放结束后需要启动或者关闭的物体
    /// </summary>
    public GameObject[] HideOther = new GameObject[0];

    public GameObject[] ShowOther = new GameObject[0];

    private bool _isFinshed;

    /// <summary>
    /// Setting true always runs OnFinished, even when the value was already true, so the
    /// HideOther/ShowOther lists are applied again. Setting false only stores the value.
    /// </summary>
    public bool IsFinished
    {
        get
        {
            return this._isFinshed;

        }
        set
        {
            this._isFinshed = value;
            if (value)
            {
                OnFinished();
            }
        }
    }

    /// <summary>
    /// 结束后的滞后操作
    /// </summary>
    public void OnFinished()
    {
        // 关闭
        if (HideOther != null)
        {
            // Hiding runs before showing, so an object listed in both arrays ends up active.
            for (int i = 0; i < HideOther.Length; i++)
            {
                if (HideOther[i] == null)
                    continue;
                HideOther[i].SetActive(false);
            }
        }
        // 开启
        if (ShowOther != null)
        {
            for (int i = 0; i < ShowOther.Length; i++)
            {
                if (ShowOther[i] == null)
                    continue;
                ShowOther[i].SetActive(true);
            }
        }
    }

}

/// <summary>
/// Settings for OnCachePasuChanged; materials holds GameObjects, and only those with a MeshRenderer
/// are tweened.
/// </summary>
public class TextureMapping
{
    public float start_val;
    public float end_val;
    
    public float time;

    public GameObject[] materials = new GameObject[0];
}
