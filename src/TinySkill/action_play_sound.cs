/*
 * Plays the frame's sound through SoundMgr once, when the frame begins; the frame's end does
 * nothing more.
 */
namespace TinySkill
{
    public class action_play_sound : action_processor
    {
        public override void begin()
        {
            base.begin();
            config_action_play_sound data = frame.data as config_action_play_sound;
            // A zero or negative sound_id, or no SoundMgr yet, plays nothing.
            if (data != null && data.sound_id > 0 && SoundMgr.Instance != null)
            {
                SoundMgr.Instance.PlaySoundEffect(data.sound_id);
            }
        }
    }
}
