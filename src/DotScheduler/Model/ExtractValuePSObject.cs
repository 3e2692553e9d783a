/*
 * Defines an extraction that stores the whole process output under its context key, and a factory
 * that chooses the extraction kind from the expression's prefix. The factory accepts the text:,
 * regex: and psobject: prefixes, ignoring case, and throws NotImplementedException for anything
 * else.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class ExtractValuePSObject : ExtractValueAction
    {
        internal ExtractValuePSObject(string key)
        {
            this.ContextKey = key;
        }

        protected override bool Extract(ProcessOuput poutput, ref object extractValue)
        {
            Contract.Requires<NullReferenceException>(poutput != null);
            // The ProcessOuput reference itself is stored, not a single value, and this extraction
            // always reports success.
            extractValue = poutput;
            return true;
        }

    }
    /// <summary>
    /// 创建抽取结果【上下文】值的动作，除了扩展表达式外，其他需要使用内建实现的形式
    /// </summary>
    public abstract class ExtractValueActionFactory
    {
        public static ExtractValueAction Create(string key, string expression)
        {
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(key));
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(expression));
            ExtractValueAction act;
            string textType = "text:";
            if (expression.StartsWith(textType, StringComparison.InvariantCultureIgnoreCase))
            {
                // For text:, the start and end markers are the lines after 'startwith:' and
                // 'endwith:'. For example, 'text:\r\nstartwith:\r\nVer=\r\nendwith:\r\n;\r\n'
                // gives start 'Ver=' and end ';'. A missing marker gives the empty string.
                string start = expression.SubStringBetween("startwith:\r\n", "\r\n");
                string end = expression.SubStringBetween("endwith:\r\n", "\r\n");
                act = new ExtractValueText(key, start, end);
            }
            else
            {
                textType = "regex:";
                if (expression.StartsWith(textType, StringComparison.InvariantCultureIgnoreCase))
                    act = new ExtractValueRegEx(key, expression.Substring(textType.Length));
                else
                {
                    textType = "psobject:";
                    if (expression.StartsWith(textType, StringComparison.InvariantCultureIgnoreCase))
                        act = new ExtractValuePSObject(key);
                    else throw new NotImplementedException();
                }
            }
            return act;
        }
    }
}
