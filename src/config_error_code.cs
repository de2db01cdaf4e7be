/*
 * Serializable config row that holds one integer error code.
 */
using System;

[Serializable]
public class config_error_code
{
    public int error_code;
}
