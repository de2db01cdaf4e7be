/*
 * Serializable item config row holding an integer id and an icon name.
 */
using System;

[Serializable]
public class config_item
{
    public int id;
    public string icon;
}
