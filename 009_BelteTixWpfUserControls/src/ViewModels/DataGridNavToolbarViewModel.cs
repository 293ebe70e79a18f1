using BelteTix.WpfUserControls.Localization;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// Handles data grid page navigation (move to first, previous, next, last page).
    /// </summary>
    public class DataGridNavToolbarViewModel : BindableBase
    {
        private int _pageIndex;
        private int _pageSize;
        private int _pageCount;
        private string _filter;
        private string _fieldName;
        private bool _isAscending = true;
        private Dictionary<string, string> _fieldNames;
        private Dictionary<bool, string> _sortOrder;

        /// <summary>
        /// With no field names, FieldName stays null until a caller sets it.
        /// </summary>
        public DataGridNavToolbarViewModel() : this(new Dictionary<string, string>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridNavToolbarViewModel"/> class.
        /// </summary>
        /// <param name="fieldNames">Available fields for searching.</param>
        public DataGridNavToolbarViewModel(Dictionary<string, string> fieldNames)
        {
            // Initialize navigation commands
            MoveFirstCmd = new DelegateCommand(() => PageIndex = 1, () => PageIndex > 1);
            // Previous and Next rely on their CanExecute guards to stay within 1..PageCount; the
            // PageIndex setter itself does not clamp.
            MovePreviousCmd = new DelegateCommand(() => PageIndex--, () => PageIndex > 1);
            // PageCount is not watched here, so after it changes the Next and Last buttons refresh
            // only on the next PageIndex assignment.
            MoveNextCmd = new DelegateCommand(() => PageIndex++, () => PageIndex < PageCount);
            MoveLastCmd = new DelegateCommand(() => PageIndex = PageCount, () => PageIndex < PageCount);

            // Initialize composite commands
            SearchCmd = new CompositeCommand();
            // Composite commands start empty; consumers must register their own commands for
            // search and page changes to do anything.
            IndexChangedCmd = new CompositeCommand();

            // Initialize field names and sort order
            FieldNames = fieldNames;

            // A null dictionary passed in fails here with a NullReferenceException.
            if (FieldNames.Count > 0)
            {
                // Picks the first key in enumeration order as the default search field; Dictionary
                // order follows insertion only while no entries have been removed.
                FieldName = FieldNames.First().Key;
            }

            // Initialize sort order dictionary
            SortOrder = new Dictionary<bool, string>
            {
                { true, Messages.DataGridNavAscending },
                { false, Messages.DataGridNavDescending }
            };
        }

        #region Commands

        public DelegateCommand MoveFirstCmd { get; private set; }
        public DelegateCommand MovePreviousCmd { get; private set; }
        public DelegateCommand MoveNextCmd { get; private set; }
        public DelegateCommand MoveLastCmd { get; private set; }
        public CompositeCommand SearchCmd { get; private set; }
        public CompositeCommand IndexChangedCmd { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the current page index.
        /// </summary>
        public int PageIndex
        {
            // Pages are 1-based: MoveFirst sets 1 and Previous is disabled at 1. The field starts
            // at 0 until a consumer sets it.
            get { return _pageIndex; }
            // IndexChangedCmd runs only when the value actually changes, but the four CanExecute
            // refreshes run on every assignment.
            set
            {
                // Set property
                SetProperty(ref _pageIndex, value, () => IndexChangedCmd.Execute(null));

                // Update commands
                MoveFirstCmd.RaiseCanExecuteChanged();
                MovePreviousCmd.RaiseCanExecuteChanged();
                MoveNextCmd.RaiseCanExecuteChanged();
                MoveLastCmd.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the number of records displayed per page.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { SetProperty(ref _pageSize, value); }
        }

        /// <summary>
        /// Gets or sets the total number of pages.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set { SetProperty(ref _pageCount, value); }
        }

        /// <summary>
        /// Gets or sets the search filter string.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set { SetProperty(ref _filter, value); }
        }

        /// <summary>
        /// Gets or sets the current field name selection for searching.
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { SetProperty(ref _fieldName, value); }
        }

        /// <summary>
        /// Gets or sets the sorting order (true = ascending, false = descending).
        /// </summary>
        public bool IsAscending
        {
            get { return _isAscending; }
            set { SetProperty(ref _isAscending, value); }
        }

        /// <summary>
        /// Gets or sets the collection of available field names for searching.
        /// </summary>
        public Dictionary<string, string> FieldNames
        {
            get { return _fieldNames; }
            set { SetProperty(ref _fieldNames, value); }
        }

        /// <summary>
        /// Gets or sets the available sort order options.
        /// </summary>
        public Dictionary<bool, string> SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value); }
        }

        #endregion
    }
}
