/*
 * Lets XAML switch on two column auto-generation tweaks for a DataGrid through attached bool
 * properties. Each property's change callback adds its static handler to the grid's
 * AutoGeneratingColumn event when the flag becomes true and removes it when the flag becomes
 * false, so a handler runs only while its flag is on. During generation each handler reads the
 * attributes on the bound property's descriptor. One cancels the column when BrowsableAttribute is
 * false, and the other copies the DisplayNameAttribute text into the column header.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BelteTix.WpfUserControls
{
    /// <summary>
    /// Provides attached properties for DataGridColumn auto-generation behavior:
    /// - UseBrowsableAttributeOnColumn: Hides columns with BrowsableAttribute.Browsable == false
    /// - UseDisplayNameAttributeOnColumnProperty: Uses DisplayNameAttribute for column headers
    /// </summary>
    public static class DataGridBehavior
    {
        #region UseBrowsableAttributeOnColumn

        /// <summary>
        /// Attached property to hide columns when the source property has BrowsableAttribute.Browsable == false.
        /// </summary>
        public static readonly DependencyProperty UseBrowsableAttributeOnColumnProperty = DependencyProperty.RegisterAttached(
            "UseBrowsableAttributeOnColumn",
            typeof(bool),
            typeof(DataGridBehavior),
            new UIPropertyMetadata(false, UseBrowsableAttributeOnColumnChanged));

        public static bool GetUseBrowsableAttributeOnColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseBrowsableAttributeOnColumnProperty);
        }

        public static void SetUseBrowsableAttributeOnColumn(DependencyObject obj, bool val)
        {
            obj.SetValue(UseBrowsableAttributeOnColumnProperty, val);
        }

        /// <summary>
        /// WPF runs this callback only when the stored value actually changes, so setting true
        /// twice in a row does not add the handler twice; -= finds the same static method and
        /// removes it.
        /// </summary>
        private static void UseBrowsableAttributeOnColumnChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Setting the flag on anything other than a DataGrid stores the value but attaches
            // nothing.
            if (obj is DataGrid grid)
            {
                if ((bool)e.NewValue)
                {
                    grid.AutoGeneratingColumn += DataGridOnAutoGeneratingColumnBrowsable;
                }
                else
                {
                    grid.AutoGeneratingColumn -= DataGridOnAutoGeneratingColumnBrowsable;
                }
            }
        }

        private static void DataGridOnAutoGeneratingColumnBrowsable(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Columns raised without a PropertyDescriptor are left untouched.
            if (e.PropertyDescriptor is PropertyDescriptor descriptor)
            {
                foreach (var attribute in descriptor.Attributes)
                {
                    // Setting Cancel keeps this column out of the grid; a property with no
                    // BrowsableAttribute, or with Browsable true, keeps its column.
                    if (attribute is BrowsableAttribute browsable && !browsable.Browsable)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        #endregion

        #region UseDisplayNameAttributeOnColumnProperty

        /// <summary>
        /// Attached property to use the source property's DisplayNameAttribute as the Column Header.
        /// </summary>
        public static readonly DependencyProperty UseDisplayNameAttributeOnColumnProperty = DependencyProperty.RegisterAttached(
            "UseDisplayNameAttributeOnColumn",
            typeof(bool),
            typeof(DataGridBehavior),
            new UIPropertyMetadata(false, UseDisplayNameAttributeOnColumnChanged));

        /// <summary>
        /// The accessors follow the Get/Set plus registered-name pattern, so XAML attached-property
        /// syntax finds them.
        /// </summary>
        public static bool GetUseDisplayNameAttributeOnColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseDisplayNameAttributeOnColumnProperty);
        }

        public static void SetUseDisplayNameAttributeOnColumn(DependencyObject obj, bool val)
        {
            obj.SetValue(UseDisplayNameAttributeOnColumnProperty, val);
        }

        /// <summary>
        /// Works like the browsable callback but toggles its own handler, so both flags can be on
        /// for the same grid and both handlers then run for each generated column.
        /// </summary>
        private static void UseDisplayNameAttributeOnColumnChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DataGrid grid)
            {
                if ((bool)e.NewValue)
                {
                    grid.AutoGeneratingColumn += DataGridOnAutoGeneratingColumnDisplayName;
                }
                else
                {
                    grid.AutoGeneratingColumn -= DataGridOnAutoGeneratingColumnDisplayName;
                }
            }
        }

        private static void DataGridOnAutoGeneratingColumnDisplayName(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyDescriptor is PropertyDescriptor descriptor)
            {
                foreach (var attribute in descriptor.Attributes)
                {
                    // If more than one DisplayNameAttribute turns up, the last one in the loop
                    // sets the header; with none, the header the grid generated stays unchanged.
                    if (attribute is DisplayNameAttribute displayName)
                    {
                        // For a property marked [DisplayName("Rx Count")], the column header
                        // becomes "Rx Count" instead of the property name.
                        e.Column.Header = displayName.DisplayName;
                    }
                }
            }
        }

        #endregion
    }
}
