/*
 * Checks that MyDownloadHandler passes the suggested file name to the callback and asks for the
 * save dialog, using a small callback class that records both arguments.
 */
using CefSharp;
using Xunit;

namespace unit_app.Tests
{
    public class MyDownloadHandlerTests
    {
        private class Callback : IBeforeDownloadCallback
        {
            public string Path;
            public bool ShowDialog;

            public void Continue(string downloadPath, bool showDialog)
            {
                Path = downloadPath;
                ShowDialog = showDialog;
            }
        }

        [Fact]
        public void OnBeforeDownload_ContinuesUnderSuggestedName_WithDialog()
        {
            Callback callback = new Callback();
            // Both browser arguments are null, which works because the handler reads only the
            // download item and the callback.
            new MyDownloadHandler().OnBeforeDownload(null, null, new DownloadItem { SuggestedFileName = "data.csv" }, callback);
            Assert.Equal("data.csv", callback.Path);
            Assert.True(callback.ShowDialog);
        }
    }
}
