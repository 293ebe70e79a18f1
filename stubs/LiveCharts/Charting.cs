// Stand-in for LiveCharts (Charting), written from this project's callers.
namespace LiveCharts
{
    /// <summary>
    /// Global registry of the mapper that turns a value type into chart coordinates.
    /// </summary>
    public static class Charting
    {
        /// <summary>
        /// Takes the mapper for <typeparamref name="T"/>; no chart draws, so none is kept.
        /// </summary>
        public static void For<T>(object config)
        {
        }
    }
}
