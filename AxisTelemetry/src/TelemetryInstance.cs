/*
 * Wraps an Application Insights client so that page views, exceptions and events can be sent
 * through one shared instance, which can be switched on and off at run time. TelemetryInstance
 * adds category, label and limiter flags to each item, then hands it to TelemetryClientWrapper,
 * which owns the client and its configuration. At construction, an optional TelemetryLimiter and
 * any custom processors are put into the configuration's processor chain. The limiter keeps a
 * rolling window of send times, drops items past the rate and later reports the drop count. The
 * count is reported by calling back into the instance's Event with a bypass flag, so the report
 * gets past the limiter itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Telemetry.Private;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;

namespace Axis.Telemetry
{
	/// <summary>
	///     A wrapper that injects telemetry into Axis.Framework projects.
	///     The intended way of injecting this in the desired project is using <see cref="Ninject" />
	///     as **SINGLE INJECTION** into said project ensuring that other Axis.Framework
	///     dependencies can use this exact same class instance to report the desired telemetry.
	///     Since it is a single instance all projects will share the same instance of the
	///     <see cref="TelemetryInstance" /> implementation.
	///     To use telemetry first you will need to initiate it and then you will need to enable it
	///     faster the **FIRST** INJECTION ensuring all dependents ar using the
	///     **SAME** instance of telemetry.
	/// </summary>
	[SingleInstance]
	public class TelemetryInstance : ITelemetryInstance
	{
		/// <summary>
		/// Limiter settings are copied from the context once; BuildTelemetryProcessorChain reads
		/// them, so changes in the context after construction have no effect.
		/// </summary>
		private readonly int telemetryLimiterMaxMessages;
		private readonly TimeSpan telemetryLimiterOverTimeSpan;
		private readonly bool telemetryLimiterActive;
		private readonly IExtendedTelemetryProcessor[] telemetryProcessors;
		/// <summary>
		/// Not readonly so ChangeClientWrapper can replace it; every send and flush goes through
		/// whichever wrapper is current.
		/// </summary>
		private ITelemetryClientWrapper telemetryClientWrapper;
		public bool IsEnabled { get; private set; } = true;

		public TelemetryInstance(ITelemetryContext telemetryContext)
		{
			// The wrapper must exist before BuildTelemetryProcessorChain, which takes the
			// processor chain builder from this wrapper's configuration.
			telemetryClientWrapper = new TelemetryClientWrapper(telemetryContext);
			telemetryLimiterMaxMessages = telemetryContext.MessageLimiterMaxMessages;
			telemetryLimiterOverTimeSpan = telemetryContext.MessageLimiterOvertimeSpan;
			telemetryLimiterActive = telemetryContext.MessageLimiterActive;
			telemetryProcessors = telemetryContext.GetCustomExtendedTelemetryProcessor();

			BuildTelemetryProcessorChain();
		}

		public void Flush()
		{
			telemetryClientWrapper.Flush();
		}

		public Task<bool> FlushAsync(CancellationToken ct)
		{
			return telemetryClientWrapper.FlushAsync(ct);
		}

		public void PageView(string name)
		{
			// When disabled, the page view is dropped here and never reaches the client.
			if (!IsEnabled) return;
			telemetryClientWrapper.TrackPageView(name);
		}

		public void Exception(
			string telemetryCategory,
			Exception ex,
			bool isFatal,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false)
		{
			if (!IsEnabled) return;

			TrackException(telemetryCategory, ex, isFatal, telemetryProperties, limitBypass);

			// A fatal exception is flushed at once so the report is sent before the process may
			// end.
			if (isFatal) telemetryClientWrapper.Flush();
		}

		public async Task<bool> ExceptionAsync(
			string telemetryCategory,
			Exception ex,
			bool isFatal,
			CancellationToken ct,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false)
		{
			if (!IsEnabled) return false;

			TrackException(telemetryCategory, ex, isFatal, telemetryProperties, limitBypass);

			// The && short-circuits, so a non-fatal exception is never flushed and always yields
			// false; a fatal one yields the flush result.
			return isFatal && await telemetryClientWrapper.FlushAsync(ct);
		}

		public void Event(
			string telemetryCategory,
			string eventLabel,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false,
			bool feedbackBypass = false)
		{
			// feedbackBypass lets an event through even while telemetry is disabled.
			if (!IsEnabled && !feedbackBypass) return;

			// The caller's dictionary is copied so the keys added below never change it.
			telemetryProperties = telemetryProperties == null
				? new Dictionary<string, string>()
				: new Dictionary<string, string>(telemetryProperties);

			telemetryProperties[TelemetryStrings.TelemetryCategoryString] = telemetryCategory;
			telemetryProperties[TelemetryStrings.EventLabelString] = eventLabel;

			if (limitBypass)
				telemetryProperties[TelemetryStrings.LimiterBypassString] = bool.TrueString;
			if (feedbackBypass)
			{
				// A feedback event is still rate-limited unless limitBypass is also set: the
				// bypass key is written as the text of false, and the limiter treats only the text
				// of true as a bypass.
				telemetryProperties[TelemetryStrings.LimiterBypassString] =
					limitBypass ? bool.TrueString : bool.FalseString; // so normal events can be telemetry limited
				telemetryProperties[TelemetryStrings.LimiterFeedbackBypassString] = bool.TrueString;
			}

			// For example, category "Ui" and label "Open" give the name "[Ui] Open".
			var eventName =
				string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", telemetryCategory, eventLabel);
			telemetryClientWrapper.TrackEvent(eventName, telemetryProperties);
		}

		public void Enable(bool silent = false)
		{
			IsEnabled = true;

			if (!silent)
			{
				var eventName = string.Format(
					CultureInfo.InvariantCulture,
					"[{0}] {1}",
					TelemetryStrings.TelemetryString,
					TelemetryStrings.TelemetryEnableString);
				// Goes straight to the wrapper without checking IsEnabled, and carries the bypass
				// flag so the limiter never drops it.
				telemetryClientWrapper.TrackEvent(
					eventName,
					new Dictionary<string, string>
					{
						{ TelemetryStrings.TelemetryCategoryString, TelemetryStrings.TelemetryString },
						{ TelemetryStrings.EventLabelString, TelemetryStrings.TelemetryEnableString },
						{ TelemetryStrings.LimiterBypassString, bool.TrueString }
					});
			}
		}

		/// <summary>
		///     Disables Telemetry capabilities. Flush will still send pending content.
		/// </summary>
		public void Disable(bool silent = false)
		{
			// The flag is cleared before the event is sent, but the event is still tracked because
			// it calls the wrapper directly rather than Event.
			IsEnabled = false;

			if (!silent)
			{
				var eventName = string.Format(
					CultureInfo.InvariantCulture,
					"[{0}] {1}",
					TelemetryStrings.TelemetryString,
					TelemetryStrings.TelemetryDisableString);
				telemetryClientWrapper.TrackEvent(
					eventName,
					new Dictionary<string, string>
					{
						{ TelemetryStrings.TelemetryCategoryString, TelemetryStrings.TelemetryString },
						{ TelemetryStrings.EventLabelString, TelemetryStrings.TelemetryDisableString },
						{ TelemetryStrings.LimiterBypassString, bool.TrueString }
					});
			}
		}

		internal TelemetryConfiguration GetConfiguration()
		{
			return telemetryClientWrapper.GetConfiguration();
		}

		/// <summary>
		///     For internal use only
		/// </summary>
		internal void ChangeClientWrapper(ITelemetryClientWrapper newTelemetryClientWrapper)
		{
			// The processor chain was built on the first wrapper's configuration; a new wrapper
			// brings its own configuration, which this method does not give the limiter or the
			// custom processors.
			telemetryClientWrapper = newTelemetryClientWrapper;
		}

		private void TrackException(
			string telemetryCategory,
			Exception ex,
			bool isFatal,
			IDictionary<string, string> telemetryProperties,
			bool limitBypass)
		{
			// Copied for the same reason as in Event; the fatal flag is stored as the text of true
			// or false.
			telemetryProperties = telemetryProperties == null
				? new Dictionary<string, string>()
				: new Dictionary<string, string>(telemetryProperties);

			telemetryProperties[TelemetryStrings.TelemetryCategoryString] = telemetryCategory;
			telemetryProperties[TelemetryStrings.ExceptionFatalString] =
				isFatal ? bool.TrueString : bool.FalseString;

			if (limitBypass)
				telemetryProperties[TelemetryStrings.LimiterBypassString] = bool.TrueString;

			telemetryClientWrapper.TrackException(ex, telemetryProperties);
		}

		/// <summary>
		/// Each Use call gets the processor that follows it in the chain. The limiter is added
		/// first, so it runs before the custom processors.
		/// </summary>
		private void BuildTelemetryProcessorChain()
		{
			var telemetryBuilder = GetConfiguration().TelemetryProcessorChainBuilder;
			if (telemetryLimiterActive)
				telemetryBuilder.Use(
					next =>
						new TelemetryLimiter(
								this,
								new TimeProvider(),
								telemetryLimiterMaxMessages,
								telemetryLimiterOverTimeSpan)
							.SetNext(next));

			if (telemetryProcessors != null && telemetryProcessors.Any())
				foreach (var telemetryProcessor in telemetryProcessors)
				{
					// Copied into a local so each lambda captures its own processor rather than
					// the loop variable.
					var processor = telemetryProcessor;
					telemetryBuilder.Use(next => processor.SetNext(next));
				}

			// Build is only called when something was added, so the configuration's default chain
			// stays as it is otherwise.
			if (telemetryLimiterActive || telemetryProcessors != null && telemetryProcessors.Any())
				telemetryBuilder.Build();
		}
	}
}

namespace Axis.Telemetry.Private
{
	/// <summary>
	/// Owns the Application Insights client and its configuration; TelemetryInstance sends
	/// everything through it.
	/// </summary>
	internal class TelemetryClientWrapper
		: ITelemetryClientWrapper, IDisposable
	{
		private readonly Microsoft.ApplicationInsights.TelemetryClient telemetryClient;
		private readonly Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration configuration;

		public TelemetryClientWrapper(ITelemetryContext telemetryContext)
		{
			// The configuration is created here rather than taken from a shared default, and it
			// uses an in-memory channel that sends only on flush or on its own schedule.
			configuration = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault();
			configuration.TelemetryChannel = new Microsoft.ApplicationInsights.Channel.InMemoryChannel();
			configuration.ConnectionString = "InstrumentationKey=" + telemetryContext.InstrumentationKey;

			telemetryClient = new Microsoft.ApplicationInsights.TelemetryClient(configuration)
			{
				Context = {
					Session = { Id = telemetryContext.SessionId },
					User =
					{
						Id = telemetryContext.UserId,
						UserAgent = telemetryContext.UserAgent
					},
					Cloud = { RoleInstance = telemetryContext.UserId },
					Device = { OperatingSystem = telemetryContext.OperatingSystem },
					Component = { Version = telemetryContext.ProductVersion },
				}
			};

			// The user id is also used as the cloud role instance and the internal node name.
			telemetryClient.Context.GetInternalContext().NodeName = telemetryContext.UserId;

			// Custom properties become global properties on every item. If a key is already
			// present, its value is replaced rather than added, which avoids a duplicate-key
			// exception.
			if (telemetryContext.CustomProperties != null && telemetryContext.CustomProperties.Any())
				foreach (var context in telemetryContext.CustomProperties)
				{
					if (telemetryClient.Context.GlobalProperties.ContainsKey(context.Key))
						telemetryClient.Context.GlobalProperties[context.Key] = context.Value;
					else
						telemetryClient.Context.GlobalProperties.Add(context);
				}
		}

		public TelemetryConfiguration GetConfiguration()
		{
			return configuration;
		}

		public void Flush()
		{
			telemetryClient?.Flush();
		}

		public Task<bool> FlushAsync(CancellationToken ct)
		{
			return telemetryClient.FlushAsync(ct);
		}

		public void TrackPageView(string name)
		{
			telemetryClient?.TrackPageView(name);
		}

		public void TrackException(Exception ex, IDictionary<string, string> properties)
		{
			telemetryClient.TrackException(ex, properties);
		}

		public void TrackEvent(string eventName, IDictionary<string, string> properties)
		{
			telemetryClient.TrackEvent(eventName, properties);
		}

		/// <summary>
		/// Disposes only the configuration, which also owns the channel; the client itself holds
		/// nothing to dispose.
		/// </summary>
		public void Dispose()
		{
			configuration.Dispose();
		}
	}

	/// <summary>
	/// Lets through at most maxMessages items in any span of overtimeSpan. Dropped items are
	/// counted and reported in one overflow event once sending resumes.
	/// </summary>
	internal class TelemetryLimiter : IExtendedTelemetryProcessor
	{
		/// <summary>
		/// Holds the send times of the last maxMessages accepted items; the slot at bufferPosition
		/// is always the oldest.
		/// </summary>
		private readonly DateTime[] limitCircularBuffer;
		private readonly ITimeProvider timeProvider;
		private readonly int maxMessages;
		private readonly TimeSpan overtimeSpan;
		private readonly ITelemetryInstance telemetryInstance;

		private ITelemetryProcessor nextProcess;
		private int bufferPosition;
		private int overflowCount;
		private DateTime overflowTime;

		public TelemetryLimiter(
			ITelemetryInstance telemetryInstance,
			ITimeProvider timeProvider,
			int maxMessages,
			TimeSpan overtimeSpan)
		{
			this.telemetryInstance = telemetryInstance;
			this.maxMessages = maxMessages;
			this.overtimeSpan = overtimeSpan;
			this.timeProvider = timeProvider;
			limitCircularBuffer = new DateTime[this.maxMessages];
		}

		public ITelemetryProcessor SetNext(ITelemetryProcessor next)
		{
			nextProcess = next;
			return this;
		}

		public void Process(Microsoft.ApplicationInsights.Channel.ITelemetry item)
		{
			if (IsBypassEvent(item))
			{
				// The bypass key is removed before forwarding so it is not stored with the item.
				if (item is Microsoft.ApplicationInsights.DataContracts.ISupportProperties supportProperties)
					supportProperties.Properties.Remove(TelemetryStrings.LimiterBypassString);

				nextProcess.Process(item);
				return;
			}

			if (IsWithinLimit())
			{
				nextProcess.Process(item);

				// The overflow report is sent only after the item that ended the overflow. Its
				// bypass flag sends it back through Process on the bypass path, so the counters
				// are not touched while it is sent.
				if (overflowCount > 0)
				{
					SendOverflowEvent();
					overflowCount = 0;
				}
			}
			else
			{
				// Only the first drop of a run records the time, so the report shows when dropping
				// began.
				if (overflowCount == 0) overflowTime = DateTime.UtcNow;

				overflowCount++;
			}
		}

		// Checks the limiter condition
		private bool IsWithinLimit()
		{
			// Accepts an item when more than overtimeSpan has passed since the oldest stored send.
			// Example with 3 messages over 10 s: items at 0, 1 and 2 s fill the empty slots, whose
			// default value is far in the past. An item at 5 s fails because 5 − 0 is not over 10.
			// An item at 11 s passes, stores 11 in slot 0 and moves to slot 1.
			var timeNow = timeProvider.Now;

			if (timeNow - limitCircularBuffer[bufferPosition] > overtimeSpan)
			{
				limitCircularBuffer[bufferPosition] = timeNow;
				bufferPosition = (bufferPosition + 1) % maxMessages;
				return true;
			}

			return false;
		}

		private void SendOverflowEvent()
		{
			// Reports when dropping began, the span, the number dropped and the limit, with the
			// bypass flag set so the limiter passes it.
			var telemetryPropertyData = new Dictionary<string, string>
			{
				[TelemetryStrings.TimeString] = overflowTime.ToString(CultureInfo.InvariantCulture),
				[TelemetryStrings.TimeLimitString] =
					string.Format(CultureInfo.InvariantCulture, "{0}", overtimeSpan),
				[TelemetryStrings.DroppedMessagesString] =
					overflowCount.ToString(CultureInfo.InvariantCulture),
				[TelemetryStrings.MessageLimitString] =
					maxMessages.ToString(CultureInfo.InvariantCulture),
				[TelemetryStrings.LimiterBypassString] = bool.TrueString
			};

			// This goes through Event, so the report is lost while telemetry is disabled.
			telemetryInstance.Event(
				TelemetryStrings.TelemetryCategoryString,
				TelemetryStrings.TelemetryOverflowString,
				telemetryPropertyData);
		}

		/// <summary>
		/// Only items that carry properties can bypass, and only when the value is exactly the text
		/// of true; any other value is rate-limited.
		/// </summary>
		private static bool IsBypassEvent(Microsoft.ApplicationInsights.Channel.ITelemetry item)
		{
			if (item is Microsoft.ApplicationInsights.DataContracts.ISupportProperties supportProperties
			    && supportProperties.Properties.TryGetValue(TelemetryStrings.LimiterBypassString, out var value)
			    && value == bool.TrueString)
				return true;
			return false;
		}
	}

	internal class TimeProvider : ITimeProvider
	{
		/// <summary>
		/// Local time; IsWithinLimit only compares values taken from this same provider.
		/// </summary>
		public DateTime Now => DateTime.Now;
	}
}

namespace Axis.Telemetry
{
	// Adds a setter for next telemetry process on the pipeline
	public interface IExtendedTelemetryProcessor : Microsoft.ApplicationInsights.Extensibility.ITelemetryProcessor
	{
		/// <summary>
		/// Stores the next processor and returns the processor to use in the chain, so it can serve
		/// as a chain builder factory.
		/// </summary>
		Microsoft.ApplicationInsights.Extensibility.ITelemetryProcessor SetNext(
			Microsoft.ApplicationInsights.Extensibility.ITelemetryProcessor next);
	}

	/// <summary>
	///     Telemetry Context
	/// </summary>
	public interface ITelemetryContext
	{
		string InstrumentationKey { get; }
		string UserId { get; }
		string SessionId { get; }
		string UserAgent { get; }
		string ProductVersion { get; }
		string OperatingSystem { get; }
		bool MessageLimiterActive { get; }
		int MessageLimiterMaxMessages { get; }
		TimeSpan MessageLimiterOvertimeSpan { get; }
		IDictionary<string, string> CustomProperties { get; }

		IExtendedTelemetryProcessor[] GetCustomExtendedTelemetryProcessor();
	}

	/// <summary>
	///     Abstracts Axis.Telemetry functionality into an interface
	/// </summary>
	public interface ITelemetryInstance
	{
		bool IsEnabled { get; }

		/// <summary>
		///     Enables Axis.Telemetry capabilities
		/// </summary>
		void Enable(bool silent = false);

		/// <summary>
		///     Disables Axis.Telemetry capabilities. Flush will still send pending content.
		/// </summary>
		void Disable(bool silent = false);

		/// <summary>
		///     Forces to send all messages
		/// </summary>
		void Flush();

		Task<bool> FlushAsync(CancellationToken ct);

		void PageView(string name);

		void Exception(
			string telemetryCategory,
			Exception ex,
			bool isFatal,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false);

		Task<bool> ExceptionAsync(
			string telemetryCategory,
			Exception ex,
			bool isFatal,
			CancellationToken ct,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false);

		void Event(
			string telemetryCategory,
			string eventLabel,
			IDictionary<string, string> telemetryProperties = null,
			bool limitBypass = false,
			bool feedbackBypass = false);
	}
}

namespace Axis.Telemetry.Private
{
	internal interface ITelemetryClientWrapper
	{
		Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration GetConfiguration();
		void Flush();
		Task<bool> FlushAsync(CancellationToken ct);
		void TrackPageView(string name);
		void TrackException(Exception ex, IDictionary<string, string> properties);
		void TrackEvent(string eventName, IDictionary<string, string> properties);
	}

	internal interface ITimeProvider
	{
		DateTime Now { get; }
	}

	/// <summary>
	/// Property keys and labels shared by the instance and the limiter; the limiter finds bypass
	/// items by matching these keys exactly.
	/// </summary>
	internal static class TelemetryStrings
	{
		public const string TelemetryCategoryString = "Category";
		public const string ExceptionFatalString = "Fatal";
		public const string EventLabelString = "EventLabel";
		public const string LimiterBypassString = "TelemetryLimiterBypass";
		public const string LimiterFeedbackBypassString = "TelemetryLimiterFeedbackBypass";

		public const string TelemetryString = "Telemetry";
		public const string TelemetryEnableString = "TelemetryEnable";
		public const string TelemetryDisableString = "TelemetryDisable";

		public const string TelemetryOverflowString = "TelemetryOverflow";
		public const string TimeString = "Time";
		public const string TimeLimitString = "TimeLimit";
		public const string DroppedMessagesString = "DroppedMessages";
		public const string MessageLimitString = "MessageLimit";
	}
}
