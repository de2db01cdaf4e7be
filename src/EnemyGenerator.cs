/*
 * Keeps map data and a started flag that Start and Pause toggle; its per-frame update and destroy
 * do nothing.
 */
using UnityEngine;

public class EnemyGenerator
{
    private bool _start;
    private MapData _map;
    public void Init(int id, MapData md)
    {
        _map = md;
    }

    public void Start()
    {
        _start = true;
    }

    public void Pause()
    {
        _start = false;
    }

    public void UpdateLogic(float delta)
    {

    }

    public void Destroy()
    {
    }
}
