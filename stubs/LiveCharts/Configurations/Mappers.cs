// Stand-in for LiveCharts (LiveCharts.Configurations: Mappers, CartesianMapper), written from this project's callers.
using System;

namespace LiveCharts.Configurations
{
    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>() => new CartesianMapper<T>();
    }

    /// <summary>
    /// Maps a value to its X and Y coordinates; no chart draws, so the mappings are not kept.
    /// </summary>
    public class CartesianMapper<T>
    {
        public CartesianMapper<T> X(Func<T, double> predicate) => this;

        public CartesianMapper<T> Y(Func<T, double> predicate) => this;
    }
}
