// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
using System.Collections.Generic;
using System.Workflow.ComponentModel.Compiler;

namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// The type that rules run against, and the errors found in their text.
    /// </summary>
    public class RuleValidation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleValidation"/> class.
        /// </summary>
        /// <param name="thisType">The type of the object the rules run on.</param>
        /// <param name="typeProvider">Not used: the stand-in resolves no other types.</param>
        public RuleValidation(Type thisType, object typeProvider)
        {
            ThisType = thisType;
            Errors = new List<ValidationError>();
        }

        /// <summary>
        /// The type of the object the rules run on.
        /// </summary>
        public Type ThisType { get; private set; }

        /// <summary>
        /// The errors found in the rule text.
        /// </summary>
        public IList<ValidationError> Errors { get; private set; }
    }
}
