// Stand-in for MvvmValidation (ValidationHelper), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MvvmValidation
{
    /// <summary>
    /// Keeps rules by target name, runs them on request and remembers each rule's last result,
    /// so the errors of a target are those of its failing rules.
    /// </summary>
    public class ValidationHelper
    {
        private readonly List<Rule> _rules = new List<Rule>();
        private readonly Dictionary<Rule, RuleResult> _results = new Dictionary<Rule, RuleResult>();

        /// <summary>
        /// Raised with a target name after the errors reported for that target have changed.
        /// </summary>
        internal event Action<string> TargetErrorsChanged;

        public void AddRule(string targetName, Func<RuleResult> validateDelegate)
        {
            lock (_rules) _rules.Add(new Rule(new[] { targetName }, validateDelegate));
        }

        /// <summary>
        /// Adds a rule that belongs to two targets: validating either runs it, and its error is
        /// reported for both.
        /// </summary>
        public void AddRule(string target1Name, string target2Name, Func<RuleResult> validateDelegate)
        {
            lock (_rules) _rules.Add(new Rule(new[] { target1Name, target2Name }, validateDelegate));
        }

        public ValidationResult Validate(string targetName) => Run(rule => rule.Targets.Contains(targetName));

        public ValidationResult ValidateCaller([CallerMemberName] string callerName = null) => Validate(callerName);

        public ValidationResult ValidateAll() => Run(rule => true);

        internal bool HasErrors
        {
            get { lock (_rules) return _results.Values.Any(result => !result.IsValid); }
        }

        internal string[] GetErrors(string targetName)
        {
            lock (_rules)
            {
                return _rules.Where(rule => rule.Targets.Contains(targetName))
                    .Select(rule => _results.TryGetValue(rule, out var result) ? result : null)
                    .Where(result => result != null && !result.IsValid)
                    .Select(result => result.ErrorMessage)
                    .ToArray();
            }
        }

        private ValidationResult Run(Func<Rule, bool> selector)
        {
            Rule[] rules;
            lock (_rules) rules = _rules.Where(selector).ToArray();

            var targets = rules.SelectMany(rule => rule.Targets).Distinct().ToArray();
            var errorsBefore = targets.Select(GetErrors).ToArray();

            // The rules read the caller's properties, so they run outside the lock.
            var results = rules.Select(rule => rule.Validate()).ToArray();
            lock (_rules)
            {
                for (var i = 0; i < rules.Length; i++) _results[rules[i]] = results[i];
            }

            for (var i = 0; i < targets.Length; i++)
            {
                if (!errorsBefore[i].SequenceEqual(GetErrors(targets[i])))
                {
                    TargetErrorsChanged?.Invoke(targets[i]);
                }
            }

            return new ValidationResult(results.All(result => result.IsValid));
        }

        private class Rule
        {
            public Rule(string[] targets, Func<RuleResult> validate)
            {
                Targets = targets;
                Validate = validate;
            }

            public string[] Targets { get; }

            public Func<RuleResult> Validate { get; }
        }
    }
}
