/*
 * Describes an extra object placed on a map tile: its prefab, original position, offset, rotation
 * and scale. Editor helpers find the scene's MapGenerator and take its child named after tileIndex
 * as Parent. Under that parent they keep one instance of the prefab, named after
 * tileChildrenIndex. At runtime MapData reads Prefab.name, oriPos, Rotation and Scale instead.
 */
using UnityEngine;

public class TileObjItem
{
    public GameObject Prefab;
    [HideInInspector]
    public Vector3 oriPos;

    [SerializeField, HideInInspector] private int tileIndex;
    [SerializeField, HideInInspector] private int tileChildrenIndex;
    public Vector3 offsetPos;
    public Vector3 Rotation;
    public Vector3 Scale;

    private GameObject _go;
    private Transform Parent
    {
        get
        {
            // Searches the scene on every access and returns null when no MapGenerator exists, so
            // SetPos and OnPrefabChange need one present.
            var mapGenerator
                = Object.FindObjectOfType<MapEditor.MapGenerator>();
            if (mapGenerator == null)
            {
                return null;
            }

            return mapGenerator.transform.Find(tileIndex + "");
        }
    }

    public TileObjItem()
    {
        // Without this, a new item would have zero scale.
        Scale = new Vector3(1f, 1f, 1f);
    }

    public void SetPos(int index, int listIndex, Vector2Int hvIndex)
    {
        tileIndex = index;
        tileChildrenIndex = listIndex;

        oriPos = Parent.position;
    }

    public void EditorReset()
    {
        OnPrefabChange();
    }

    private void OnPrefabChange()
    {
        // Removes any existing child with this name before instantiating, so repeated calls leave
        // one instance, placed in world space at oriPos + offsetPos.
        var transform = Parent.Find(tileChildrenIndex + "");
        if (transform != null)
        {
            Object.DestroyImmediate(transform.gameObject);
        }

        if (Prefab)
        {
            _go = Object.Instantiate(Prefab);
            _go.name = tileChildrenIndex + "";
            _go.transform.SetParent(Parent, false);
            _go.transform.position = oriPos + offsetPos;
            _go.transform.localEulerAngles = Rotation;
            _go.transform.localScale = Scale;
        }
    }

    private void OnPosChange(Vector3 pos)
    {
        // These handlers ignore their argument and reapply the current field to the live instance,
        // if one exists.
        if (_go)
        {
            _go.transform.position = oriPos + offsetPos;
        }
    }

    private void OnRotChange(Vector3 rot)
    {
        if (_go)
        {
            _go.transform.localEulerAngles = Rotation;
        }
    }

    private void OnScaleChange(Vector3 scale)
    {
        if (_go)
        {
            _go.transform.localScale = Scale;
        }
    }

    public void Clone(TileObjItem obj)
    {
        Prefab = obj.Prefab;
        oriPos = obj.oriPos;
        tileChildrenIndex = obj.tileChildrenIndex;
        OnPrefabChange();
    }
}
