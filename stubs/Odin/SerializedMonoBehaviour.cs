// Stand-in for Sirenix.OdinInspector.SerializedMonoBehaviour (Odin Inspector): a MonoBehaviour whose fields the prefab files hold as JSON.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
