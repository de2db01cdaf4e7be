// Stand-in for Sirenix.OdinInspector.SerializedScriptableObject (Odin Inspector): a ScriptableObject whose fields the asset files hold as JSON.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedScriptableObject : ScriptableObject
    {
    }
}
