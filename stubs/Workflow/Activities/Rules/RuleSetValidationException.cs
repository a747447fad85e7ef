// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// Thrown when rule text is not valid against the type the rules run on.
    /// </summary>
    public class RuleSetValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleSetValidationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RuleSetValidationException(string message) : base(message)
        {
        }
    }
}
