using Sirenix.OdinInspector;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SceneData : SerializedScriptableObject
{
    public GameObject Scene;
    [HideInInspector]
    public string Name;
    public Vector3[] formationPos;

    private GameObject lastScene;
}
