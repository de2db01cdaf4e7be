using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drag arrow: a curve on the ground from the start to the end, arched by height at its middle,
/// with the arrow head (if set) at the end pointing along the curve.
/// </summary>
public class ArrowCurveTool : MonoBehaviour
{
    public float height = 2f;
    public int segmentCount = 20;
    public Transform arrow;
    public List<Vector3> points = new List<Vector3>();

    public void ShowOrHideLine(bool show)
    {
        gameObject.SetActive(show);
    }

    public void ShowLine(Vector3 start, Vector3 end)
    {
        ShowOrHideLine(true);
        Vector3 control = (start + end) * 0.5f + Vector3.up * height;
        int count = Mathf.Max(1, segmentCount);
        points.Clear();
        for (int i = 0; i <= count; i++)
        {
            float t = (float)i / count;
            float u = 1f - t;
            points.Add(start * (u * u) + control * (2f * u * t) + end * (t * t));
        }

        transform.position = start;
        if (arrow != null)
        {
            arrow.position = end;
            Vector3 dir = end - points[points.Count - 2];
            if (dir != Vector3.zero)
            {
                arrow.rotation = Quaternion.LookRotation(dir);
            }
        }
    }
}
