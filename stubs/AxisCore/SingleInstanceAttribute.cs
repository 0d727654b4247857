// Stand-in for the maker's own Axis.Core library, which is not served: only the member that
// AxisTelemetry uses. It marks a class meant to be injected as one shared instance.
using System;

namespace Axis.Core.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SingleInstanceAttribute : Attribute
    {
    }
}
