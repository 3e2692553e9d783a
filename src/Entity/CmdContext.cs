/*
 * Holds the key/value state that commands share during a run, and falls back to the first
 * PowerShell result object for property lookups. Values live in a dictionary. The PSObject is read
 * on first use from a ProcessOuput stored under 'PSOutput' and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Contracts;
using System.Management.Automation;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 处理运行任务时的上下文信息
    /// </summary>
    public class CmdContext
    {
        Dictionary<string, object> items = new Dictionary<string, object>();
        public object this[string key]
        {
            get
            {
                // A missing key returns null rather than throwing, so callers cannot tell it apart
                // from a stored null.
                if (items.ContainsKey(key))
                    return items[key];
                else return null;
            }
            set
            {
                // Adds or overwrites the value. Unlike AddOrUpdate, it does not reject an empty
                // key.
                items[key] = value;
            }
        }

        public CmdContext AddParameter(string key, string value)
        {
            return AddOrUpdate(key, value);
        }
        /// <summary>
        /// Returns this so calls can be chained, e.g. ctx.AddParameter("a","1").AddOrUpdate("b",
        /// 2).
        /// </summary>
        public CmdContext AddOrUpdate(string key, object variable)
        {
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(key));
            items[key] = variable;
            return this;
        }
        private PSObject _PSObject;
        /// <summary>
        /// the result of calling 'Invoke' on System.Management.Automation.PowerShell class.
        /// </summary>
        public PSObject PSObject
        {
            get
            {
                // Once cached, later changes to the 'PSOutput' entry are not seen. When no output
                // is found, null is returned and the lookup is tried again on the next read.
                if (_PSObject != null)
                {
                    return _PSObject;
                }
                else
                {
                    ProcessOuput output = this["PSOutput"] as ProcessOuput;
                    if (output != null)
                    {
                        //ProcessOuput新创建的对象，只有一个PSOutput，故而可以这样写
                        var outputValue = output.PSOutput;
                        if (outputValue != null && outputValue.Count > 0)
                        {
                            this._PSObject = outputValue[0];
                        }
                    }
                    return _PSObject;
                }
            }
            set
            {
                _PSObject = value;
            }
        }
        protected virtual object GetProperty(string key)
        {
            // A context value wins only if its string form is not blank. Otherwise the PSObject
            // member with that name, matched ignoring case, is used. With ctx["Ver"] = "" and a
            // member Ver = 5, the result is 5.
            if (this[key] != null && !string.IsNullOrWhiteSpace(this[key].ToString()))
            {
                return this[key];
            }
            if (PSObject != null && PSObject.Members.Where(item => item.Name.Equals(key, StringComparison.OrdinalIgnoreCase)).Count() > 0)
            {
                return PSObject.Members[key].Value;
            }
            return null;
        }
    }
}
