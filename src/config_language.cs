using System;

/// <summary>
/// Text row keyed by key_id.
/// </summary>
[Serializable]
public class config_language
{
    public string key_id;
    public string chinesesimplified;
}
