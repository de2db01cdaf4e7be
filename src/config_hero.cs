/*
 * Serializable hero config row; only an integer id is defined.
 */
using System;

[Serializable]
public class config_hero
{
    public int id;
}
