using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// Hides the node at point_path under the user's model for the frame window and shows it again
    /// when the window ends or the skill is interrupted.
    /// </summary>
    public class action_hide_point : action_processor
    {
        private GameObject _hidden;

        public override void begin()
        {
            base.begin();
            config_action_hide_point data = frame.data as config_action_hide_point;
            if (data == null || string.IsNullOrEmpty(data.point_path) || _effect.user == null || _effect.user.model == null)
            {
                return;
            }
            Transform node = _effect.user.model.transform.Find(data.point_path);
            if (node != null && node.gameObject.activeSelf)
            {
                _hidden = node.gameObject;
                _hidden.SetActive(false);
            }
        }

        public override void end()
        {
            base.end();
            if (_hidden != null)
            {
                _hidden.SetActive(true);
                _hidden = null;
            }
        }
    }
}
