/*
 * Checks what a telemetry instance passes to a custom processor supplied by its context, using a
 * fake context whose processor records each item into the test's list. Each test builds an
 * instance, makes calls, then checks the recorded items in order and by type. The context and the
 * recorder share that list. The context's settings switch the message limiter on or off and set
 * its maximum and time span.
 */
using Axis.Telemetry;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace BWC.In.Car.Tests;

/// <summary>The telemetry library: what reaches a processor handed in through its context.</summary>
public class TelemetryInstanceTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so this list starts empty in every test.
    /// </summary>
    private readonly List<ITelemetry> seen = new();

    [Fact]
    public void EventsAndExceptionsReachTheCustomProcessorUntilDisabled()
    {
        var telemetry = new TelemetryInstance(new Context(this, limiterActive: false, 10));
        var properties = new Dictionary<string, string> { ["Key"] = "Value" };
        telemetry.Event("Category", "Label", properties);
        telemetry.Event("Category", "Again", properties);
        telemetry.Exception("Category", new InvalidOperationException("Broken"), isFatal: false, properties);
        telemetry.Exception("Category", new InvalidOperationException("Broken again"), isFatal: false, properties);
        telemetry.PageView("Settings");
        // The event after this call is expected not to be recorded, so the count stays at five.
        telemetry.Disable(silent: true);
        telemetry.Event("Category", "Dropped");

        var sent = Assert.IsType<EventTelemetry>(seen[0]);
        Assert.Equal("[Category] Label", sent.Name);
        Assert.Equal("Value", sent.Properties["Key"]);
        Assert.Equal("[Category] Again", Assert.IsType<EventTelemetry>(seen[1]).Name);
        Assert.Equal("Broken", Assert.IsType<ExceptionTelemetry>(seen[2]).Exception.Message);
        Assert.Equal("Value", Assert.IsType<ExceptionTelemetry>(seen[3]).Properties["Key"]);
        Assert.Equal("Settings", Assert.IsType<PageViewTelemetry>(seen[4]).Name);
        Assert.Equal(5, seen.Count);
        // The caller's dictionary must still hold only its one entry after being passed to four
        // calls.
        Assert.Single(properties);
    }

    [Fact]
    public void TheLimiterDropsPastItsMaximumAndReportsTheOverflow()
    {
        // A maximum of 2 messages with the context's 300 ms span means only the first two ordinary
        // events are expected to pass.
        var telemetry = new TelemetryInstance(new Context(this, limiterActive: true, 2));
        for (var i = 0; i < 5; i++)
        {
            telemetry.Event("Category", $"Event {i}");
        }

        // Bypassed events are expected through even though the limit is already reached.
        telemetry.Event("Category", "Bypass", limitBypass: true);
        telemetry.Event("Category", "Feedback", limitBypass: true, feedbackBypass: true);
        // Sleeping past the 300 ms span lets the next ordinary event through, followed by an
        // overflow event.
        Thread.Sleep(400);
        telemetry.Event("Category", "Later");

        Assert.Equal(
            new[] { "[Category] Event 0", "[Category] Event 1", "[Category] Bypass", "[Category] Feedback", "[Category] Later", "[Category] TelemetryOverflow" },
            seen.Cast<EventTelemetry>().Select(e => e.Name));
        // Events 2, 3 and 4 were dropped, giving the count of 3.
        Assert.Equal("3", ((EventTelemetry)seen[5]).Properties["DroppedMessages"]);
    }

    private sealed class Context(TelemetryInstanceTests test, bool limiterActive, int maxMessages) : ITelemetryContext
    {
        public string InstrumentationKey => "<instrumentation-key>";
        public string UserId => "user";
        public string SessionId => "session";
        public string UserAgent => "agent";
        public string ProductVersion => "1.0";
        public string OperatingSystem => "os";
        public bool MessageLimiterActive => limiterActive;
        public int MessageLimiterMaxMessages => maxMessages;
        public TimeSpan MessageLimiterOvertimeSpan => TimeSpan.FromMilliseconds(300);
        public IDictionary<string, string> CustomProperties => new Dictionary<string, string>();
        /// <summary>
        /// Each call returns a new recorder, but all of them share the test's list.
        /// </summary>
        public IExtendedTelemetryProcessor[] GetCustomExtendedTelemetryProcessor() => new IExtendedTelemetryProcessor[] { new Recorder(test.seen) };
    }

    // Records what reaches it and passes nothing on, so nothing leaves the machine.
    private sealed class Recorder(List<ITelemetry> seen) : IExtendedTelemetryProcessor
    {
        /// <summary>
        /// Returning itself ignores the next processor, so the chain ends here.
        /// </summary>
        public ITelemetryProcessor SetNext(ITelemetryProcessor next) => this;
        public void Process(ITelemetry item) => seen.Add(item);
    }
}
