using UnityEngine;

/// <summary>
/// Keeps its GameObject across scene loads.
/// </summary>
public class DontDestroyGo : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
