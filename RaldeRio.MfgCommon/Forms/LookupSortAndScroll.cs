/*
 * Saves a grid's sort column and direction, first visible row and horizontal offset, then
 * reapplies them, so a grid whose data is replaced returns to the same view. Call Save before the
 * swap and Restore after it. Dispose only drops the grid reference, so a later call to either
 * throws NullReferenceException.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// zapamatuje řazení a posun gridu před výměnou tabulky a po ní je vrátí
    /// </summary>
    public class LookupSortAndScroll : IDisposable
    {
        DataGridView _grid;
        string _sortedColumnName = null;
        SortOrder _sortOrder = SortOrder.None;
        int _firstDisplayedRow = -1;
        int _horizontalOffset = 0;

        public LookupSortAndScroll(DataGridView grid)
        {
            _grid = grid;
        }

        public void Save()
        {
            _sortedColumnName = _grid.SortedColumn == null ? null : _grid.SortedColumn.Name;
            _sortOrder = _grid.SortOrder;
            _firstDisplayedRow = _grid.FirstDisplayedScrollingRowIndex;
            _horizontalOffset = _grid.HorizontalScrollingOffset;
        }

        public void Restore()
        {
            // Sorting is skipped when no sort was active or the saved column name is absent from
            // the new columns.
            if (_sortedColumnName != null && _sortOrder != SortOrder.None && _grid.Columns.Contains(_sortedColumnName))
                _grid.Sort(_grid.Columns[_sortedColumnName], _sortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
            // The new data may have fewer rows: a saved row 50 with only 30 rows is left alone
            // rather than assigned, which would throw.
            if (_firstDisplayedRow >= 0 && _firstDisplayedRow < _grid.Rows.Count)
                _grid.FirstDisplayedScrollingRowIndex = _firstDisplayedRow;
            _grid.HorizontalScrollingOffset = _horizontalOffset;
        }

        public void Dispose()
        {
            _grid = null;
        }
    }
}
