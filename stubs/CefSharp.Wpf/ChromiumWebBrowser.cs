// 替身：代替 CefSharp.Wpf.ChromiumWebBrowser，不渲染页面；设置地址和刷新时发出加载开始、结束事件。
// Windows 上由 NuGet 的 CefSharp.Wpf 包代替本项目。
using System;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    /// <summary>
    /// 浏览器控件
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser, IBrowser
    {
        private string address;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public double ZoomLevel { get; set; }

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                Load();
            }
        }

        /// <summary>
        /// 加载页面：只发出事件
        /// </summary>
        private void Load()
        {
            // Both events fire at once on the caller's thread, unlike CefSharp, which raises them
            // on a CEF thread while a page loads.
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs());
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
        }

        public IBrowser GetBrowser()
        {
            return this;
        }

        void IBrowser.Reload(bool ignoreCache)
        {
            Load();
        }

        void IBrowser.CloseBrowser(bool forceClose)
        {
        }

        public void Dispose()
        {
        }
    }
}
