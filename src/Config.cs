using UnityEngine;

/// <summary>
/// 全局游戏速度配置
/// </summary>
public static class Config
{
    /// <summary>
    /// 全局移动速度倍率
    /// 值越大游戏整体节奏越快
    /// </summary>
    public static float MoveSpeedScale = 60.0f;
}
