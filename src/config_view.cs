using System;

/// <summary>
/// Screen row keyed by view_name: the FairyGUI package and component, sorting layer, and menu
/// (empty leaves the main menu as it is; otherwise display mode then currency ids).
/// </summary>
[Serializable]
public class config_view
{
    public string view_name;
    public string package;
    public string component;
    public int layer;
    public bool full_screen;
    public bool mask;
    public int[] menu;
}
