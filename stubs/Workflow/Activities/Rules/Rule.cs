// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
using System.Collections.Generic;

namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// A rule: an optional condition, the actions run when it holds and those run when it does not.
    /// Each is rule text in C# expression form against the object the rules run on, for instance
    /// <c>this.SettingExists("Pressure")</c>.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rule"/> class with no condition or actions.
        /// </summary>
        public Rule()
        {
            ThenActions = new List<string>();
            ElseActions = new List<string>();
        }

        /// <summary>
        /// The condition; a rule without one always runs its then-actions.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// The actions run, in order, when the condition holds.
        /// </summary>
        public IList<string> ThenActions { get; private set; }

        /// <summary>
        /// The actions run, in order, when the condition does not hold.
        /// </summary>
        public IList<string> ElseActions { get; private set; }
    }
}
