using FluentValidation;

namespace BWC.In.Car.Validation;

/// <summary>
/// A generic validator for a single value
/// </summary>
public class FluentValueValidator<TValue> : AbstractValidator<TValue>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rule">Validation rules</param>
    public FluentValueValidator(Action<IRuleBuilderInitial<TValue, TValue>> rule)
    {
        rule.Invoke(RuleFor(x => x));
    }

    private IEnumerable<string> ValidateValue(TValue? arg)
    {
        if (arg is null)
        {
            return Array.Empty<string>();
        }

        var result = Validate(arg);
        if (result.IsValid)
        {
            return Array.Empty<string>();
        }

        return result.Errors.Select(e => e.ErrorMessage);
    }

    /// <summary>
    /// Delegate for calling once for validation by MudForm
    /// </summary>
    public Func<TValue?, IEnumerable<string>> Validation => ValidateValue;
}
