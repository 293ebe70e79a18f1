namespace BelteTix.WpfUserControls.ViewModels;

/// <summary>
/// Represents an object-oriented view of histogram data.
/// </summary>
public class HistogramDataHorzViewModel : HistogramDataBaseViewModel
{
}
