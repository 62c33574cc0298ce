/// <summary>
/// Shared enums for network status, player animation state, scanning mode, screen orientation,
/// share platform, eye, gradient blending and direction, web view type and target image type. Each
/// value is set explicitly, so the enums can be stored or compared as integers.
/// </summary>
public enum EnumNetworkStatus
{
    None = -1,
    No = 0,
    Wif = 1,
    Mobile = 2,
}

public enum EnumPlayerStateType
{
    /// <summary>
    /// Starts at 1, so the default value 0 of this enum names no member.
    /// </summary>
    Animation01 = 1,
    Animation02 = 2,
    Animation03 = 3,
    Animation04 = 4,
}

public enum EnumScanningModel
{
    QrCode = 1,
    AR = 2,
}

public enum EnumScreenOrientType
{
    Horizontal = 0,
    Vertical = 1,
}

public enum EnumSharePlatform
{
    Custom = 0,
    QQ = 1,
    qzone = 2,
    wechat = 3,
    wechatmoments = 4,
    sinaweibo = 5,
}

public enum Eye
{
    Single = 0,
    LeftEye = 1,
    RightEye = 2,
}

public enum GradientBlend
{
    Override = 0,
    Add = 1,
    Multiply = 2,
}

public enum GradientType
{
    Horizontal = 0,
    Vertical = 1,
}

public enum OpenWebViewType
{
    ActivityRules = 1,
}

public enum TargetImageType
{
    Animal = 1,
    RedPacket = 2,
}
