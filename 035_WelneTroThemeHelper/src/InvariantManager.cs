/*
 * Collects named boolean checks and runs them on demand, either throwing on the first failure or
 * reporting success as a bool. The on/off switch is static, so one setting governs every instance,
 * and while it is off nothing is evaluated.
 */
using System;
using System.Collections.Generic;

namespace WelneTro.Theme.Helper
{
    public class InvariantManager
    {
        private List<Rule> m_Invariants;
        /// <summary>
        /// Defaults to false, so ValidateAll runs no rules and CheckAll returns true until
        /// IsEnabled is set.
        /// </summary>
        private static bool m_bIsEnabled;
        private string m_strMessage;

        public InvariantManager()
        {
            this.Invariants = new List<Rule>();
        }

        public void AddInvariant(string message, Func<bool> function)
        {
            this.Invariants.Add(new Rule(message, function));
        }

        /// <summary>
        /// Any exception is swallowed here, including one thrown by a rule function itself, and
        /// reported as false.
        /// </summary>
        public bool CheckAll()
        {
            try
            {
                this.ValidateAll();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void ValidateAll()
        {
            if (IsEnabled)
            {
                // Rules run in the order they were added and the loop stops at the first one
                // returning false.
                foreach (Rule rule in this.Invariants)
                {
                    // Set before each call so that after a failure Message still names the failing
                    // rule; it is reset to null only when every rule passes.
                    this.Message = rule.Message;
                    if (!rule.Function())
                    {
                        throw new InvalidOperationException(rule.Message);
                    }
                }
                this.Message = null;
            }
        }

        private List<Rule> Invariants
        {
            get
            {
                return this.m_Invariants;
            }
            set
            {
                this.m_Invariants = value;
            }
        }

        public static bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                m_bIsEnabled = value;
            }
        }

        public string Message
        {
            get
            {
                return this.m_strMessage;
            }
            private set
            {
                this.m_strMessage = value;
            }
        }

        /// <summary>
        /// Pairs a rule's message with its check; both are fixed at construction.
        /// </summary>
        private class Rule
        {
            private Func<bool> m_bFunction;
            private string m_strMessage;

            public Rule(string message, Func<bool> function)
            {
                this.Message = message;
                this.Function = function;
            }

            public Func<bool> Function
            {
                get
                {
                    return this.m_bFunction;
                }
                private set
                {
                    this.m_bFunction = value;
                }
            }

            public string Message
            {
                get
                {
                    return this.m_strMessage;
                }
                private set
                {
                    this.m_strMessage = value;
                }
            }
        }
    }
}
