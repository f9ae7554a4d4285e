/*
 * Collects window prefab names as public static string fields, so other code can refer to a field
 * instead of repeating the literal; the fields are mutable, not constants.
 */
using UnityEngine;

namespace Dark
{
    /// <summary>
    /// 窗口配置文件
    /// </summary>
    public class UIWindowConfig
    {
        public static string winName_Loading = "LoadingWindow";
        public static string winName_AlertWindow = "UIAlertWindow";
        public static string winName_WaringDialog = "UIWaringDialog";
        /// <summary>
        /// 主页窗口
        /// </summary>
        public static string winName_HomeWindow = "UIHomeWindow";
    }
}
