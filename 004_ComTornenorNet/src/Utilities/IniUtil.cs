/*
 * Reads ini files into section and key dictionaries, ignoring case in both names, and caches each
 * parsed file by its full path. Read parses the file again only when its last write time differs
 * from the cached one. GetValue and GetAllKey then look up in the returned dictionaries, which are
 * the cached instances themselves and are shared by all callers. A missing file yields a fresh
 * empty result and is not cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// 读 ini 文件: [节] 下的 键=值 行, 节名和键名不分大小写, ';' 开头为注释. 文件内容按修改时间缓存.
    /// </summary>
    public static class IniUtil
    {
        /// <summary>
        /// Keyed by full path; each entry holds the UTC write time it was parsed at and its
        /// sections. Access is guarded by locking on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, Tuple<DateTime, Dictionary<string, Dictionary<string, string>>>> Cache =
            new Dictionary<string, Tuple<DateTime, Dictionary<string, Dictionary<string, string>>>>();

        /// <summary>
        /// 取值; 文件, 节或键不存在时 value 保持不变.
        /// </summary>
        public static void GetValue(string section, string key, string file, ref string value)
        {
            Dictionary<string, string> keys;
            string found;
            if (Read(file).TryGetValue(section, out keys) && keys.TryGetValue(key, out found))
            {
                value = found;
            }
        }

        public static string[] GetAllKey(string section, string file)
        {
            Dictionary<string, string> keys;
            // An unknown section or a missing file gives an empty array; no key order is promised.
            return Read(file).TryGetValue(section, out keys) ? keys.Keys.ToArray() : new string[0];
        }

        private static Dictionary<string, Dictionary<string, string>> Read(string file)
        {
            // The full path lets relative and absolute spellings of one file share a cache entry.
            var path = Path.GetFullPath(file);
            if (!File.Exists(path))
            {
                return new Dictionary<string, Dictionary<string, string>>();
            }
            var time = File.GetLastWriteTimeUtc(path);
            lock (Cache)
            {
                Tuple<DateTime, Dictionary<string, Dictionary<string, string>>> cached;
                // A changed write time forces a full parse; an equal one reuses the stored
                // sections.
                if (Cache.TryGetValue(path, out cached) && cached.Item1 == time)
                {
                    return cached.Item2;
                }
                var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, string> current = null;
                foreach (var raw in File.ReadAllLines(path, Encoding.GetEncoding("GBK")))
                {
                    var line = raw.Trim();
                    // Headers are tested before comments. A repeated header reopens the existing
                    // section, so the keys of both blocks merge.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        var name = line.Substring(1, line.Length - 2).Trim();
                        if (!sections.TryGetValue(name, out current))
                        {
                            current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            sections[name] = current;
                        }
                        continue;
                    }
                    var eq = line.IndexOf('=');
                    // Skips lines before the first header, comment lines, lines without '=' and
                    // lines that start with '=', whose key would be empty.
                    if (current == null || line.StartsWith(";") || eq <= 0)
                    {
                        continue;
                    }
                    var k = line.Substring(0, eq).Trim();
                    // The first occurrence of a key wins; later duplicates in the same section are
                    // ignored.
                    if (!current.ContainsKey(k))
                    {
                        // Only the first '=' splits the line, so "a = b=c" stores key a with value
                        // b=c.
                        current[k] = line.Substring(eq + 1).Trim();
                    }
                }
                Cache[path] = Tuple.Create(time, sections);
                return sections;
            }
        }
    }
}
