/*
 * Shows tabular data in a grid with one filter control per column above it, and turns what the
 * user enters in those controls into a row filter. It fills the grid either from an in-memory
 * DataTable or from a database adapter. A table is filtered through its DefaultView.RowFilter,
 * while an adapter is queried again with a WHERE clause built from the same controls. Every change
 * to the data source runs _DataGridView_DataSourceChanged, which builds the filters, restores the
 * saved column layout under _LayoutAlias and lines the filters up with the visible columns.
 * Column, resize and horizontal scroll events keep them lined up afterwards, and filter edits are
 * applied after a short delay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Microsoft.VisualBasic.CompilerServices;

namespace RaldeRio.MfgCommon.Forms
{
    public class Lookup : UserControl
    {
        public DataGridView _DataGridView;
        private ToolStripStatusLabel statusLabel1;
        private Timer timerApplyFilters;
        private ToolTip toolTip;
        public StatusStrip _StatusStrip;
        private ToolStripMenuItem menu_resetLayout;
        public ContextMenuStrip _ContextMenuStrip;
        private IContainer components = null;

        /// <summary>
        /// Key under which Utils saves and restores the grid's column layout; it is set by every
        /// _PopulateBy overload before the data source is assigned.
        /// </summary>
        string _LayoutAlias = null;

        public Lookup()
        {
            _DbDataAdapter = null;
            _DbSelectQueryBase = null;
            InitializeComponent();
        }

        #region initialization and population

        /// <summary>
        /// Uses the calling assembly's name as the layout alias, so every calling assembly keeps
        /// its own stored column layout.
        /// </summary>
        public void _PopulateByDataAdapter(IDbDataAdapter DbDataAdapter, bool InitiateEmpty)
        {
            _PopulateByDataAdapter(DbDataAdapter, InitiateEmpty, System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
        }

        /// <summary>
        /// Start time of the latest population, read by StatusLabelUpdate to show how long loading
        /// took.
        /// </summary>
        System.DateTime DataPopulateStartedAt;

        /// <summary>
        /// The adapter's query is wrapped as a subquery, so filters can be added as a plain WHERE
        /// clause whatever the original query looks like. With InitiateEmpty, "WHERE 0=1" returns
        /// the columns but no rows, which is enough to build typed filter controls before any data
        /// is loaded.
        /// </summary>
        public void _PopulateByDataAdapter(IDbDataAdapter DbDataAdapter, bool InitiateEmpty, string layoutAlias)
        {
            _LayoutAlias = layoutAlias;
            DataPopulateStartedAt = DateTime.Now;

            _DbDataAdapter = DbDataAdapter;
            _DbSelectQueryBase = string.Format("SELECT * FROM ({0}) AS Lookup", _DbDataAdapter.SelectCommand.CommandText);
            if (InitiateEmpty)
                SetDataTable(_DbSelectQueryBase + " WHERE 0=1");
            else
                SetDataTable(_DbSelectQueryBase);
        }

        IDbDataAdapter _DbDataAdapter
        {
            get;
            set;
        }

        public void _PopulateByTable(DataTable table)
        {
            _PopulateByTable(table, System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
        }

        public void _PopulateByTable(DataTable table, string layoutAlias)
        {
            _LayoutAlias = layoutAlias;
            PopulateDataSourceInProgress = true;
            DataPopulateStartedAt = DateTime.Now;
            Table = table;
            PopulateDataSourceInProgress = false;
        }

        /// <summary>
        /// Runs query through the adapter and binds the result. The adapter's own CommandText is
        /// replaced by query, so afterwards it no longer holds the text passed in by the caller.
        /// While the flag is set, RearrangeFilters returns early, so the grid events raised by the
        /// rebind do not save a layout that has not been restored yet.
        /// </summary>
        private void SetDataTable(string query)
        {
            PopulateDataSourceInProgress = true;

            DataPopulateStartedAt = DateTime.Now;
            try
            {
                if (_DbDataAdapter != null)
                {
                    _DbDataAdapter.SelectCommand.CommandText = query;
                    Table = DbData.GetDataTable(_DbDataAdapter);
                }
                else
                    throw new Exception("CS:inappropriate method usage");
            }
            finally
            {
                // a failed query leaves the flag clear too, so the filters keep following the grid
                PopulateDataSourceInProgress = false;
            }
        }

        string _DbSelectQueryBase
        {
            get;
            set;
        }

        #endregion initialization and population

        /// <summary>
        /// Debounce delay in milliseconds between the last filter edit and the requery or row
        /// filter.
        /// </summary>
        public int _ApplyFilterDelay = 1200;

        /// <summary>
        /// Indexed by column position; a null entry keeps the grid's default header text for that
        /// column.
        /// </summary>
        public string[] _DisplayNames = null;
        public string[] _DisplayNameToolTips = null;

        private DataTable Table
        {
            get
            {
                if (_DataGridView.DataSource == null)
                    return null;
                else
                    return _DataGridView.DataSource as DataTable;
            }
            set
            {
                _DataGridView.DataSource = value;
            }
        }
        /// <summary>
        /// Returns column name to value pairs for the row holding the current cell, or null when
        /// there is no table or no current cell. The DataRowView is preferred because it follows
        /// any sorting or row filter; the fallback indexes the table directly by grid row. Example:
        /// a current row showing 7 and "Bolt" under Id and Name gives {Id: 7, Name: "Bolt"}.
        /// </summary>
        public Dictionary<string, object> _SelectedDataRow
        {
            get
            {
                Dictionary<string, object> dic = null;
                if (Table != null && _DataGridView.CurrentCell != null)
                {
                    int index = _DataGridView.CurrentCell.RowIndex;
                    DataRowView rowView = _DataGridView.Rows[index].DataBoundItem as DataRowView;
                    dic = new Dictionary<string, object>();
                    for (int i = 0; i < Table.Columns.Count; i++)
                        dic.Add(Table.Columns[i].ColumnName, rowView != null ? rowView.Row[i] : Table.Rows[index][i]);
                }

                return dic;
            }
        }

        public event EventHandler<LookupPickEventArgs> OnDataRowDoubleClick;
        /// <summary>
        /// Raised for both a cell double-click and the Enter key.
        /// </summary>
        void OnRowSelected(LookupPickEventArgs pickEventArgs)
        {
            if (OnDataRowDoubleClick != null)
                OnDataRowDoubleClick(this, pickEventArgs);
        }
        public event EventHandler<LookupPickEventArgs> OnDataRowClick;
        void OnRowClick(LookupPickEventArgs pickEventArgs)
        {
            if (OnDataRowClick != null)
                OnDataRowClick(this, pickEventArgs);
        }
        public event EventHandler<LookupFilterDoubleClickEventArgs> OnFilterDoubleClick;
        void OnLookupFilterDoubleClick(LookupFilterDoubleClickEventArgs doubleClickEventArgs)
        {
            if (OnFilterDoubleClick != null)
                OnFilterDoubleClick(this, doubleClickEventArgs);
        }

        /// <summary>
        /// Holds one filter per table column, at the same index, and is null while no data source
        /// is bound. Both RearrangeFilters and GetFilterSyntax rely on that index match.
        /// </summary>
        public LookupFilter[] _Filters = null;

        /// <summary>
        /// With no data source, removes the filter controls and clears _Filters. Otherwise it
        /// builds filters only while _Filters is null, so a requery keeps the existing controls and
        /// the values typed into them. The column's DataType chooses the filter kind: an Int32
        /// column gets a Number filter, a Guid or String column a Text filter, and any unlisted
        /// type an Other filter.
        /// </summary>
        private void CreateFilterControls()
        {
            if (_DataGridView.DataSource == null)
            {
                int i;
                if (_Filters != null)
                {
                    for (i = _Filters.Length - 1; i >= 0; i--)
                    {
                        _Filters[i].OnFilterValueChanged -= new EventHandler(OnFilterChanged);
                        if (_Filters[i].Control != null)
                            Controls.Remove(_Filters[i].Control);
                        if (_Filters[i].Control2nd != null)
                            Controls.Remove(_Filters[i].Control2nd);
                    }
                    _Filters = null;
                }
            }
            else
            {
                if (_Filters == null)
                {
                    _Filters = new LookupFilter[Table.Columns.Count];

                    for (int i = 0; i < Table.Columns.Count; i++)
                    {
                        Type type = Table.Columns[i].DataType;
                        if (type == typeof(System.Boolean))
                            _Filters[i] = new LookupFilter(LookupFilterTypes.Bool, i, Table.Columns[i].ColumnName);
                        else if (type == typeof(System.DateTime))
                            _Filters[i] = new LookupFilter(LookupFilterTypes.Date, i, Table.Columns[i].ColumnName);
                        else if (
                            type == typeof(System.Decimal)
                            || type == typeof(System.Double)
                            || type == typeof(System.Int16)
                            || type == typeof(System.Int32)
                            || type == typeof(System.Int64)
                            || type == typeof(System.SByte)
                            || type == typeof(System.Single)
                            || type == typeof(System.UInt16)
                            || type == typeof(System.UInt32)
                            || type == typeof(System.UInt64)
                            )
                            _Filters[i] = new LookupFilter(LookupFilterTypes.Number, i, Table.Columns[i].ColumnName);
                        else if (
                            type == typeof(System.Byte)
                            || type == typeof(System.Char)
                            || type == typeof(System.String)
                            || type == typeof(System.Guid)
                            )
                            _Filters[i] = new LookupFilter(LookupFilterTypes.Text, i, Table.Columns[i].ColumnName);
                        else
                            _Filters[i] = new LookupFilter(LookupFilterTypes.Other, i, Table.Columns[i].ColumnName);

                        if (_Filters[i].Control != null)
                        {
                            // The positions set here are provisional; RearrangeFilters moves each
                            // control over its column.
                            _Filters[i].Control.Location = new System.Drawing.Point(i * 20, 30);
                            Controls.Add(_Filters[i].Control);
                        }
                        if (_Filters[i].Control2nd != null)
                        {
                            _Filters[i].Control2nd.Location = new System.Drawing.Point(i * 20, 0);
                            Controls.Add(_Filters[i].Control2nd);
                        }

                        _Filters[i].OnFilterValueChanged += new EventHandler(OnFilterChanged);
                        _Filters[i].OnDoubleClick += new EventHandler(Lookup_OnDoubleClick);
                        _Filters[i].OnFilterValueEnterKeyPressed += new EventHandler(Lookup_OnFilterValueEnterKeyPressed);
                    }
                }
            }
        }
        void Lookup_OnDoubleClick(object sender, EventArgs e)
        {
            OnLookupFilterDoubleClick(e as LookupFilterDoubleClickEventArgs);
        }
        /// <summary>
        /// Restarts the timer on every edit, so typing several characters quickly triggers a single
        /// apply, _ApplyFilterDelay ms after the last keystroke. The sender is kept so focus can
        /// return to it after the grid reloads.
        /// </summary>
        void OnFilterChanged(object sender, EventArgs e)
        {
            timerApplyFilters.Stop();
            RecentFilterControl = sender as Control;
            timerApplyFilters.Interval = _ApplyFilterDelay;
            timerApplyFilters.Start();
        }
        /// <summary>
        /// Enter skips the delay and applies at once, and the stopped timer cannot apply the same
        /// filter a second time.
        /// </summary>
        void Lookup_OnFilterValueEnterKeyPressed(object sender, EventArgs e)
        {
            timerApplyFilters.Stop();
            RecentFilterControl = sender as Control;
            ApplyFilters();
        }
        public bool _FilterDiacriticsSensitive = false;
        public string _FilterQueryUppercaseKeyword = "UPPER";
        public bool _FilterCaseSensitive = false;


        Control RecentFilterControl = null;

        /// <summary>
        /// In table mode the RowFilter is set on the bound table's default view. In adapter mode
        /// the wrapped base query plus the WHERE clause is run again, with sort and scroll saved
        /// before SetDataTable and restored after it. Any exception, including one raised by number
        /// text that cannot be converted, is reported in a dialog together with the clause that was
        /// built.
        /// </summary>
        void ApplyFilters()
        {
            string rowFilterOrWhereClause = string.Empty;
            try
            {
                timerApplyFilters.Stop();

                if (_DbDataAdapter == null)
                {
                    rowFilterOrWhereClause = GetFilterSyntax(LookupFilterSyntax.RowFilter);
                    ((DataTable)_DataGridView.DataSource).DefaultView.RowFilter = rowFilterOrWhereClause;
                    StatusLabelUpdate();
                }
                else
                {
                    rowFilterOrWhereClause = GetFilterSyntax(LookupFilterSyntax.WhereClause);
                    string selectQuery = string.Format("{0}{1}", _DbSelectQueryBase, rowFilterOrWhereClause);

                    using (LookupSortAndScroll sortAndScroll = new LookupSortAndScroll(_DataGridView))
                    {
                        sortAndScroll.Save();
                        SetDataTable(selectQuery);
                        sortAndScroll.Restore();
                    }
                }
                // Rebinding the grid can take focus away from the filter being edited, so it is
                // handed back to that filter.
                if (RecentFilterControl != null)
                    RecentFilterControl.Focus();
            }
            catch (Exception exception)
            {
                string msgLong = string.Format("Query: {0}\r\n\r\nStackTrace: {1}", rowFilterOrWhereClause, exception.StackTrace);
                using (MsgBoxMultiLine dlg = new MsgBoxMultiLine(msgLong, "Lookup filter error"))
                {
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Y position of the main filter line: 0 with one line of filters, one row height with two
        /// lines.
        /// </summary>
        int FilterLineY = -1;
        /// <summary>
        /// Stays true until a layout has been restored for the current source, so RearrangeFilters
        /// never saves the default layout over a stored one.
        /// </summary>
        bool _RequiresDataGridViewLayoutRestore = true;
        private bool PopulateDataSourceInProgress = false;

        /// <summary>
        /// Saves the current layout, then places the grid below the filters and each filter over
        /// its column. With a row height of 24 and any filter that has a second control, the grid
        /// moves to Y=48 and FilterLineY becomes 24; otherwise the grid sits at Y=24 and
        /// FilterLineY is 0. Grid height is the control height minus the grid's Y and minus the
        /// status strip when it is visible, for example 191 - 48 - 25 = 118.
        /// </summary>
        private void RearrangeFilters()
        {
            if (PopulateDataSourceInProgress) // layout is reserved at its own point
                return;

            if (_DataGridView.DataSource != null)
            {
                if (!_RequiresDataGridViewLayoutRestore)
                    Utils.DataGridViewSave(_DataGridView, _LayoutAlias);

                if (_Filters != null)
                {
                    int rowHeight = _DataGridView.RowTemplate.Height;
                    bool doubleSizedFilters = _Filters.Any(f=> f.Control2nd != null);

                    _DataGridView.Location = new Point(0, doubleSizedFilters ? 2 * rowHeight : rowHeight);
                    _DataGridView.Size = new Size(_DataGridView.Size.Width, this.Size.Height - _DataGridView.Location.Y - (_StatusStrip.Visible ? _StatusStrip.Size.Height : 0));

                    FilterLineY = doubleSizedFilters ? rowHeight : 0;

                    for (int i=0; i< _DataGridView.Columns.Count; i++)
                    {
                        // Multiplying by 1000 makes the tab order follow the displayed column
                        // order and leaves room between columns for the tab indexes of both filter
                        // controls.
                        int tabIndex = _DataGridView.Columns[i].DisplayIndex * 1000;
                        // The rectangle is empty for a column that is scrolled out of view.
                        Rectangle rect = _DataGridView.GetColumnDisplayRectangle(i, false);

                        _Filters[i].SetLocationAndTabIndex(rect, FilterLineY, tabIndex);
                    }
                }
            }
        }

        private void _DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            RearrangeFilters();
        }

        private void _DataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            RearrangeFilters();
        }

        private void _DataGridView_RowHeadersWidthChanged(object sender, EventArgs e)
        {
            RearrangeFilters();
        }

        /// <summary>
        /// The first RearrangeFilters call does nothing while population is in progress. The layout
        /// restore runs with the flag set, so width or order events it raises are ignored. The
        /// second call then positions the filters and, when a layout had already been restored for
        /// an earlier source, saves the current one.
        /// </summary>
        private void _DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            CreateFilterControls();
            RearrangeFilters();
            SetColumnsDisplayNames();

            if (Table == null)
            {
                _RequiresDataGridViewLayoutRestore = true;
            }
            else
            {
                PopulateDataSourceInProgress = true;
                Utils.DataGridViewRestore(_DataGridView, _LayoutAlias);
                PopulateDataSourceInProgress = false;
                RearrangeFilters();

                _RequiresDataGridViewLayoutRestore = false;
            }

            StatusLabelUpdate();
        }

        /// <summary>
        /// Adapter mode shows the row count and the load time, for example 150 rows loaded in 420
        /// ms give "150/0.42s". Table mode shows only the count, which reflects the RowFilter.
        /// </summary>
        private void StatusLabelUpdate()
        {
            if(_DbDataAdapter == null)
                statusLabel1.Text = _DataGridView.Rows.Count.ToString();
            else
                statusLabel1.Text = string.Format("{0}/{1:0.00}s", _DataGridView.Rows.Count.ToString(), (System.DateTime.Now - DataPopulateStartedAt).TotalMilliseconds / 1000f);
        }

        /// <summary>
        /// Both arrays may be shorter than the column list; loops stop at whichever ends first.
        /// </summary>
        private void SetColumnsDisplayNames()
        {
            if (Table != null && _DisplayNames != null)
            {
                for (int i = 0; i < Table.Columns.Count && i < _DisplayNames.Length; i++)
                {
                    if (_DisplayNames[i] != null)
                        _DataGridView.Columns[i].HeaderText = _DisplayNames[i];
                }
            }
            if (Table != null && _DisplayNameToolTips != null)
            {
                for (int i = 0; i < Table.Columns.Count && i < _DisplayNameToolTips.Length; i++)
                {
                    if (_DisplayNameToolTips[i] != null)
                        _DataGridView.Columns[i].HeaderCell.ToolTipText = _DisplayNameToolTips[i];
                }
            }
        }
        private void _DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header and row-header clicks arrive with index -1 and are ignored.
            if( e.ColumnIndex<0 || e.RowIndex < 0)
                return;

            OnRowClick(new LookupPickEventArgs(_SelectedDataRow, Table.Columns[e.ColumnIndex].ColumnName, e.Button));
        }
        private void _DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if( e.ColumnIndex < 0 || e.RowIndex < 0)
                return;

            OnRowSelected(new LookupPickEventArgs(_SelectedDataRow, Table.Columns[e.ColumnIndex].ColumnName, System.Windows.Forms.MouseButtons.Left));
        }
        /// <summary>
        /// Enter on a grid with rows raises the double-click event, with no column name and
        /// MouseButtons.None.
        /// </summary>
        private void _DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return || _DataGridView.Rows.Count < 1)
                return;

            OnRowSelected(new LookupPickEventArgs(_SelectedDataRow, string.Empty, MouseButtons.None));
        }
        private void Lookup_Resize(object sender, EventArgs e)
        {
            RearrangeFilters();
        }

        /// <summary>
        /// Joins the conditions of every active filter with AND, adding the WHERE prefix only for
        /// adapter queries; an empty string means no filtering. Bool filters in the indeterminate
        /// state, Other filters and empty boxes add nothing.
        /// </summary>
        string GetFilterSyntax(LookupFilterSyntax syntax)
        {
            List<string> conditions = new List<string>();
            string value = null;

            foreach (LookupFilter filter in _Filters)
            {
                switch (filter.Type)
                {
                    case LookupFilterTypes.Bool:
                        CheckBox Cbx = filter.Control as CheckBox;
                        if (Cbx.CheckState == CheckState.Indeterminate)
                            continue;
                        // A checked box gives [Col]=1 and an unchecked one [Col]=0.
                        conditions.Add(string.Format("[{0}]={1}", filter.Name, Cbx.CheckState == CheckState.Checked ? 1 : 0));
                        break;
                    case LookupFilterTypes.Number:
                        if (filter.Control.Text.Trim().Length > 0)
                            conditions.Add(string.Format("[{0}]>={1}", filter.Name, Conversions.ToDouble(filter.Control.Text).ToString().Replace(',','.')));
                        if (filter.Control2nd.Text.Trim().Length > 0)
                            conditions.Add(string.Format("[{0}]<={1}", filter.Name, Conversions.ToDouble(filter.Control2nd.Text).ToString().Replace(',', '.')));
                        break;
                    case LookupFilterTypes.Date:
                        if (((DateTimePicker)filter.Control).Checked)
                        {
                            System.DateTime dateTime = ((DateTimePicker)filter.Control).Value.Date;
                            // A DataView RowFilter needs #yyyy-MM-dd# date literals. Database
                            // queries take the formatting from DbData. Only the date part is used,
                            // and the upper bound is below the next day, so both bounds are
                            // inclusive whole days.
                            value = _DbDataAdapter == null ? string.Format("#{0:yyyy-MM-dd}#", dateTime) : DbData.GetStringValueForDatabaseInsert(dateTime, false);
                            conditions.Add(string.Format("[{0}]>={1}", filter.Name, value));
                        }
                        if (((DateTimePicker)filter.Control2nd).Checked)
                        {
                            System.DateTime dateTime = ((DateTimePicker)filter.Control2nd).Value.Date.AddDays(1);
                            value = _DbDataAdapter == null ? string.Format("#{0:yyyy-MM-dd}#", dateTime) : DbData.GetStringValueForDatabaseInsert(dateTime, false);
                            conditions.Add(string.Format("[{0}]<{1}", filter.Name, value));
                        }
                        break;
                    case LookupFilterTypes.Text:
                        if (filter.Control.Text.Trim().Length > 0)
                        {
                            value = filter.Control.Text;
                            // Wildcards are added unless already present, then mapped to LIKE
                            // syntax: "bolt" with BeforeAndAfter becomes "*bolt*" and then
                            // "%bolt%", and ? becomes _.
                            if ((filter.ApplyWildcard == Wildcards.BeforeAndAfter || filter.ApplyWildcard == Wildcards.BeforeOnly) && !value.StartsWith("*"))
                                value = "*" + value;
                            if ((filter.ApplyWildcard == Wildcards.BeforeAndAfter || filter.ApplyWildcard == Wildcards.AfterOnly) && !value.EndsWith("*"))
                                value += "*";
                            value = value.Replace('*', '%').Replace('?', '_');

                            // Without case sensitivity both sides are uppercased. A RowFilter has no
                            // UPPER and compares by the table's CaseSensitive, so only a database
                            // query wraps the column in _FilterQueryUppercaseKeyword.
                            string column = string.Format("[{0}]", filter.Name);
                            if (!_FilterCaseSensitive)
                            {
                                value = value.ToUpper();
                                if (_DbDataAdapter != null)
                                    column = string.Format("{0}({1})", _FilterQueryUppercaseKeyword, column);
                            }

                            // Without diacritics sensitivity the clause also matches the same
                            // pattern with diacritics removed, so either form of the text matches.
                            if (_FilterDiacriticsSensitive)
                                conditions.Add(string.Format("{0} LIKE {1}", column, DbData.GetStringValueForDatabaseInsert(value, false)));
                            else
                                conditions.Add(string.Format("({0} LIKE {1} OR {0} LIKE {2})",
                                    column, DbData.GetStringValueForDatabaseInsert(value, false), DbData.GetStringValueForDatabaseInsert(Gadgets.RemoveDiacritics(value), false)));
                        }
                        break;
                    default: continue;
                }
            }

            string result = string.Empty;
            if (conditions.Count > 0)
            {
                result = string.Join(" AND ", conditions.ToArray());
                if (_DbDataAdapter != null)
                    result = " WHERE " + result;
            }

            return result;
        }

        /// <summary>
        /// Fires once after the debounce delay set in OnFilterChanged, and ApplyFilters stops the
        /// timer again.
        /// </summary>
        private void timerApplyFilters_Tick(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        /// <summary>
        /// Set by a horizontal scroll and cleared at the next paint, so the filters are moved once
        /// the grid has drawn its new scroll position.
        /// </summary>
        bool hScrollInProgress = false;
        private void _DataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation != ScrollOrientation.HorizontalScroll)
                return;

            hScrollInProgress = true;
        }

        private void _DataGridView_Paint(object sender, PaintEventArgs e)
        {
            if (hScrollInProgress)
            {
                hScrollInProgress = false;
                RearrangeFilters();
            }
        }
        private void menu_resetLayout_Click(object sender, EventArgs e)
        {
            // Restores default column widths and order through Utils, as the menu item's tooltip
            // describes.
            Utils.DataGridViewReset(_DataGridView);
        }
        /// <summary>
        /// Opens the context menu at the click point offset by this control's location and its
        /// parent form's location; the handler expects the sender to be this UserControl.
        /// </summary>
        private void Lookup_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                UserControl ctrl = sender as UserControl;
                _ContextMenuStrip.Show(new Point(e.X + this.Location.X + ctrl.ParentForm.Location.X, e.Y + this.Location.Y + ctrl.ParentForm.Location.Y));
            }
        }

        /// <summary>
        /// Releases the timer, tooltip and context menu registered in components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer interval and grid location set here are initial values only; OnFilterChanged
        /// resets the interval to _ApplyFilterDelay and RearrangeFilters moves the grid below the
        /// filters.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._DataGridView = new System.Windows.Forms.DataGridView();
            this._StatusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.timerApplyFilters = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menu_resetLayout = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).BeginInit();
            this._StatusStrip.SuspendLayout();
            this._ContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AllowUserToDeleteRows = false;
            this._DataGridView.AllowUserToOrderColumns = true;
            this._DataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._DataGridView.Location = new System.Drawing.Point(0, 38);
            this._DataGridView.MultiSelect = false;
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.ReadOnly = true;
            this._DataGridView.RowTemplate.Height = 24;
            this._DataGridView.Size = new System.Drawing.Size(263, 150);
            this._DataGridView.TabIndex = 0;
            this._DataGridView.DataSourceChanged += new System.EventHandler(this._DataGridView_DataSourceChanged);
            this._DataGridView.RowHeadersWidthChanged += new System.EventHandler(this._DataGridView_RowHeadersWidthChanged);
            this._DataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._DataGridView_CellDoubleClick);
            this._DataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this._DataGridView_CellMouseClick);
            this._DataGridView.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this._DataGridView_ColumnDisplayIndexChanged);
            this._DataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this._DataGridView_ColumnWidthChanged);
            this._DataGridView.Scroll += new System.Windows.Forms.ScrollEventHandler(this._DataGridView_Scroll);
            this._DataGridView.Paint += new System.Windows.Forms.PaintEventHandler(this._DataGridView_Paint);
            this._DataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this._DataGridView_KeyDown);
            // 
            // _StatusStrip
            // 
            this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel1});
            this._StatusStrip.Location = new System.Drawing.Point(0, 166);
            this._StatusStrip.Name = "_StatusStrip";
            this._StatusStrip.Size = new System.Drawing.Size(263, 25);
            this._StatusStrip.TabIndex = 1;
            this._StatusStrip.Text = "statusStrip1";
            // 
            // statusLabel1
            // 
            this.statusLabel1.Name = "statusLabel1";
            this.statusLabel1.Size = new System.Drawing.Size(15, 20);
            this.statusLabel1.Text = "-";
            // 
            // timerApplyFilters
            // 
            this.timerApplyFilters.Interval = 2000;
            this.timerApplyFilters.Tick += new System.EventHandler(this.timerApplyFilters_Tick);
            // 
            // _ContextMenuStrip
            // 
            this._ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_resetLayout});
            this._ContextMenuStrip.Name = "contextMenuStrip";
            this._ContextMenuStrip.Size = new System.Drawing.Size(153, 50);
            // 
            // menu_resetLayout
            // 
            this.menu_resetLayout.Name = "menu_resetLayout";
            this.menu_resetLayout.Size = new System.Drawing.Size(152, 24);
            this.menu_resetLayout.Text = "Reset";
            this.menu_resetLayout.ToolTipText = "returns colums widths and indexes to default values";
            this.menu_resetLayout.Click += new System.EventHandler(this.menu_resetLayout_Click);
            // 
            // Lookup
            // 
            this.Controls.Add(this._DataGridView);
            this.Controls.Add(this._StatusStrip);
            this.Name = "Lookup";
            this.Size = new System.Drawing.Size(263, 191);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Lookup_MouseClick);
            this.Resize += new System.EventHandler(this.Lookup_Resize);
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).EndInit();
            this._StatusStrip.ResumeLayout(false);
            this._StatusStrip.PerformLayout();
            this._ContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
