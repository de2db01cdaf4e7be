/*
 * Ensures its GameObject has a GUIWrapper on Awake, including in edit mode, and copies
 * ControlByPoco into GUIWrapper's static setting.
 */
using UnityEngine;
using UWA.Android;

[ExecuteInEditMode]
public class UWA_Launcher : MonoBehaviour
{
    [Tooltip("Enable this to make UWA GOT controlled by Poco. [Not supported on IL2CPP]")]
    public bool ControlByPoco;

    void Awake()
    {
        Refresh(true);
    }

    void Refresh(bool removeOthers)
    {
        if (gameObject.GetComponent<GUIWrapper>() == null)
        {
            gameObject.AddComponent<GUIWrapper>();
        }
        GUIWrapper.ControlByPoco = ControlByPoco;
    }
}
