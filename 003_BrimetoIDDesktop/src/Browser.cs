using System;
using System.Linq;

namespace Brimeto.ID.Desktop
{
    /// <summary>
    /// Opens a URL in the platform's browser. On Windows it tries the registered https handler,
    /// then "start", then "cmd.exe /C start"; on macOS "open"; on Linux "xdg-open". Other platforms
    /// do nothing.
    /// </summary>
    public class Browser
    {
        public static void Launch(Uri url, BrowserPreferences preferences = null)
        {
            try
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    try
                    {
                        // Attempt to launch the default Windows browser.
                        try
                        {
                            string browserPath = DefaultWindowsBrowserPath;

                            if (String.IsNullOrEmpty(browserPath))
                            {
                                // Throwing here sends control to the "start" fallback below
                                // instead of passing an empty path to Process.Start.
                                throw new Exception("Browser not found");
                            }

                            var args = new System.Text.StringBuilder();

                            // Based on https://support.mozilla.org/en-US/kb/command-line-arguments-windows
                            // Microsoft published Command Line Arguments documentation but it doesn't look legit...
                            // Didn't find any for Safari (window size information is not available in the registry).

                            if (browserPath.Contains("chrome") || browserPath.Contains("firefox") || browserPath.Contains("msedge") || browserPath.Contains("iexplorer"))
                            {
                                // The flag is only added for executables whose path contains one
                                // of these names; other browsers get the bare URL.
                                if (preferences != null && preferences.NewWindow)
                                    args.Append("--new-window ");
                            }
                            // Quoting keeps the URL as a single argument when it holds spaces or
                            // shell-special characters such as '&'.
                            args.Append("\"" + url.AbsoluteUri + "\"");

                            System.Diagnostics.Process.Start(browserPath, args.ToString());
                        }
                        catch
                        {
                            //
                            // If everything above raised an exception, try to launch
                            // the default browser explicitely.
                            //
                            System.Diagnostics.Process.Start("start", "\"" + url.AbsoluteUri + "\"");
                        }
                    }
                    catch
                    {
                        //
                        // If everything above raised an exception, try to use the
                        // .NET launcher for Windows (well... last resort).
                        //
                        System.Diagnostics.Process.Start("cmd.exe", "/C start \"\" \"" + url.AbsoluteUri + "\"");
                    }
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                {
                    System.Diagnostics.Process.Start("open", "\"" + url.AbsoluteUri + "\"");
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    System.Diagnostics.Process.Start("xdg-open", "\"" + url.AbsoluteUri + "\"");
                }
            }
            catch
            {
                // Any failure, including from the fallbacks, comes out as this one generic
                // exception, and the inner cause is not kept.
                throw new Exception("Unable to launch the native browser");
            }
        }

        /// <summary>
        /// Reads the user's chosen https handler and returns its executable path, or null when no
        /// open command is registered.
        /// </summary>
        private static string DefaultWindowsBrowserPath
        {
            get
            {
                // Ref. for this piece of code:
                // https://www.codeproject.com/Articles/620534/CilBrowse-A-Do-It-Yourself-Web-Browser-Using-C-Net

                string ProgId = "https";
                string Key = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\https\UserChoice";
                using (Microsoft.Win32.RegistryKey userChoiceKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Key))
                {
                    if (userChoiceKey != null)
                    {
                        // If the value is missing or not a string, ProgId becomes null and the
                        // lookup below uses the key name "\shell\open\command".
                        ProgId = userChoiceKey.GetValue("ProgId") as string;
                    }
                }
                
                using (Microsoft.Win32.RegistryKey pathKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ProgId + @"\shell\open\command"))
                {
                    if (pathKey != null)
                    {
                        // Trim parameters.
                        string Path = pathKey.GetValue(String.Empty) as string;

                        if (!String.IsNullOrEmpty(Path))
                        {
                            if (Path.First() == '\"')
                            {
                                // For "\"C:\\Program Files\\App\\app.exe\" -- \"%1\"" this gives
                                // "C:\\Program Files\\App\\app.exe", the text between the first
                                // pair of quotes.
                                return Path.Split('\"')[1];
                            }
                            // An unquoted path is cut at the first space, so "C:\\app.exe %1"
                            // gives "C:\\app.exe".
                            return Path.Split(' ')[0];
                        }
                    }
                }

                return null;
            }
        }
    }

    public class BrowserPreferences
    {
        /// <summary>
        /// This indicates that a new browser window should be created.
        /// </summary>
        public bool NewWindow { get; set; }

        /// <summary>
        /// The height of the browser window.
        /// </summary>
        public int Height { get; set; } = -1;

        /// <summary>
        /// The width of the browser window.
        /// </summary>
        public int Width { get; set; } = -1;

        /// <summary>
        /// The distance from the left edge of the screen.
        /// </summary>
        public int X { get; set; } = -1;

        /// <summary>
        /// The distance from the top of the screen.
        /// </summary>
        public int Y { get; set; } = -1;
    }
}
