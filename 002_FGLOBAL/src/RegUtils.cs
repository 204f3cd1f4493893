using Microsoft.Win32;

namespace FGLOBAL
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER\regkey\section (Mono keeps them in its own registry
    /// store under the user's home).
    /// </summary>
    public static class RegUtils
    {
        /// <summary>
        /// The stored value, or Default when the key or the value does not exist.
        /// </summary>
        public static string GetString(string regkey, string section, string name, string Default)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regkey + "\\" + section))
            {
                if (key == null) return Default;
                object value = key.GetValue(name);
                return value == null ? Default : value.ToString();
            }
        }

        public static void SaveString(string regkey, string section, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regkey + "\\" + section))
            {
                key.SetValue(name, value ?? "");
            }
        }
    }
}
