// Stand-in for the Windows Workflow rules engine, which exists only in .NET Framework (see README.md).
using System.Collections.Generic;
using System.Workflow.ComponentModel.Compiler;
using DynamicExpresso;
using DynamicExpresso.Exceptions;

namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// A list of rules, run in order. The rule text is evaluated by DynamicExpresso.
    /// </summary>
    public class RuleSet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleSet"/> class with no rules.
        /// </summary>
        public RuleSet()
        {
            Rules = new List<Rule>();
        }

        /// <summary>
        /// The rules, in the order they run.
        /// </summary>
        public IList<Rule> Rules { get; private set; }

        /// <summary>
        /// Runs the rules in order against the execution's object, typed as its validation's type.
        /// Rule text that names no member of that type adds a ValidationError to the validation and
        /// throws RuleSetValidationException; an exception thrown by a rule method reaches the caller.
        /// </summary>
        /// <param name="ruleExecution">The object the rules run on, and their validation.</param>
        public void Execute(RuleExecution ruleExecution)
        {
            Interpreter interpreter = new Interpreter();
            interpreter.SetVariable("this", ruleExecution.ThisObject, ruleExecution.Validation.ThisType);
            foreach (Rule rule in Rules)
            {
                bool holds = rule.Condition == null || (bool)Evaluate(interpreter, rule.Condition, ruleExecution.Validation);
                foreach (string action in holds ? rule.ThenActions : rule.ElseActions)
                {
                    Evaluate(interpreter, action, ruleExecution.Validation);
                }
            }
        }

        private static object Evaluate(Interpreter interpreter, string ruleText, RuleValidation validation)
        {
            Lambda lambda;
            try
            {
                lambda = interpreter.Parse(ruleText);
            }
            catch (ParseException ex)
            {
                validation.Errors.Add(new ValidationError(validation.Errors.Count + 1, ex.Message, ruleText));
                throw new RuleSetValidationException("The rule text is not valid: " + ruleText);
            }
            return lambda.Invoke();
        }
    }
}
