/*
 * Prepares a WinForms WebView2 control, keeping its browser user data in a folder under the user's
 * local application data. The folder is created if absent.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;

namespace DockingApp
{
    public static class Util
    {
        public static async Task SettingCoreWebView2(WebView2 webView2, string savePath)
        {
            var localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), savePath);
            if (!Directory.Exists(localFilePath))
            {
                Directory.CreateDirectory(localFilePath);
            }

            // A null browser folder selects the installed WebView2 runtime. The awaited call must
            // finish before the control's CoreWebView2 is used.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, localFilePath, new CoreWebView2EnvironmentOptions());
            await webView2.EnsureCoreWebView2Async(environment);
        }
    }
}
