using System;
using System.Collections.Generic;
using System.Linq;

namespace Neutron.Utils;

/// <summary>
/// Extension methods for the <see cref="System.Collections.Generic.IEnumerable{T}"/> interface.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Calculates the median from a nullable numeric selector.
    /// </summary>
    /// <typeparam name="TSource">The object type.</typeparam>
    /// <param name="source">The objects from which to select the calculation property.</param>
    /// <param name="selector">The selection function for the nullable numeric value.</param>
    /// <returns>A median value within the <see cref="System.Collections.Generic.IEnumerable{T}"/>, or <c>null</c> when there are no values.</returns>
    public static double? Median<TSource>(
        this IEnumerable<TSource> source,
        Func<TSource, double?> selector)
    {
        // Null selector results are dropped before sorting, so a collection of only nulls yields
        // null rather than a value.
        var numbers = source
            .Select(selector)
            .Where(num => num.HasValue)
            .OrderBy(num => num)
            .ToList();

        // For an even count this takes the upper of the two middle values without averaging; for
        // sorted [1, 2, 3, 4] the index is 2 and the result is 3.
        int mid = numbers.Count / 2;

        return numbers.Count == 0
            ? null
            : numbers[mid];
    }
}
