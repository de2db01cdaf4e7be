namespace TinySkill
{
    /// <summary>
    /// Plays the named animation on the user's animators from its start.
    /// </summary>
    public class action_play_anim : action_processor
    {
        public override void begin()
        {
            base.begin();
            config_action_play_anim data = frame.data as config_action_play_anim;
            if (data != null && _effect.user != null && !string.IsNullOrEmpty(data.ani_name))
            {
                _effect.user.PlayAnimation(data.ani_name);
            }
        }
    }
}
