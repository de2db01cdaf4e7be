/*
 * Plays configured sounds. SoundMgr keeps the list of live SoundClips and applies the music and
 * effect volume settings to them. SoundClip.Play loads the AudioClip through ResMgr and reuses a
 * pooled SoundAssetItem object of the same name or creates one. It then uses a DOTween sequence
 * for the configured delay and fade-in. A non-looping clip releases its object after its length,
 * and a looping clip releases it on Stop. Releasing a SoundAssetItem removes its clip from
 * SoundMgr's list. LowerItem lowers the volume of other clips while a sound plays and restores it
 * when a named timer fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;

/// <summary>
/// Component on each sound GameObject that ties it to the SoundClip currently using it. Released
/// objects are deactivated and reused for later plays of the same sound name.
/// </summary>
public class SoundAssetItem:MonoBehaviour
{
    private SoundClip _clip;
    public SoundClip Clip { get { return _clip; } }

    /// <summary>
    /// Static, so one pool is shared by every sound object and matched by GameObject name, which is
    /// the sound table's Name.
    /// </summary>
    static List<SoundAssetItem> _pool = new List<SoundAssetItem>();
    private void Awake()
    {
    }

    public void Init(SoundClip clip)
    {
        _clip = clip;
    }

    public void Release()
    {
        gameObject.SetActive(false);
        _pool.Add(this);
        SoundMgr.Instance.RemoveClip(_clip);
        _clip = null;
    }

    

    /// <summary>
    /// Runs the same steps as Release after t seconds, through Invoke by method name.
    /// </summary>
    public void Release(float t)
    {
        Invoke("Delay", t);
    }

    void Delay()
    {
        gameObject.SetActive(false);
        SoundMgr.Instance.RemoveClip(_clip);
        _clip = null;
        _pool.Add(this);
    }

    /// <summary>
    /// Takes a destroyed object out of the pool so Get never returns it. When SoundMgr is already
    /// gone, nothing is cleaned up.
    /// </summary>
    private void OnDestroy()
    {
        if (SoundMgr.Instance == null)
        {
            return;
        }
        SoundMgr.Instance.RemoveClip(_clip);
        _pool.Remove(this);
        _clip = null;
    }

    /// <summary>
    /// Searches from the end and removes the match from the pool. A null result makes
    /// SoundClip.Play create a new object.
    /// </summary>
    public static SoundAssetItem Get(string name)
    {
        SoundAssetItem si = null;
        for (int i = _pool.Count-1; i>=0; i--)
        {
            if (_pool[i].name == name)
            {
                si = _pool[i];
                _pool.RemoveAt(i);
                break;
            }
        }
        return si;
    }
}

public class SoundClip
{
    /// <summary>
    /// Shared counter. Each constructor increments it and copies the result, so the first clip gets
    /// 1 and every later clip a larger, unique value; RemoveClip matches on it.
    /// </summary>
    private static int _gid;
    int _guid;
    SoundType _type;
    public int Id;
    private AudioClip _clip;
    public AudioSource AudioSrc;
    public config_sound Table;
    private float _volume;
    public int Guide { get { return _guid; } }
    public SoundType Type { get { return _type; } }
    public AudioClip Clip { get { return _clip; } }
    public float Volume { get { return _volume; } set { _volume = value; } }
    private Sequence _sequence;
    public bool IgnoreVolumeChange = false;
    public SoundClip(int id, SoundType type)
    {
        _guid = _gid = _gid + 1;
        _type = type;
        Id = id;

        Table = Data.GetSound(id);

        _sequence = DOTween.Sequence();
    }

    

    /// <summary>
    /// The pooled object is taken before the asynchronous load, so another play cannot claim it
    /// meanwhile. The flag is cleared here so a Stop arriving before the load finishes is noticed
    /// at the end of the callback.
    /// </summary>
    public void Play(float volume)
    {
        _isStopOrStopping = false;
        _volume = volume;

        SoundAssetItem si = SoundAssetItem.Get(Table.Name);

        ResMgr.Instance.LoadAudioClip(Table.Name, (AudioClip rs) =>
        {
            _clip = rs;

            if (si == null)
            {
                GameObject obj = new GameObject(Table.Name);
                AudioSrc = obj.AddComponent<AudioSource>();
                AudioSrc.clip = _clip;
                AudioSrc.playOnAwake = false;

                si=obj.AddComponent<SoundAssetItem>();
                si.Init(this);
            }
            else
            {
                si.gameObject.SetActive(true);
                si.Init(this);
                // A reused object keeps its own AudioSource and clip, so the freshly loaded asset
                // is replaced by the clip already on the source.
                AudioSrc = si.GetComponent<AudioSource>();
                _clip = AudioSrc.clip;
            }

            // Killing the previous sequence stops a delayed start from an earlier Play from firing
            // later.
            if (_sequence != null)
            {
                _sequence.Kill();
            }

            _sequence = DOTween.Sequence();
            if (Table.Delay > 0)
            {
                _sequence.AppendInterval(Table.Delay);
            }
            _sequence.AppendCallback(() =>
            {
                AudioSrc.volume = volume;
                AudioSrc.loop = Table.IsLoop;

                AudioSrc.Play();

                if (Table.FadeInTime > 0.01f)
                {
                    AudioSrc.volume = 0;
                    // The fade target is read from Volume when the callback runs, so a volume
                    // change made during the delay is used.
                    AudioSrc.DOFade(this.Volume, Table.FadeInTime);
                }

                if (!Table.IsLoop)
                {
                    // Trace: a 2.5 s clip with a 0.5 s fade-in releases its object 3 s after it
                    // starts, counted after any delay.
                    si.Release(Clip.length + Table.FadeInTime);
                }


            });

            // If the table configures lowering, the LowerItem for that lowering type is created,
            // restarted or extended. The clip length is used as the lowering duration.
            if (Table.lowerP != null)
            {
                var lowerEff = SoundMgr.Instance.LowerEff;
                LowerItem e = null;
                if (lowerEff.TryGetValue(Table.lowerP.type,out e))
                {
                    if (!e.IsFinished)
                    {
                        e.Update(AudioSrc.clip.length, Table);
                    }
                    else
                    {
                        e.Init(AudioSrc.clip.length, Table);
                        e.OnStart();
                    }
                }
                else
                {
                    e =new LowerItem();
                    e.Init(AudioSrc.clip.length, Table);
                    lowerEff.Add(Table.lowerP.type, e);
                    e.OnStart();
                }
               
            }

            // Stop was called while the clip was still loading, when AudioSrc was null. Now that
            // the source exists, the stop is carried out.
            if (_isStopOrStopping)
            {
                _isStopOrStopping = false;
                Stop();
            }
        });

    }

    bool _isStopOrStopping=false;
    public void Stop()
    {
        // A clip that is already stopped or fading out is not stopped a second time.
        if (_isStopOrStopping && this.AudioSrc != null)
        {
            return;
        }
        _isStopOrStopping = true;
        if (this.AudioSrc == null)
        {
            return;
        }

        // A start still waiting on its delay is cancelled; its own release then happens here.
        bool pending = _sequence != null && _sequence.IsActive();
        if (pending)
        {
            _sequence.Kill();
        }

        if (Table.FadeOutTime > 0.01f)
        {
            // The starting volume is restored after the fade, so the pooled source is not left at
            // zero.
            var temp = AudioSrc.volume;
            Sequence s = DOTween.Sequence();

            s.Append(AudioSrc.DOFade(0, Table.FadeOutTime));
            s.AppendCallback(() =>
            {
                AudioSrc.Stop();
                AudioSrc.volume = temp;

                // A non-looping clip whose start already ran is released by the timed Release
                // scheduled in Play, so only looping or never-started clips are released here.
                if (Table.IsLoop || pending)
                {
                    AudioSrc.GetComponent<SoundAssetItem>().Release();
                }
            });
        }
        else
        {
            AudioSrc.Stop();
            if (Table.IsLoop || pending)
            {
                AudioSrc.GetComponent<SoundAssetItem>().Release();
            }
        }
        
    }

    private Tweener _fadeInOutT;
    /// <summary>
    /// endValue is an absolute volume. Any running fade is killed first so two tweens never drive
    /// the same source.
    /// </summary>
    public void FadeOut(float endValue,float duration)
    {
        if (this._fadeInOutT != null)
        {
            this._fadeInOutT.Kill();
        }
        this._fadeInOutT = AudioSrc.DOFade(endValue, duration);
    }

    /// <summary>
    /// Fades back to the clip's stored Volume, which lowering never changes.
    /// </summary>
    public void FadeIn(float duration)
    {
        if (this._fadeInOutT != null)
        {
            this._fadeInOutT.Kill();
        }
        var endValue = this._volume;
        this._fadeInOutT = AudioSrc.DOFade(endValue, duration);
    }
}

/// <summary>
/// One lowering effect per lowering type. It fades matching clips down at start and back up when
/// its timer ends.
/// </summary>
public class LowerItem
{
    config_sound _table;
    float _time;
    public bool IsFinished { get { return _isFinished; } }
    bool _isFinished;
    public void Init(float time, config_sound table)
    {
        this._time = time;
        this._table = table;
    }

    /// <summary>
    /// Restarts the effect with the new duration while it is still active, so a new sound extends
    /// the lowering instead of stacking another.
    /// </summary>
    public void Update(float time, config_sound table)
    {
        this._time = time;
        this._table = table;

        OnStart();
    }

    public void OnStart()
    {
        // The timer name depends only on the lowering type, so removing it first resets any
        // countdown still running for that type.
        TimeManager.Instance.RemoveTimer("LowerItem_" + _table.lowerP.type);
        var timer=TimeManager.Instance.GetTimer("LowerItem_" + _table.lowerP.type);
        timer.RegistCallBack(this._time, 1, OnEnd);

        var clips = SoundMgr.Instance.Clips;
        for (int i = 0; i <clips.Count; i++)
        {
            SoundClip c = clips[i];

            // Type -1 lowers every clip except those with this sound's table ID; otherwise only
            // clips whose table type equals the lowering type. Trace: scale 0.3 on a clip at
            // Volume 0.8 fades it to 0.24.
            if (_table.lowerP.type == -1 && c.Table.ID != this._table.ID)
            {
                c.FadeOut(c.Volume * _table.lowerP.scale, _table.lowerP.fade_out);
            }
            else if(c.Table.type== this._table.lowerP.type){
                c.FadeOut(c.Volume * _table.lowerP.scale, _table.lowerP.fade_out);
            }
        }
        _isFinished = false;
    }

    /// <summary>
    /// Uses the same selection as OnStart and fades each matched clip back to its own Volume.
    /// </summary>
    public void OnEnd(object o=null)
    {
        var clips = SoundMgr.Instance.Clips;
        for (int i = 0; i < clips.Count; i++)
        {
            SoundClip c = clips[i];
            if (_table.lowerP.type == -1 && c.Table.ID != this._table.ID)
            {
                c.FadeIn(_table.lowerP.fade_in);
            }
            else if (c.Table.type == _table.lowerP.type)
            {
                c.FadeIn(_table.lowerP.fade_in);
            }
            
        }
        _isFinished = true;
    }
}


public class SoundMgr : MonoBehaviour
{
    public const int MaxCount = 10;
    public static SoundMgr Instance;
    Vector2 _lastVolume;
    private List<SoundClip> _clips = new List<SoundClip>();
    /// <summary>
    /// Last play time per sound id, shared by music and effects, used to ignore repeats within
    /// INTERNALT.
    /// </summary>
    private Dictionary<int, float> _playInternal = new Dictionary<int, float>();
    public List<SoundClip> Clips { get { return _clips; } }

    const float INTERNALT = 0.1f;
    bool _enableBgm;
    /// <summary>
    /// Enabling sets music volume to 1, not to an earlier level, and disabling sets it to 0. Both
    /// write the settings without saving them.
    /// </summary>
    public bool EnableBGM
    {
        get { return _enableBgm; }
        set
        {
            
            if (value)
            {
                _bgmVolume = 1;
            }
            else
            {
                _bgmVolume = 0;
            }
            Data.Setting._bgmVolume = _bgmVolume;
            Data.Setting._bgmEnabled = value;

            SetBgmVolume();
            _enableBgm = value;
        }
    }
    bool _enableSFX;
    /// <summary>
    /// Enabling restores the saved effect volume.
    /// </summary>
    public bool EnableSFX
    {
        get { return _enableSFX; }
        set
        {
            if (value)
            {
                _fxVolume = Data.Setting._soundFxVolume;
            }
            else
            {
                _fxVolume = 0;
            }

            SetFXVolume();
            
            _enableSFX = value;
        }
    }

    private float _bgmVolume;

    public float BgmVolume
    {
        get { return _bgmVolume; }
        set
        {
            // The live volume is clamped to 0..1, but the unclamped value is what goes into the
            // settings and is saved.
            _bgmVolume = Mathf.Clamp01(value);
            SetBgmVolume();
            Data.Setting._bgmVolume = value;

            Data.SaveGameSetting();
        }
    }
    private float _fxVolume;

    public float FXVolume
    {
        get { return _fxVolume; }
        set
        {
            _fxVolume = Mathf.Clamp01(value);
            SetFXVolume();
            Data.Setting._soundFxVolume = value;

            Data.SaveGameSetting();
        }
    }

    /// <summary>
    /// 跟音效类型相关的降低  BGM类的音效不需要添加配置
    /// </summary>
    public Dictionary<int,LowerItem> LowerEff = new Dictionary<int,LowerItem>();


    private void Start()
    {
        GoUtils.AddMissingComponent<AudioListener>(this.gameObject);
        Instance = this;
    }

    /// <summary>
    /// Tweens music and effect volume to _lastVolume over one second. Each tween step goes through
    /// the setters, so the settings are saved at every step.
    /// </summary>
    private void OnResumeVolume()
    {
        Vector2 v = new Vector2(BgmVolume, FXVolume);
        DOTween.To(() => { return v; }, (x) => {
            v = x;
            Instance.BgmVolume =v.x ;
            Instance.FXVolume = v.y;
        },
          _lastVolume, 1);
    }

    /// <summary>
    /// Trace: a second request for the same id 0.05 s after the first is ignored; at 0.12 s it
    /// plays. All running music is stopped before the new clip starts.
    /// </summary>
    public void PlayBgMusic(int soundId)
    {

        if (!_playInternal.ContainsKey(soundId))
        {
            _playInternal.Add(soundId, Time.realtimeSinceStartup);
        }
        else
        {
            if (Time.realtimeSinceStartup - _playInternal[soundId] < INTERNALT)
            {
                return;
            }
        }
        _playInternal[soundId] = Time.realtimeSinceStartup;
        config_sound cs = Data.GetSound(soundId);
        if (cs == null)
        {
            return;
        }
        else
        {
            StopMusic();
            SoundClip v = new SoundClip(soundId, SoundType.MUSIC);
            _clips.Add(v);
            v.Play(_bgmVolume * cs.Volume);
        }

    }

    /// <summary>
    /// Plays alongside current music, with no repeat throttle and no stop.
    /// </summary>
    public void PlayBgMusicAdditively(int soundId)
    {
        config_sound cs = Data.GetSound(soundId);
        if (cs == null)
        {
            return;
        }
        SoundClip v = new SoundClip(soundId, SoundType.MUSIC);
        _clips.Add(v);
        v.Play(_bgmVolume*cs.Volume);
    }

    /// <summary>
    /// Counts any tracked clip, including ones still loading, waiting on a delay or fading out.
    /// </summary>
    public bool IsPlaying(int soundId)
    {
        for (int i = 0; i < _clips.Count; i++)
        {
            if (_clips[i].Table.ID == soundId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The clip is not added to the tracked list, so volume changes and RemoveClip do not reach it.
    /// </summary>
    public SoundClip GetClip(int soundId,SoundType type)
    {
        return new SoundClip(soundId, type);
    }

    /// <summary>
    /// The repeat timestamp is updated even when effects are disabled or the id is unknown. A
    /// volume of 0 or less means the effect volume times the table volume (0.5 × 0.8 = 0.4); a
    /// positive value is used as given.
    /// </summary>
    public void PlaySoundEffect(int soundId,float volume=0)
    {
        if (!_playInternal.ContainsKey(soundId))
        {
            _playInternal.Add(soundId, Time.realtimeSinceStartup);
        }
        else
        {
            if (Time.realtimeSinceStartup - _playInternal[soundId] < INTERNALT)
            {
                return;
            }
        }
        _playInternal[soundId] = Time.realtimeSinceStartup;

        if (!Data.Setting._soundFxEnabled)
        {
            return;
        }
        
        config_sound cs = Data.GetSound(soundId);
        if (cs == null)
        {
            return;
        }

        SoundClip v = new SoundClip(soundId, SoundType.EFFECT);

        _clips.Add(v);
        if (volume <= 0)
        {
            v.Play(_fxVolume * cs.Volume);
        }
        else
        {
            v.Play(volume);
        }
    }

    /// <summary>
    /// 测试音效用
    /// </summary>
    [ContextMenu("播放音效")]
    private void TestPlay()
    {
        PlaySoundEffect(10003);
    }

    /// <summary>
    /// Reads the stored volumes straight into the fields, which skips the setters and their save.
    /// </summary>
    public void Init()
    {
        GoUtils.AddMissingComponent<AudioListener>(this.gameObject);

        Instance = this;
        this._bgmVolume = Data.Setting._bgmVolume;
        this._fxVolume = Data.Setting._soundFxVolume;
    }

    public void RemoveClip(SoundClip clip)
    {
        if (clip == null)
        {
            return;
        }
        SoundClip sd = null;
        for (int i = 0; i < _clips.Count; i++)
        {
            // Matching on the unique id removes only this clip, even when several clips play the
            // same sound id.
            if (_clips[i] != null && _clips[i].Guide == clip.Guide)
            {
                sd = _clips[i];
                break;
            }
        }

        if (sd != null)
        {
            _clips.Remove(sd);
        }
    }

    private void SetBgmVolume()
    {
        for (int i = 0; i < _clips.Count; i++)
        {
            if (_clips[i].Type == SoundType.MUSIC)
            {
                // Volume becomes the setting times the table volume. Effects marked
                // IgnoreVolumeChange are skipped by SetFXVolume below.
                _clips[i].Volume = this._bgmVolume * _clips[i].Table.Volume;
                _clips[i].AudioSrc.volume = _clips[i].Volume;
            }
        }
    }

    private void SetFXVolume()
    {
        for (int i = 0; i < _clips.Count; i++)
        {
            if (_clips[i].Type == SoundType.EFFECT && _clips[i].IgnoreVolumeChange==false )
            {
                _clips[i].Volume = this._fxVolume * _clips[i].Table.Volume;
                _clips[i].AudioSrc.volume = _clips[i].Volume;
            }
        }
    }

    public void StopMusic(int soundId=0)
    {
        // An id of 0 or less stops every music clip. The loop runs backwards because Stop can
        // release a clip and remove it from _clips at once.
        if (soundId <= 0)
        {
            for (int i = _clips.Count - 1; i >= 0; i--)
            {
                if (_clips[i].Type == SoundType.MUSIC)
                {
                    _clips[i].Stop();
                }
            }
        }else
        {
            for (int i = 0; i < _clips.Count; i++)
            {
                if (_clips[i].Type == SoundType.MUSIC)
                {
                    if(_clips[i].Id== soundId)
                    {
                        _clips[i].Stop();
                    }
                    
                }
            }
        }
    }

    public void StopEff(int soundId)
    {
        for (int i = 0; i < _clips.Count; i++)
        {
            if (_clips[i].Type == SoundType.EFFECT)
            {
                if (_clips[i].Id == soundId)
                {
                    _clips[i].Stop();
                }
            }
        }
    }

    public void StopAll()
    {
        // Backwards for the same reason as StopMusic: a stopped clip may leave the list
        // immediately.
        for (int i = _clips.Count - 1; i >= 0; i--)
        {
            _clips[i].Stop();
        }
    }

    
    private void Update()
    {
        
    }


    private void OnDestroy()
    {
        
    }
}
