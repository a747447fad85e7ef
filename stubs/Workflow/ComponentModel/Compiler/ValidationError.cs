// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
namespace System.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// An error found in rule text.
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationError"/> class.
        /// </summary>
        /// <param name="errorNumber">The number of the error in its validation.</param>
        /// <param name="errorText">What is wrong.</param>
        /// <param name="propertyName">The rule text that failed.</param>
        public ValidationError(int errorNumber, string errorText, string propertyName)
        {
            ErrorNumber = errorNumber;
            ErrorText = errorText;
            PropertyName = propertyName;
        }

        /// <summary>
        /// The number of the error in its validation.
        /// </summary>
        public int ErrorNumber { get; private set; }

        /// <summary>
        /// What is wrong.
        /// </summary>
        public string ErrorText { get; private set; }

        /// <summary>
        /// The rule text that failed.
        /// </summary>
        public string PropertyName { get; private set; }
    }
}
