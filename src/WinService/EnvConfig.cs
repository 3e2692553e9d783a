/*
 * Holds one key/value setting, serializable as XML, and renders it as an appSettings-style add
 * element.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    [Serializable]
    public class EnvConfig
    {
        public EnvConfig()
        {
        }

        string key;

        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        string value;

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        [Pure]
        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            // SecurityElement.Escape replaces XML special characters in each part, so a value of
            // a<b"&c appears as a&lt;b&quot;&amp;c.
            return string.Format("<add key=\"{0}\" value =\"{1}\"/>", System.Security.SecurityElement.Escape(this.Key), System.Security.SecurityElement.Escape(this.Value));
        }

    }
}
