// Stand-in for LiveCharts (LiveCharts.Configurations: Mappers, CartesianMapper), written from this project's callers.
using System;

namespace LiveCharts.Configurations
{
    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>() => new CartesianMapper<T>();
    }

    /// <summary>
    /// Maps a value to its X and Y coordinates.
    /// </summary>
    public class CartesianMapper<T>
    {
        public Func<T, double> XMapper { get; private set; }

        public Func<T, double> YMapper { get; private set; }

        public CartesianMapper<T> X(Func<T, double> predicate)
        {
            XMapper = predicate;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> predicate)
        {
            YMapper = predicate;
            return this;
        }
    }
}
