/*
 * Two small MonoBehaviours: one deactivates every non-null object in its inspector-set array when
 * HideObj is called; the other, at Start, gives its required Camera a depth texture if it has
 * none.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDeadAnim : MonoBehaviour
{
    public GameObject[] HideOther = new GameObject[]{};
    public void HideObj()
    {
        if (HideOther != null)
            for (int i = 0; i < HideOther.Length; i++)
            {
                if (HideOther[i] == null)
                    continue;
                HideOther[i].SetActive(false);
            }
    }
}

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start()
    {
        Set();
    }

    void Set()
    {
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
