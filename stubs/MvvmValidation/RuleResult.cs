// Stand-in for MvvmValidation (RuleResult, ValidationResult), written from this project's callers.
namespace MvvmValidation
{
    /// <summary>
    /// The outcome of one rule: valid, or invalid with an error message.
    /// </summary>
    public class RuleResult
    {
        private RuleResult(bool isValid, string errorMessage)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; }

        internal string ErrorMessage { get; }

        public static RuleResult Valid() => new RuleResult(true, null);

        public static RuleResult Assert(bool condition, string errorMessage) => new RuleResult(condition, condition ? null : errorMessage);
    }

    /// <summary>
    /// The outcome of one validation call: valid when none of the rules it ran failed.
    /// </summary>
    public class ValidationResult
    {
        internal ValidationResult(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }
}
