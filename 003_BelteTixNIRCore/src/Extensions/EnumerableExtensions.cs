using System.Collections.Generic;

namespace BelteTix.NIR.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Sums into a 64-bit total; throws OverflowException when even that overflows.
        /// </summary>
        public static long SumLong(this IEnumerable<int> source)
        {
            long sum = 0;
            foreach (var value in source)
            {
                sum = checked(sum + value);
            }
            return sum;
        }
    }
}
