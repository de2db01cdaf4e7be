// Stand-in for UWA.Android.GUIWrapper (UWA GOT SDK): the profiler's on-device component; here it only keeps its flag and logs its start.
using UnityEngine;

namespace UWA.Android
{
    public class GUIWrapper : MonoBehaviour
    {
        public static bool ControlByPoco;

        void Start()
        {
            Debug.Log("[UWA] GUIWrapper started on \"" + name + "\" (ControlByPoco = " + ControlByPoco + ")");
        }
    }
}
