using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FluentValidation.Results;

namespace FluentValidation
{
    /// <summary>
    /// Members of older FluentValidation (before 8.0) that the validators and view models call, on
    /// FluentValidation 9.
    /// </summary>
    public static class ValidatorCompatibilityExtensions
    {
        /// <summary>
        /// A rule over the whole object: the function returns the failure to add, or null when the
        /// object passes.
        /// </summary>
        public static void Custom<T>(this AbstractValidator<T> validator, Func<T, ValidationFailure> customValidator)
        {
            validator.RuleFor(x => x).Custom((instance, context) =>
                {
                    var failure = customValidator(instance);
                    if (failure != null)
                    {
                        context.AddFailure(failure);
                    }
                });
        }

        /// <summary>
        /// The message with {0}, {1}, ... replaced by the given values.
        /// </summary>
        public static IRuleBuilderOptions<T, TProperty> WithMessage<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, string errorMessage, params object[] formatArgs)
        {
            return rule.WithMessage(Format(errorMessage, formatArgs));
        }

        /// <summary>
        /// The message with {0}, {1}, ... replaced by the values the functions read from the validated
        /// object.
        /// </summary>
        public static IRuleBuilderOptions<T, TProperty> WithMessage<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, string errorMessage, params Func<T, object>[] funcs)
        {
            return rule.WithMessage(instance => Format(errorMessage, funcs.Select(f => f(instance)).ToArray()));
        }

        /// <summary>
        /// Validates any object with a validator of its type.
        /// </summary>
        public static ValidationResult Validate(this IValidator validator, object instance)
        {
            return validator.Validate(new ValidationContext<object>(instance));
        }

        /// <summary>
        /// Only the numbered placeholders are filled, so FluentValidation's own ({PropertyName}, ...)
        /// stay for it to fill.
        /// </summary>
        private static string Format(string errorMessage, object[] values)
        {
            var message = errorMessage;
            for (var i = 0; i < values.Length; i++)
            {
                message = message.Replace("{" + i + "}", Convert.ToString(values[i], CultureInfo.CurrentCulture));
            }

            return message;
        }
    }
}

namespace FluentValidation.Internal
{
    /// <summary>
    /// Older FluentValidation's public ForEach over any sequence.
    /// </summary>
    public static class SequenceCompatibilityExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
