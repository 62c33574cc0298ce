using UnityEngine;

namespace FenraTo.UI
{
    /// <summary>
    /// 界面层级类型定义
    /// </summary>
    public enum EnumLayerType
    {
        /// <summary>
        /// Each layer has its own prefab folder in UIPathDefines, chosen by the enum name prefix.
        /// </summary>
        scene,      //场景层,显示游戏主界面信息
        panel,      //普通界面，在当前场景上显示的所需要的内容
        Notice,     //通告栏信息，最上层显示
        Tips,       //提示信息
    }

    /// <summary>
    /// 界面类型定义
    /// </summary>
    public enum EnumUIType
    {
        /// <summary> 加载场景UI </summary>
        UiScene_LoadingUI,
        /// <summary> 登录场景UI </summary>
        UiScene_LoginUI,
        
        //公共Pannel
        UiPanel_TopUtil,
        /// <summary> 跑马灯提示UI </summary>
        UiPanel_NoticeUI,
        
        /// <summary>
        /// Member names carry meaning here. The UiScene_ or UiPanel_ prefix picks the folder, and
        /// the whole name is both the prefab file name and the class name looked up by
        /// Type.GetType. Renaming a member therefore needs the prefab and the class renamed too.
        /// Values are implicit, so inserting a member mid-list renumbers every later one, which
        /// changes any stored integer value.
        /// </summary>
        UiPanel_MainUI,
        UiPanel_ItemInfoUI,
        UiPanel_PackageUI,
        UiPanel_UpgradeSureUI,
        UiPanel_PackageBagUI,
        UiPanel_PackageWashBagUI,
        UiPanel_SelectWashTypeUI,
        UiPanel_WasherUI,
        /// <summary> 注册草稿添加商品UI </summary>
        UiPanel_DraftGoodsUI,
        /// <summary> 注册草稿添加多属性商品UI </summary>
        UiPanel_DraftGoodsMulUI,
        /// <summary> 跳转打开拍照或图库的提示UI </summary>
        UiPanel_GotoTipUI,
        /// <summary> 在线客服UI </summary>
        UiPanel_ServicerHelpUI,
        /// <summary> 问题帮助UI </summary>
        UiPanel_AskHelpUI,
        /// <summary> 菜单UI </summary>
        UiPanel_MenuUI,
        /// <summary> 场景 -> 全场景UI </summary>
        UiPanel_MainView,
        /// <summary> 调试UI </summary>
        UiPanel_DebugStatusUI,
        /// <summary> 
        /// 1个按钮提示(单指令)
        /// QueryButtonParam(param1: 提示内容) 
        /// </summary>
        UiPanel_PromptBoxUI,
        /// <summary> 
        /// 1个确认一个取消(多指令)
        /// QueryButtonParam(param1: 提示内容)
        /// QueryButtonParam(param2: 确认按键文字)
        /// QueryButtonParam(param3: 取消按键文字)
        /// </summary>
        UiPanel_YNQueryUI,
        /// <summary> 
        /// 1个确认一个取消(多指令)
        /// QueryButtonParam(param1: 提示内容)
        /// QueryButtonParam(param2: 确认按键文字)
        /// QueryButtonParam(param3: 取消按键文字)
        /// </summary>
        UiPanel_ExitGameSureUI,
        /// <summary> 点击空白区域关闭的文本框提示 </summary>
        UiPanel_PointerRectBackTipsUI,
        UiPanel_SystemPermissionTipsUI,
        /// <summary> 三个提示按钮框 </summary>
        UiPanel_ThreeQueryBoxUI,
        /// <summary>
        /// 主页商品编辑
        /// </summary>
        UiPanel_MainPageEditUI,
        /// <summary>
        /// 商品编辑
        /// </summary>
        UiPanel_ProductEditUI,
        /// <summary>
        /// 设置
        /// </summary>
        UiPanel_SetUI,
        /// <summary>
        /// 帮助
        /// </summary>
        UiPanel_HelpUI,
        /// <summary>
        /// 更改收货地址
        /// </summary>
        UiPanel_ChangeGetAddressUI,
        /// <summary>
        /// 提示
        /// </summary>
        UiPanel_ScreenPromptUI,
    }
}
