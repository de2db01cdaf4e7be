using UnityEngine;

/// <summary>
/// Description: 按钮按钮类型
/// </summary>
public enum ButtonStyle
{
    Confirm,        //仅确定按钮
    ConfirmCancel,  //确定/取消按钮
}

/// <summary>
/// Description: 角色类型
/// </summary>
public enum ActorType
{
    /// <summary>
    /// Fixed numbers; None = 0 is an unset field's default.
    /// </summary>
    None = 0,
    Enemy = 1,
    Hero = 2,
    Machine = 3
}
