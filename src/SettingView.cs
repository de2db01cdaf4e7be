/*
 * Settings panel that binds its buttons each time it opens, toggles music and sound effects, opens
 * account binding or notices, and shows the user id. Init(string, Presenter) stores the presenter
 * and subscribes the open handler before calling the base. Every open then runs the parameterless
 * Init, which wires the clicks and syncs the button states from Data.Setting. Each toggle flips a
 * flag in Data.Setting, sets the matching SoundMgr volume to full or zero, and saves the settings
 * at once.
 */
using UnityEngine;
using FairyGUI;


public class SettingView : BaseView
{
    Presenter _present;
    public SettingView(string name) : base(name)
    {
    }


    /// <summary>
    /// Stores the presenter and subscribes to the view events. Subscribing here rather than in the
    /// open handler adds the handlers once per initialization, not once per open.
    /// </summary>
    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
        InitOnce();
        return base.Init(name, pre);
    }
    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    void OnViewOpen(BaseView v)
    {
        this.Init();
    }

    void OnViewClose(BaseView v)
    {

    }
    /// <summary>
    /// Runs on every open. A sound button shows selected when its channel is off, so selected means
    /// muted; for example, _bgmEnabled true leaves btn_music unselected. Clicking the mask behind
    /// the panel closes it, the same as btn_close.
    /// </summary>
    void Init()
    {

        this.FGUIComp.GetChild("btn_announcement").onClick.Add(ClickAnnouncementBtn);
        GObject btn_music = this.FGUIComp.GetChild("btn_music");
        btn_music.asButton.selected = !Data.Setting._bgmEnabled;
        btn_music.onClick.Add(ClickMusicBtn);
        GObject btn_sound = this.FGUIComp.GetChild("btn_sound");
        btn_sound.asButton.selected = !Data.Setting._soundFxEnabled;
        btn_sound.onClick.Add(ClickSoundBtn);
        this.FGUIComp.GetChild("btn_bind").onClick.Add(ClickBindAccountBtn);
        this.FGUIComp.GetChild("btn_close").onClick.Add(ClickCloseBtn);
        this.Mask.onClick.Add(ClickCloseBtn);
        // n18 shows the id held by the presenter registered as "user".
        this.FGUIComp.GetChild("n18").text = string.Format("{0}", PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetUserId());
    }

    /// <summary>
    /// Flips the music flag, maps it to volume 1 or 0 and saves right away; ClickSoundBtn does the
    /// same for effects.
    /// </summary>
    void ClickMusicBtn()
    {
        Data.Setting._bgmEnabled = !Data.Setting._bgmEnabled;
        if (Data.Setting._bgmEnabled)
        {
            SoundMgr.Instance.BgmVolume = 1;
        }
        else
        {
            SoundMgr.Instance.BgmVolume = 0;
        }
        Data.SaveGameSetting();
    }

    void ClickSoundBtn()
    {
        Data.Setting._soundFxEnabled = !Data.Setting._soundFxEnabled;
        if (Data.Setting._soundFxEnabled)
        {
            SoundMgr.Instance.FXVolume = 1;
        }
        else
        {
            SoundMgr.Instance.FXVolume = 0;
        }
        Data.SaveGameSetting();
    }

    void ClickBindAccountBtn()
    {
        //calling UserCenter
        Singleton<TinySDKInterface>.Instance.UserCenter();
    }

    void ClickAnnouncementBtn()
    {
        Singleton<TinySDKInterface>.Instance.ShowNotice(2, "1");
    }

    void ClickCloseBtn()
    {
        this.Close();
    }
}
