/*
 * Lazily created singleton that loads a code-point-to-letters map from pyjc.ini and turns text
 * into letter strings, one per combination of alternatives. The constructor first fills the map
 * from numbered sections given by HEAD START and FINAL, each pairing a RANGE with a
 * one-char-per-point TABLE. It then reads the MULTI section, whose entries hold several chars.
 * GetPinyin converts the text through ToSimplified, keeps ASCII letters and digits, and folds
 * fullwidth ones with ToDBC. It looks everything else up in the map and expands the per-character
 * alternatives into all combinations. Null input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Com.Tornenor.Net.Utilities
{
    public class PinyinUtils
    {
        const int LOCALE_SYSTEM_DEFAULT = 0x0800;
        const int LCMAP_SIMPLIFIED_CHINESE = 0x02000000;
        const int LCMAP_TRADITIONAL_CHINESE = 0x04000000;
        /// <summary>
        /// This is a Win32 kernel32 call, so ToSimplified and GetPinyin need Windows.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int LCMapString(int Locale, int dwMapFlags,
                 string lpSrcStr, int cchSrc, [Out] string lpDestStr, int cchDest);

        private static readonly object LOCKED = new object();
        private static PinyinUtils instance = null;

        private string file;

        private Dictionary<int, char[]> pyjcMap = null;

        private PinyinUtils()
        {
            pyjcMap = new Dictionary<int, char[]>();
            // The path is relative, so it is resolved against the process working directory at
            // first use.
            file = @"./pyjc.ini";
            // The "0" defaults mean a missing START or FINAL reads section 0 only. A TryParse
            // failure also leaves 0.
            string str = "0";
            IniUtil.GetValue("HEAD", "START", file, ref str);
            string str2 = "0";
            IniUtil.GetValue("HEAD", "FINAL", file, ref str2);
            int begin = 0;
            int end = 0;
            int.TryParse(str.ToString(), out begin);
            int.TryParse(str2.ToString(), out end);
            for (int i = begin; i <= end; i++)
            {
                string value = string.Empty;
                IniUtil.GetValue(i.ToString(), "RANGE", file, ref value);

                string strTable = string.Empty;
                IniUtil.GetValue(i.ToString(), "TABLE", file, ref strTable);
                if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(strTable))
                {
                    continue;
                }
                string[] v = value.Split(',');
                if (v.Length < 2)
                {
                    continue;
                }
                int begin1 = 0;
                int end1 = 0;
                int.TryParse(v[0], out begin1);
                int.TryParse(v[1], out end1);
                // RANGE "a,b" is end-exclusive, and TABLE must hold exactly b - a chars. For
                // example, RANGE "100,103" with a 3-char TABLE maps 100, 101 and 102 to its first,
                // second and third chars. A length mismatch skips the section, and later sections
                // overwrite earlier entries.
                if (strTable.Length != end1 - begin1)
                {
                    continue;
                }
                for (int j = begin1; j < end1; j++)
                {
                    pyjcMap[j] = new char[] { strTable[j - begin1] };
                }
            }
            // MULTI keys are decimal code points whose values list every alternative char. They
            // load after the ranges and replace any single entry, while key 0 or an unparsable key
            // is skipped.
            string[] keys = IniUtil.GetAllKey("MULTI", file);
            foreach (string key in keys)
            {
                int iKey = 0;
                int.TryParse(key, out iKey);
                if (iKey == 0)
                {
                    continue;
                }
                string v = string.Empty;
                IniUtil.GetValue("MULTI", key, file, ref v);
                if (string.IsNullOrEmpty(v))
                {
                    continue;
                }
                pyjcMap[iKey] = v.ToCharArray();
            }
        }

        public static PinyinUtils Instance()
        {
            // Double-checked creation, so the file is read once, on the first call.
            if (instance == null)
            {
                lock (LOCKED)
                {
                    if (instance == null)
                    {
                        instance = new PinyinUtils();
                    }
                }
            }
            return instance;
        }

        public string ToSimplified(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length < 1)
            {
                return "";
            }
            // t starts as a same-length copy of text and is the destination for LCMapString, and
            // whatever t holds afterwards is returned.
            string t = new string(text.ToCharArray());
            LCMapString(LOCALE_SYSTEM_DEFAULT, LCMAP_SIMPLIFIED_CHINESE, text, text.Length, t, text.Length);
            return t;
        }

        /// <summary>
        /// 获取拼音缩写
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public List<string> GetPinyin(string text)
        {
            List<string> list = new List<string>();
            if (text == null)
            {
                return list;
            }
            try
            {
                text = ToSimplified(text);
                List<char[]> list2 = new List<char[]>();
                for (int i = 0; i < text.Length; i++)
                {
                    int ch = text[i];
                    // ASCII letters and digits pass through with their case kept.
                    if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9'))
                    {
                        list2.Add(new char[] { text[i] });
                        continue;
                    }
                    // Fullwidth a-z, A-Z and 0-9 become ASCII through ToDBC; for example, 65345 -
                    // 65248 = 97, which is 'a'.
                    if ((ch >= 65345 && ch <= 65370) || (ch >= 65313 && ch <= 65338) || (ch >= 65296 && ch <= 65305))
                    {
                        list2.Add(new[] { ToDBC(text[i]) });
                        continue;
                    }
                    char[] tmp;
                    // Any character with no map entry, such as a space or punctuation, is dropped.
                    if (pyjcMap.TryGetValue(ch, out tmp) && tmp != null)
                    {
                        list2.Add(tmp);
                        continue;
                    }
                }
                for (int i = 0; i < list2.Count; i++)
                {
                    char[] chArr = list2[i];
                    // The first kept character seeds one string per alternative.
                    if (i == 0)
                    {
                        for (int j = 0; j < chArr.Length; j++)
                        {
                            list.Add(chArr[j].ToString());
                        }
                    }
                    else
                    {
                        // With k alternatives, the list is repeated to k copies and sorted, which
                        // groups each prefix into runs that start at multiples of k. Appending
                        // chArr[index % k] then gives each prefix every alternative. For example,
                        // [a, b] followed by {x, y} becomes [a, a, b, b] and then [ax, ay, bx,
                        // by], so the count multiplies by k per character.
                        if (chArr.Length > 1)
                        {
                            List<string> l = new List<string>(list);
                            for (int j = 1; j < chArr.Length; j++)
                            {
                                list.AddRange(l);
                            }
                            list.Sort();
                        }
                        for (int k = 0; k < list.Count; k++)
                        {
                            list[k] += chArr[k % chArr.Length];
                        }
                    }
                }
                return list;
            }
            catch (Exception)
            {
                return list;
            }
        }

        private static char ToDBC(char ch)
        {
            // Returns char 0 for input outside the handled ranges. GetPinyin only passes fullwidth
            // letters and digits, which lie inside them.
            char ret = (char)0;

            // 12288 is the ideographic space, and 65281-65374 map to 33-126 by subtracting 65248.
            if (ch == 12288)//全角是12288
            {
                ret = ' ';
            }
            else if (ch > 65280 && ch < 65375)
            {
                ret = (char)(ch - 65248);
            }
            return ret;
        }

    }
}
