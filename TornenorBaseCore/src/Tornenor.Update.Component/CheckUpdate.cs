/*
 * Checks for an update at startup. It reads a JSON manifest from an http or https address or a
 * file, compares its Version with the running assembly version, and starts the named updater only
 * when the manifest is newer. Each failure logs through WfLogger.Warn and returns false, while an
 * up-to-date version returns false without logging. Exceptions outside the caught types, such as
 * errors from Process.Start other than Win32Exception, still reach the caller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tornenor.Base.Properties;
using Tornenor.Base.Util;

namespace Tornenor.Update.Component
{
    /// <summary>
    /// 启动时的升级检查. 升级清单的地址在 Settings.UpdateManifestUrl(http/https 地址或文件路径),
    /// 清单为 JSON: {"Version":"1.2.0.0","Updater":"升级程序路径(相对程序目录)","Arguments":"参数"}.
    /// </summary>
    public class CheckUpdate
    {
        /// <summary>
        /// Applies only to the HTTP request; a file read has no timeout. Expiry surfaces as
        /// TaskCanceledException, which DoCheck catches.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// 清单给出的版本比正在运行的版本新, 且已启动清单所指的升级程序时返回 true;
        /// 没有地址, 清单读不到或无效, 版本不新, 升级程序启动失败时记日志并返回 false.
        /// </summary>
        public bool DoCheck()
        {
            var address = Settings.Default.UpdateManifestUrl;
            if (string.IsNullOrWhiteSpace(address))
            {
                WfLogger.Warn("未配置升级清单地址, 不检查升级");
                return false;
            }
            JObject manifest;
            try
            {
                // Trim removes stray spaces around the configured address before it is tried as a
                // URI or a path.
                manifest = JObject.Parse(ReadManifest(address.Trim()));
            }
            catch (Exception ex) when (ex is IOException || ex is HttpRequestException || ex is UnauthorizedAccessException
                                       || ex is JsonException || ex is UriFormatException || ex is System.Threading.Tasks.TaskCanceledException)
            {
                WfLogger.Warn("读取升级清单失败: " + address + ", " + ex.Message);
                return false;
            }

            Version offered;
            // A missing Version yields a null string, which TryParse rejects, so it is treated
            // like a malformed one; for example, "1.2" parses but "v1.2" does not.
            if (!Version.TryParse((string)manifest["Version"], out offered))
            {
                WfLogger.Warn("升级清单没有有效的版本号: " + address);
                return false;
            }
            // The entry assembly can be null when the code is hosted from unmanaged code, so the
            // version then comes from the assembly holding this class.
            var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            if (offered <= running)
            {
                return false;
            }

            var updater = (string)manifest["Updater"];
            if (string.IsNullOrEmpty(updater))
            {
                WfLogger.Warn("升级清单没有给出升级程序: " + address);
                return false;
            }
            try
            {
                // The updater path is resolved against the program directory, which is also the
                // working directory. A rooted Updater is kept as is because Path.Combine returns a
                // rooted second argument unchanged, and a missing Arguments becomes empty.
                var startInfo = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, updater), (string)manifest["Arguments"] ?? string.Empty)
                {
                    UseShellExecute = false,
                    WorkingDirectory = AppContext.BaseDirectory
                };
                Process.Start(startInfo);
                // Returns as soon as the process starts, without waiting for the updater to
                // finish.
                return true;
            }
            catch (Win32Exception ex)
            {
                WfLogger.Warn("启动升级程序失败: " + updater + ", " + ex.Message);
                return false;
            }
        }

        private static string ReadManifest(string address)
        {
            Uri uri;
            // Only http and https go over the network; any other absolute URI, or an address
            // TryCreate rejects, falls through to the file branch.
            if (Uri.TryCreate(address, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var client = new HttpClient { Timeout = Timeout })
                {
                    // Blocks the calling thread for up to Timeout. A non-success status code
                    // throws HttpRequestException, which DoCheck catches.
                    return client.GetStringAsync(uri).GetAwaiter().GetResult();
                }
            }
            // A file URI or absolute path uses its local path; any other address is resolved
            // against the program directory, so "update.json" reads update.json beside the
            // executable.
            var path = uri != null && uri.IsFile ? uri.LocalPath : Path.Combine(AppContext.BaseDirectory, address);
            return File.ReadAllText(path);
        }
    }
}
