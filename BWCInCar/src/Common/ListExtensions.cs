namespace BWC.In.Car.Common;

/// <summary>
/// Extension methods for lists.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// True when the list holds no items.
    /// </summary>
    public static bool IsEmpty<T>(this List<T> list) => list.Count == 0;
}
