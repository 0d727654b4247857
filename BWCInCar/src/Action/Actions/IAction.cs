/*
 * Defines an action with a required on step and an optional off step that by default does nothing.
 */
namespace BWC.In.Car.Action.Actions;

public interface IAction
{
    Task ExecuteOnAsync(CancellationToken ct);
    Task ExecuteOffAsync(CancellationToken ct) => Task.CompletedTask;
}
