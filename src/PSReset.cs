using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On a pooled effect prefab: remembers how its nodes were laid out and shown when it woke, and
/// Reset puts them back so the next use starts like a fresh one. GameBattler keeps the effect's
/// path in the object's name to return it to the right pool.
/// </summary>
public class PSReset : MonoBehaviour
{
    private class NodeState
    {
        public Transform node;
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;
        public bool active;
    }

    private List<NodeState> _states;

    private void Awake()
    {
        Record();
    }

    private void Record()
    {
        _states = new List<NodeState>();
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t == transform)
            {
                continue;
            }
            _states.Add(new NodeState
            {
                node = t,
                localPosition = t.localPosition,
                localRotation = t.localRotation,
                localScale = t.localScale,
                active = t.gameObject.activeSelf,
            });
        }
    }

    public void Reset()
    {
        if (_states == null)
        {
            Record();
            return;
        }
        for (int i = 0; i < _states.Count; i++)
        {
            NodeState s = _states[i];
            if (s.node == null)
            {
                continue;
            }
            s.node.localPosition = s.localPosition;
            s.node.localRotation = s.localRotation;
            s.node.localScale = s.localScale;
            s.node.gameObject.SetActive(s.active);
        }
    }
}
