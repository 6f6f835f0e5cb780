/*
 * Lets every download go ahead under the file name the page suggests and asks CefSharp to show the
 * save dialog first; progress updates arrive and are ignored.
 */
using CefSharp;

namespace unit_app
{
    /// <summary>
    /// 下载：按建议的文件名继续，弹出保存对话框
    /// </summary>
    public class MyDownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            callback.Continue(downloadItem.SuggestedFileName, true);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }
}
