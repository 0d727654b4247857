/*
 * Checks a GPIOActionModel's ActionName for format and for clashes with a caller-supplied list of
 * taken names. ValidateValue lets a form check one property at a time.
 */
using BWC.In.Car.Common;
using BWC.In.Car.Models;
using FluentValidation;

namespace BWC.In.Car.Validation;

/// <summary>
/// Validates GPIOActionModel.
/// </summary>
public class GPIOValidator : AbstractValidator<GPIOActionModel>
{
    private List<string> ActionNamesValidationList;

    /// <summary>
    /// Constructor.
    /// GPIOActionModel Validator.
    /// </summary>
    public GPIOValidator(List<string> actionNamesValidationList)
    {
        ActionNamesValidationList = actionNamesValidationList;

        // Both Length rules apply, so the effective range is 1 to 30 characters. Spaces pass
        // Matches, so leading or trailing spaces are rejected only by Untrimmable.
        RuleFor(x => x.ActionName)
            .NotEmpty()
            .Length(1, 100)
            .Length(1, 30)
            .Matches(@"^[a-zA-Z0-9 ]*$")
                .Must(Untrimmable).WithMessage(StringConstants.NoWhiteSpaceBeforeOrAfterAllowedMessage)
                .Must(IsUniqueActionName).WithMessage(StringConstants.ActionNameAlreadyExistsMessage);
    }

    private bool IsUniqueActionName(string actionName)
    {
        // The list is held by reference, so names added to it later also count as taken. Matching
        // is case-sensitive.
        return !ActionNamesValidationList.Contains(actionName);
    }

    private bool Untrimmable(string actionName)
    {
        return actionName is null || actionName.Length == actionName.Trim().Length;
    }

    /// <summary>
    /// Delegate for calling once for validation by MudForm
    /// </summary>
    public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
    {
        // IncludeProperties runs only the rules for the named property. The cast throws if the
        // model is not a GPIOActionModel.
        var result = await ValidateAsync(ValidationContext<GPIOActionModel>.CreateWithOptions(
        (GPIOActionModel)model,
        x => x.IncludeProperties(propertyName)));

        if (result.IsValid)
        {
            return Array.Empty<string>();
        }

        return result.Errors.Select(e => e.ErrorMessage);
    };
}
