/*
 * UI framework types: layer, object-state, touch-event, animation, panel-identifier, mask and
 * show-style enums, plus delegates for load progress, touch handling, state changes and animation
 * changes.
 */
using UnityEngine;

namespace FenraTo.UI
{
    /// <summary>
    /// Layer values are spaced 50, 200, 500 and 1000 rather than being consecutive, so code must
    /// use the enum values, not member positions.
    /// </summary>
    public enum EnumLayerType
    {
        scene = 50,
        panel = 200,
        Tips = 500,
        Notice = 1000,
    }

    public enum EnumObjectState
    {
        None = 0,
        Initial = 1,
        Loading = 2,
        Ready = 3,
        Disabled = 4,
        Closing = 5,
    }

    public enum EnumTouchEventType
    {
        OnClick = 0,
        OnDoubleClick = 1,
        OnDown = 2,
        OnUp = 3,
        OnEnter = 4,
        OnExit = 5,
        OnSelect = 6,
        OnUpdateSelect = 7,
        OnDeSelect = 8,
        OnDrag = 9,
        OnDragEnd = 10,
        OnDrop = 11,
        OnScroll = 12,
        OnMove = 13,
    }

    public enum EnumUIAnimationType
    {
        None = 0,
        OpenComplete = 1,
        CloseComplete = 2,
    }

    public enum EnumUIType
    {
        /// <summary>
        /// None is -1, so the first real UI, UiScene_Main, takes 0, and a default-initialised field
        /// means UiScene_Main, not None.
        /// </summary>
        None = -1,
        UiScene_Main = 0,
        UiScene_AR = 1,
        UiPanel_Photo = 2,
        UiPanel_SavePhoto = 3,
        UiPanel_Share = 4,
        UiPanel_QrCodeResults = 5,
        UiPanel_Loading = 6,
        UiPanel_AnimalList = 7,
        UiNotice_Guide = 8,
        UiNotice_CameraJurisdictionVertical = 9,
        UiTips_SystemOne = 10,
        UiTips_SystemTwo = 11,
        UiTips_InternetUnavailable = 12,
    }

    public delegate void LoadprogressEvent(float progress);

    public delegate void OnTouchEventHandle(GameObject _listener, object _args, params object[] _params);

    public enum PanelMaskStyle
    {
        None = 0,
        BlackAlpha = 1,
        Alpha = 2,
    }

    public enum PanelShouStyle
    {
        CenterScaleBigNomal = 0,
        TopToSlide = 1,
        DoweTSlide = 2,
        LeftToSlide = 3,
        RightToSlide = 4,
    }

    /// <summary>
    /// Argument order is new state, then old state; swapping them at a call site still compiles
    /// because both share one type.
    /// </summary>
    public delegate void StateChangedEvent(object sender, EnumObjectState newState, EnumObjectState oldState);

    public delegate void UIAnimationChangedEvent(EnumUIAnimationType enumUIAnimationType);
}
