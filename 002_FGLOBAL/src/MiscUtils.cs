using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace FGLOBAL
{
    /// <summary>
    /// Culture, text and file helpers (the order-form checks are in MiscUtils.Checks.cs).
    /// </summary>
    public static partial class MiscUtils
    {
        /// <summary>
        /// Sets the thread's culture to en-US, so numbers parse and print with a period.
        /// </summary>
        public static void SetUSACulture()
        {
            CultureInfo culture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// True for null, "" and text of only white space.
        /// </summary>
        public static bool IsEmpty(string text)
        {
            return text == null || text.Trim() == "";
        }

        /// <summary>
        /// Deletes the files and subfolders inside the folder and keeps the folder itself; an entry
        /// that cannot be deleted (in use) is left.
        /// </summary>
        public static void CleanDirectory(string dir)
        {
            DirectoryInfo info = new DirectoryInfo(dir);
            if (!info.Exists) return;
            foreach (FileInfo file in info.GetFiles())
            {
                try { file.Delete(); } catch { }
            }
            foreach (DirectoryInfo sub in info.GetDirectories())
            {
                try { sub.Delete(true); } catch { }
            }
        }

        /// <summary>
        /// 1 when the file was written, 0 when it could not be.
        /// </summary>
        public static int WriteAllText(string file, string text)
        {
            try
            {
                File.WriteAllText(file, text);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The file's text, or "***ERROR: " and the reason when it cannot be read.
        /// </summary>
        public static string LoadAllText(string file)
        {
            try
            {
                return File.ReadAllText(file);
            }
            catch (Exception ex)
            {
                return "***ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// The plain text of an RTF document: groups of font/colour tables, pictures and other
        /// destinations are dropped, \par and \line become line breaks, \tab a tab, \'hh and \uN
        /// their characters. Text that does not start with "{\rtf" is returned unchanged.
        /// </summary>
        public static string RTF2Text(string rtf)
        {
            if (rtf == null || !rtf.TrimStart().StartsWith("{\\rtf")) return rtf;

            StringBuilder text = new StringBuilder();
            // per group: is it skipped, and how many characters follow a \uN as its fallback
            var skipStack = new System.Collections.Generic.Stack<bool>();
            var ucStack = new System.Collections.Generic.Stack<int>();
            bool skip = false;
            int uc = 1;
            int skipChars = 0;
            Encoding ansi = Encoding.GetEncoding(1252);
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipStack.Push(skip);
                    ucStack.Push(uc);
                    i++;
                    // "{\*\dest" is an optional destination that readers which do not know it skip.
                    if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*') skip = true;
                }
                else if (c == '}')
                {
                    if (skipStack.Count > 0)
                    {
                        skip = skipStack.Pop();
                        uc = ucStack.Pop();
                    }
                    i++;
                }
                else if (c == '\\')
                {
                    i++;
                    if (i >= rtf.Length) break;
                    char n = rtf[i];
                    if (char.IsLetter(n))
                    {
                        int start = i;
                        while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                        string word = rtf.Substring(start, i - start);
                        int paramStart = i;
                        if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
                        {
                            i++;
                            while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                        }
                        string param = rtf.Substring(paramStart, i - paramStart);
                        if (i < rtf.Length && rtf[i] == ' ') i++;

                        if (skipChars > 0 && word != "u") { skipChars--; continue; }
                        switch (word)
                        {
                            case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict":
                            case "header": case "footer": case "object": case "listtable": case "listoverridetable":
                            case "rsidtbl": case "generator": case "xmlnstbl": case "themedata": case "datastore":
                                skip = true;
                                break;
                            case "par": case "line": case "sect": case "page":
                                if (!skip) text.Append("\r\n");
                                break;
                            case "tab":
                                if (!skip) text.Append('\t');
                                break;
                            case "emdash": if (!skip) text.Append('\u2014'); break;
                            case "endash": if (!skip) text.Append('\u2013'); break;
                            case "bullet": if (!skip) text.Append('\u2022'); break;
                            case "lquote": if (!skip) text.Append('\u2018'); break;
                            case "rquote": if (!skip) text.Append('\u2019'); break;
                            case "ldblquote": if (!skip) text.Append('\u201C'); break;
                            case "rdblquote": if (!skip) text.Append('\u201D'); break;
                            case "uc":
                                uc = param == "" ? 1 : int.Parse(param);
                                break;
                            case "u":
                                if (!skip && param != "")
                                {
                                    int code = int.Parse(param);
                                    if (code < 0) code += 65536;
                                    text.Append((char)code);
                                }
                                skipChars = uc;
                                break;
                        }
                    }
                    else if (n == '\'')
                    {
                        // \'hh: a character of the ANSI code page
                        string hex = i + 2 < rtf.Length ? rtf.Substring(i + 1, 2) : "";
                        i += 3;
                        if (skipChars > 0) { skipChars--; continue; }
                        int b;
                        if (!skip && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                            text.Append(ansi.GetString(new byte[] { (byte)b }));
                    }
                    else
                    {
                        // control symbols: \\ \{ \} are literal, \~ a non-breaking space, \- and \_ hyphens
                        i++;
                        if (skipChars > 0) { skipChars--; continue; }
                        if (skip) continue;
                        if (n == '\\' || n == '{' || n == '}') text.Append(n);
                        else if (n == '~') text.Append('\u00A0');
                        else if (n == '_') text.Append('-');
                        else if (n == '\r' || n == '\n') text.Append("\r\n");
                    }
                }
                else
                {
                    i++;
                    // raw line breaks in RTF source carry no meaning
                    if (c == '\r' || c == '\n') continue;
                    if (skipChars > 0) { skipChars--; continue; }
                    if (!skip) text.Append(c);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The text escaped for use inside a JSON string literal (without the quotes).
        /// </summary>
        public static string EscapeForJson(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
