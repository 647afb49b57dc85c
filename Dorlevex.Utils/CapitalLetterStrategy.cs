using System;
using System.Text;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Base class for implementation of a strategy for choosing capital or lowercase letters.
    /// </summary>
    public abstract class CapitalLetterStrategy
    {
        /// <summary>
        /// Strategy for uppercase letters. Non-letter characters are not affected.
        /// </summary>
        public static readonly CapitalLetterStrategy AllLetter = new AllUpperCase();

        /// <summary>
        /// Strategy that leaves the letters unchanged.
        /// </summary>
        public static readonly CapitalLetterStrategy None = new IgnoreCase();

        /// <summary>
        /// Strategy for the first letter (capital letter only on the first letter), non-letter characters are not affected.
        /// </summary>
        public static readonly CapitalLetterStrategy FirstLetter = new FirstLetterCapital();

        /// <summary>
        /// Initializes a new instance of <see cref="CapitalLetterStrategy"/> class.
        /// </summary>
        protected CapitalLetterStrategy()
        { }

        /// <summary>
        /// Applies a strategy to StringBuilder.
        /// </summary>
        public abstract void Apply(StringBuilder sb);


        /// <summary>
        /// The invariant conversion keeps the result the same under any current culture. Characters
        /// that have no uppercase form come back unchanged.
        /// </summary>
        private class AllUpperCase : CapitalLetterStrategy
        {
            public override void Apply(StringBuilder sb)
            {
                for (int i = 0; i < sb.Length; i++)
                {
                    sb[i] = Char.ToUpperInvariant(sb[i]);
                }
            }
        }

        private class IgnoreCase : CapitalLetterStrategy
        {
            /// <summary>
            /// Empty on purpose: the text keeps the case it was built with.
            /// </summary>
            public override void Apply(StringBuilder sb)
            { }
        }

        private class FirstLetterCapital : CapitalLetterStrategy
        {
            public override void Apply(StringBuilder sb)
            {
                // The guard skips an empty builder, whose index 0 does not exist. Only the
                // character at index 0 is changed; the rest keep their case.
                if (sb.Length > 0)
                    sb[0] = Char.ToUpperInvariant(sb[0]);
            }
        }
    }
}
