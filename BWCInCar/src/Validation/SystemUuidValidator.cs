using BWC.In.Car.Common;
using FluentValidation;

namespace BWC.In.Car.Validation;

/// <summary>
/// Validates a system uuid
/// </summary>
public class SystemUuidValidator
{
    private readonly FluentValueValidator<string> validator;

    /// <summary>
    /// Construct a Guid string validator
    /// </summary>
    public SystemUuidValidator()
    {
        validator = new FluentValueValidator<string>(x =>
            x.NotNull()
                .NotEmpty()
                .Length(1, 38) //{aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee}
                .Must(ValidateGuidString)
                .WithMessage(StringConstants.SystemUUIDInvalidMessage));
    }

    /// <summary>
    /// Validates the provided input
    /// </summary>
    public FluentValidation.Results.ValidationResult Validate(string userInput) => validator.Validate(userInput);

    /// <summary>
    /// Delegate for calling once for validation by MudForm
    /// </summary>
    public Func<string, IEnumerable<string>> Validation() => validator.Validation;

    private bool ValidateGuidString(string inputGuid) => Guid.TryParse(inputGuid, out _);
}
