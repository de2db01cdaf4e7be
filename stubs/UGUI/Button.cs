// Stand-in for UnityEngine.UI.Button (Unity UI) and its onClick (Button.ButtonClickedEvent, a UnityEvent): the calls
// set in the inspector, kept in the prefab as {"m_OnClick": {"m_PersistentCalls": [{"m_Target": ".", "m_MethodName":
// "OnConfirm"}]}} (the target is the MonoBehaviour at that path), run in order by Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [SerializeField]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        [Serializable]
        public class ButtonClickedEvent
        {
            [SerializeField]
            List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

            public void Invoke()
            {
                foreach (PersistentCall call in m_PersistentCalls)
                    call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null).Invoke(call.m_Target, null);
            }
        }

        [Serializable]
        class PersistentCall
        {
            public MonoBehaviour m_Target;
            public string m_MethodName;
        }
    }
}
