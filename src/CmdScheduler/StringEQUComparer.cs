/*
 * String equality comparer whose comparison mode is chosen at construction and defaults to
 * current-culture, case-insensitive. Equals(x, y) uses String.Equals with that mode, and
 * GetHashCode(string) uses the matching StringComparer, so strings that compare equal also hash
 * alike.
 */
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.CmdScheduler
{
    public class StringEQUComparer : EqualityComparer<string>
    {
        StringComparison comparison = StringComparison.CurrentCultureIgnoreCase;
        public StringEQUComparer() { }
        public StringEQUComparer(StringComparison comparison) { this.comparison = comparison; }
        /// <summary>
        /// Two comparers are equal when they use the same mode, so either can stand in for the
        /// other in keyed collections.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as StringEQUComparer;
            return other != null && other.comparison == this.comparison;
        }

        public override bool Equals(string x, string y)
        {
            return String.Equals(x, y, this.comparison);
        }

        public override int GetHashCode()
        {
            return this.comparison.GetHashCode();
        }

        public override int GetHashCode(string obj)
        {
            // Passing null throws ArgumentNullException from the StringComparer.
            return GetStringComparer().GetHashCode(obj);
        }

        private StringComparer GetStringComparer()
        {
            switch (this.comparison)
            {
                case StringComparison.CurrentCulture: return StringComparer.CurrentCulture;
                case StringComparison.InvariantCulture: return StringComparer.InvariantCulture;
                case StringComparison.InvariantCultureIgnoreCase: return StringComparer.InvariantCultureIgnoreCase;
                case StringComparison.Ordinal: return StringComparer.Ordinal;
                case StringComparison.OrdinalIgnoreCase: return StringComparer.OrdinalIgnoreCase;
                // Covers CurrentCultureIgnoreCase itself and any value outside the cases above.
                default: return StringComparer.CurrentCultureIgnoreCase;
            }
        }
    }
}
