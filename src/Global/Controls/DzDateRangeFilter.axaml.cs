/*
 * Date-range filter control: Filter raises OnFilter with both picked dates, and Clear empties both
 * pickers and then raises OnFilter with two nulls.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;

namespace AqsatPlus.Desktop.Global.Controls
{
    public partial class DzDateRangeFilter : UserControl
    {
        /// <summary>
        /// Either argument is null when its picker has no date selected.
        /// </summary>
        public event Action<DateTimeOffset?, DateTimeOffset?>? OnFilter;

        public DzDateRangeFilter()
        {
            // Must run before the handlers below, because it loads the named buttons and pickers
            // they use.
            InitializeComponent();
            FilterBtn.Click += (_, _) => OnFilter?.Invoke(FromDate.SelectedDate, ToDate.SelectedDate);
            ClearBtn.Click += (_, _) =>
            {
                FromDate.SelectedDate = null;
                ToDate.SelectedDate   = null;
                OnFilter?.Invoke(null, null);
            };
        }

        public DateTimeOffset? From => FromDate.SelectedDate;
        public DateTimeOffset? To   => ToDate.SelectedDate;
    }
}
