/*
 * Serializable gacha config row; only an integer id is defined.
 */
using System;

[Serializable]
public class config_gacha
{
    public int id;
}
