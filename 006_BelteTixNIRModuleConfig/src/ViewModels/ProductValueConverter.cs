/*
 * Formats a ProductModel as a one-way list label: a star if it has unsaved changes, the one-based
 * index, then the label. A changed model with Index 0 and label "A" gives "*1: A"; any other value
 * gives an empty string, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BelteTix.NIR.ModuleConfig.Models;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ProductValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ProductModel pm))
            {
                return string.Empty;
            }

            var changeIndicator = pm.IsChanged ? "*" : string.Empty;
            var index = pm.ProductData.Index + 1;

            return $"{changeIndicator}{index}: {pm.ProductData.ProductLabel}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
