// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// The object that rules run on, with the validation that types it.
    /// </summary>
    public class RuleExecution
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleExecution"/> class.
        /// </summary>
        /// <param name="validation">The validation, which gives the type of the object.</param>
        /// <param name="thisObject">The object the rules run on.</param>
        public RuleExecution(RuleValidation validation, object thisObject)
        {
            Validation = validation;
            ThisObject = thisObject;
        }

        /// <summary>
        /// The validation, which gives the type of the object.
        /// </summary>
        public RuleValidation Validation { get; private set; }

        /// <summary>
        /// The object the rules run on.
        /// </summary>
        public object ThisObject { get; private set; }
    }
}
