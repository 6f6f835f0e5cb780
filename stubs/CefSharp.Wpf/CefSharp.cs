// 替身：代替 CefSharp（Chromium 浏览器控件），只有 unit_app 用到的成员；不渲染页面，不运行脚本。
// Windows 上由 NuGet 的 CefSharp.Wpf 包代替本项目。
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// 全局设置
    /// </summary>
    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    /// <summary>
    /// 浏览器进程
    /// </summary>
    public static class Cef
    {
        /// <summary>
        /// Does nothing in this stub; in CefSharp, Shutdown closes down CEF and its browser
        /// processes.
        /// </summary>
        public static void Shutdown()
        {
        }
    }

    /// <summary>
    /// 绑定选项
    /// </summary>
    public class BindingOptions
    {
        public static BindingOptions DefaultBinder
        {
            get { return new BindingOptions(); }
        }
    }

    /// <summary>
    /// 页面可调用的对象，按名字保存
    /// </summary>
    public class JavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// The stub ignores isAsync and options and overwrites any object already stored under the
        /// same name, whereas CefSharp throws when a name is registered twice.
        /// </summary>
        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            objects[name] = objectToBind;
        }
    }

    public interface IWebBrowser : IDisposable
    {
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        void Reload(bool ignoreCache = false);
        void CloseBrowser(bool forceClose);
    }

    public interface IFrame
    {
    }

    public interface IJavascriptCallback
    {
        bool CanExecute { get; }
        Task ExecuteAsync(params object[] parms);
    }

    public static class WebBrowserExtensions
    {
        /// <summary>
        /// 替身不运行脚本
        /// </summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
        }

        /// <summary>
        /// The stub only stores the level in the control's ZoomLevel property, and any other
        /// IWebBrowser fails the cast; CefSharp sends the level to the browser host.
        /// </summary>
        public static void SetZoomLevel(this IWebBrowser browser, double zoomLevel)
        {
            ((Wpf.ChromiumWebBrowser)browser).ZoomLevel = zoomLevel;
        }

        public static void CloseDevTools(this IWebBrowser browser)
        {
        }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    #region 右键菜单
    public enum CefMenuCommand
    {
    }

    public enum CefEventFlags
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }
    #endregion

    #region 下载
    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback
    {
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }
    #endregion
}
