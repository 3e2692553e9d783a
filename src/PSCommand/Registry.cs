/*
 * Wraps Microsoft.Win32 registry access in static helpers. Each helper opens a base hive for the
 * given view, opens the subkey, does one read, write or delete, and disposes the keys. Read and
 * Write upper-case the value name before use, so a value stored by Write is found by Read whatever
 * case the caller used. A missing subkey is treated as empty: reads return the type default or
 * null, and deletes report success.
 */
using Microsoft.Win32;
using System;
using System.Security.Permissions;

namespace Kingdee.BOS.CmdScheduler
{
    public  class Registry
    {
        /// <summary>
        /// 是否存在指定注册表项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <returns></returns>
        public static bool ExistSubKey(RegistryHive key, RegistryView view, string subkey)
        {
            // OpenSubKey returns null rather than throwing when the path is absent, and the null
            // check reports exactly that.
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                using (var skey = hive.OpenSubKey(subkey))
                {
                    return skey != null;
                }
            }
        }
        /// <summary>
        /// 读取注册表键值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <param name="KeyName"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static T Read<T>(RegistryHive key, RegistryView view, string subkey, string KeyName, Func<object, T> reader)
        {
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                using (var skey = hive.OpenSubKey(subkey))
                {
                    if (skey == null)
                    {
                        return default(T);
                    }
                    // The raw value, or null when the value name is absent, is handed to reader,
                    // so reader must accept null. When the subkey is missing, reader is not called
                    // at all.
                    return reader(skey.GetValue(KeyName.ToUpper()));
                }
            }
        }
        /// <summary>
        /// 读取注册表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public static string Read(RegistryHive key, RegistryView view, string subkey, string KeyName)
        {
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                using (var skey = hive.OpenSubKey(subkey))
                {
                    if (skey == null)
                    {
                        return null;
                    }
                    // The cast needs a string value; a value of another registry type, such as a
                    // DWORD, throws InvalidCastException.
                    return (string)skey.GetValue(KeyName.ToUpper());
                }
            }
        }
        /// <summary>
        /// 写入注册表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <param name="KeyName"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        [SecurityPermission(SecurityAction.Demand)]
        public static bool Write(RegistryHive key, RegistryView view, string subkey, string KeyName, Object Value)
        {
            var ret = true;
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                // The subkey is opened writable. If it does not exist, CreateSubKey makes it along
                // with any missing parent keys.
                var skey = hive.OpenSubKey(subkey, true);
                if (skey == null) skey = hive.CreateSubKey(subkey);
                // SetValue picks the registry type from the .NET type of Value; for example, an
                // int becomes a DWORD and a string a REG_SZ.
                skey.SetValue(KeyName.ToUpper(), Value);
                skey.Flush();
                skey.Dispose();
                hive.Flush();
                return ret;
            }
        }
        /// <summary>
        /// 删除注册表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public static bool DeleteKey(RegistryHive key, RegistryView view, string subkey, string KeyName)
        {
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                using (var skey = hive.OpenSubKey(subkey, true))
                {
                    if (skey == null) return true;
                    // DeleteValue throws when the value name does not exist. So true here means
                    // either the key was missing or the value was removed.
                    skey.DeleteValue(KeyName);
                    return true;
                }
            }
        }
        /// <summary>
        /// 删除注册表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="view"></param>
        /// <param name="subkey"></param>
        /// <returns></returns>
        public static bool DeleteSubKeyTree(RegistryHive key, RegistryView view, string subkey)
        {
            using (var hive = RegistryKey.OpenBaseKey(key, view))
            {
                using (var skey = hive.OpenSubKey(subkey, true))
                {
                    // The delete goes through the hive, not skey, because a key cannot remove
                    // itself. The method also returns true when the subkey was already absent.
                    if (skey != null) 
                        hive.DeleteSubKeyTree(subkey);
                    return true;
                }
            }
        }

    }
}
