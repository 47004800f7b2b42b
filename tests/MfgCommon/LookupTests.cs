/*
 * Drives the Lookup grid control inside a real, shown form and checks filtering, requerying, pick
 * events and saved column layouts through its underscore-prefixed members. Filter text is typed
 * into each filter's control, and then the message loop is pumped for longer than the filter
 * delay, so the delayed filter has fired before rows and status are read. Key presses, clicks and
 * double clicks are raised by calling the controls' protected handlers through reflection instead
 * of sending real input. Layout tests first delete their registry key, because a layout saved for
 * an alias outlives the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RaldeRio.MfgCommon.Forms;
using Xunit;

namespace Tests.MfgCommon
{
    public class LookupTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new form and Lookup, and Dispose closes the form, so no filter or
        /// layout state carries over between tests.
        /// </summary>
        readonly Form form = new Form { Width = 900, Height = 400 };
        /// <summary>
        /// A 50 ms filter delay keeps the waits short; TypeAndWait pumps for 400 ms, well past it.
        /// </summary>
        readonly Lookup lookup = new Lookup { Dock = DockStyle.Fill, _ApplyFilterDelay = 50 };

        public LookupTests()
        {
            form.Controls.Add(lookup);
            form.Show();
        }

        public void Dispose() => form.Dispose();

        static DataTable Parts()
        {
            // There is one column of each filter type, and the values are chosen so that the name,
            // quantity and date filters each remove different rows.
            var t = new DataTable();
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Columns.Add("qty", typeof(double));
            t.Columns.Add("created", typeof(DateTime));
            t.Columns.Add("active", typeof(bool));
            t.Rows.Add(1, "Šroub M6", 10, new DateTime(2024, 1, 5), true);
            t.Rows.Add(2, "Matice M6", 25, new DateTime(2024, 2, 10), false);
            t.Rows.Add(3, "Sroubek", 5, new DateTime(2024, 3, 15, 14, 30, 0), true);
            return t;
        }

        /// <summary>
        /// Finds the non-public instance method whose single parameter has the type of e and
        /// invokes it on target, as the control itself would on real input.
        /// </summary>
        static void Raise(object target, string method, EventArgs e) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });

        LookupFilter Filter(string name) => lookup._Filters.Single(f => f.Name == name);
        string Status => lookup._StatusStrip.Items[0].Text;
        /// <summary>
        /// Reads the name column of the rows the grid currently shows, in display order.
        /// </summary>
        string[] Names => lookup._DataGridView.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["name"].Value.ToString()).ToArray();

        void TypeAndWait(Control control, string text)
        {
            control.Text = text;
            TestUi.Pump(() => false, 400);
        }

        [Fact]
        public void Table_FiltersTextNumberAndDate_AfterTheDelay()
        {
            // A null display name keeps the column's own header, and the tooltip array may be
            // shorter than the column list.
            lookup._DisplayNames = new[] { null, "Název" };
            lookup._DisplayNameToolTips = new[] { "Číslo" };
            lookup._PopulateByTable(Parts());
            Assert.Equal("3", Status);
            Assert.Equal("Název", lookup._DataGridView.Columns[1].HeaderText);
            Assert.Equal("Číslo", lookup._DataGridView.Columns[0].HeaderCell.ToolTipText);
            // Filter types follow the column types: int and double give Number, string gives Text,
            // DateTime gives Date and bool gives Bool.
            Assert.Equal("Number Text Number Date Bool", string.Join(" ", lookup._Filters.Select(f => f.Type)));

            TypeAndWait(Filter("name").Control, "Šroub");
            // The typed text matches both the accented and the unaccented name; the status shows
            // the number of visible rows.
            Assert.Equal(new[] { "Šroub M6", "Sroubek" }, Names);
            Assert.Equal("2", Status);

            // Control is the lower bound of the number range: qty of at least 6 keeps the rows
            // with 10 and 25, and together with the name filter only the first row remains.
            TypeAndWait(Filter("qty").Control, "6");
            Assert.Equal(new[] { "Šroub M6" }, Names);
            TypeAndWait(Filter("name").Control, "");
            // Control2nd is the upper bound: the range 6 to 20 keeps only the row with 10, now
            // that the name filter is cleared.
            TypeAndWait(Filter("qty").Control2nd, "20");
            Assert.Equal(new[] { "Šroub M6" }, Names);
            TypeAndWait(Filter("qty").Control, "");
            TypeAndWait(Filter("qty").Control2nd, "");

            var from = (DateTimePicker)Filter("created").Control;
            from.Value = new DateTime(2024, 2, 1);
            from.Checked = true;
            // Checking the picker enables the lower date bound; an unchecked picker takes no part
            // in the filter.
            TestUi.Pump(() => false, 400);
            Assert.Equal(new[] { "Matice M6", "Sroubek" }, Names);
            // The date filter becomes a DataView RowFilter expression with the date written
            // between hash marks.
            Assert.Equal("[created]>=#2024-02-01#", ((DataTable)lookup._DataGridView.DataSource).DefaultView.RowFilter);

            // the upper date bound takes the whole day
            var to = (DateTimePicker)Filter("created").Control2nd;
            // The upper bound is set to the day of the last row, whose value also carries a time
            // of day, and that row still passes.
            to.Value = new DateTime(2024, 3, 15);
            to.Checked = true;
            TestUi.Pump(() => false, 400);
            Assert.Equal(new[] { "Matice M6", "Sroubek" }, Names);

            // case-sensitive filtering keeps the typed case
            lookup._FilterCaseSensitive = true;
            ((DataTable)lookup._DataGridView.DataSource).CaseSensitive = true;
            TypeAndWait(Filter("name").Control, "*roub");
            Assert.Equal(new[] { "Sroubek" }, Names);
        }

        [Fact]
        public void Table_FilterError_IsShownInMsgBoxMultiLine()
        {
            lookup._PopulateByTable(Parts());
            var shown = TestUi.Answer(f => false, () =>
            {
                // Letters in a Number filter cannot form a valid filter; Enter applies the filter
                // at once instead of waiting for the delay.
                Filter("qty").Control.Text = "abc";
                Raise(Filter("qty").Control, "OnKeyPress", new KeyPressEventArgs('\r'));
            });
            var box = Assert.IsType<MsgBoxMultiLine>(Assert.Single(shown));
            Assert.Equal("Lookup filter error", box.Text);
            // After the error the grid still shows all three rows.
            Assert.Equal(3, lookup._DataGridView.Rows.Count);
        }

        [Fact]
        public void Adapter_RequeriesWithWhere_OnEnter_KeepingTheSort()
        {
            Db.CreateParts("lk_parts");
            const string query = "SELECT id, name, qty, active FROM lk_parts";
            // Called with true, this loads no rows; the next call with false fills the grid.
            lookup._PopulateByDataAdapter(new OdbcDataAdapter(query, Db.ConnectionString), true, "lk");
            Assert.Equal(0, lookup._DataGridView.Rows.Count);
            var adapter = new OdbcDataAdapter(query, Db.ConnectionString);
            lookup._PopulateByDataAdapter(adapter, false, "lk");
            // The status shows the row count, a slash and the elapsed time in seconds with two
            // decimals, such as 3/0.25s.
            Assert.Matches(@"^3/\d+[.,]\d\ds$", Status);

            lookup._DataGridView.Sort(lookup._DataGridView.Columns["qty"], ListSortDirection.Descending);
            // A one-minute delay keeps the timer from firing during the test, so only the Enter
            // key applies the filters.
            lookup._ApplyFilterDelay = 60000;
            var active = (CheckBox)Filter("active").Control;
            active.CheckState = CheckState.Checked;
            Raise(active, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal(new[] { "Šroub M6", "Sroubek" }, Names);
            // Here a filter reruns the query: the original SELECT is wrapped as a subquery named
            // Lookup, the filters become its WHERE clause, and a checked box gives =1.
            Assert.Equal("SELECT * FROM (SELECT id, name, qty, active FROM lk_parts) AS Lookup WHERE [active]=1", adapter.SelectCommand.CommandText);
            // The requery keeps the sort column and direction chosen before it.
            Assert.Equal("qty", lookup._DataGridView.SortedColumn.Name);
            Assert.Equal(SortOrder.Descending, lookup._DataGridView.SortOrder);

            Filter("name").Control.Text = "sroub";
            Raise(Filter("name").Control, "OnKeyPress", new KeyPressEventArgs('\r'));
            // A text filter becomes a case-insensitive prefix match on UPPER of the column, joined
            // to the other filters with AND.
            Assert.EndsWith("WHERE (UPPER([name]) LIKE 'SROUB%' OR UPPER([name]) LIKE 'SROUB%') AND [active]=1", adapter.SelectCommand.CommandText);

            // after a failed query the filters still follow the columns
            Db.Exec("DROP TABLE lk_parts");
            // With the table gone, the requery fails and exactly one form is shown for the error.
            Assert.Single(TestUi.Answer(f => false, () => Raise(Filter("name").Control, "OnKeyPress", new KeyPressEventArgs('\r'))));
            int width = Filter("name").Control.Width + 30;
            lookup._DataGridView.Columns["name"].Width = width;
            Assert.Equal(width, Filter("name").Control.Width);
        }

        [Fact]
        public void Picks_ReportTheRow_ColumnAndButton()
        {
            lookup._PopulateByTable(Parts());
            var picks = new List<(string how, LookupPickEventArgs e)>();
            lookup.OnDataRowClick += (s, e) => picks.Add(("click", e));
            lookup.OnDataRowDoubleClick += (s, e) => picks.Add(("double", e));
            LookupFilterDoubleClickEventArgs filterClick = null;
            lookup.OnFilterDoubleClick += (s, e) => filterClick = e;

            var grid = lookup._DataGridView;
            grid.CurrentCell = grid.Rows[1].Cells[1];
            // Row index 1 is the second row, so the click reports that row's values, the clicked
            // column and the right mouse button.
            Raise(grid, "OnCellMouseClick", new DataGridViewCellMouseEventArgs(1, 1, 0, 0, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)));
            Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(2, 1));
            // Enter on the current row counts as a double click, but it has no column and no mouse
            // button.
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Return));

            Assert.Equal(new[] { "click", "double", "double" }, picks.Select(p => p.how));
            Assert.Equal("Matice M6", picks[0].e.Row["name"]);
            Assert.Equal(25.0, picks[0].e.Row["qty"]);
            Assert.Equal("name", picks[0].e.ColumnName);
            Assert.Equal(MouseButtons.Right, picks[0].e.Button);
            Assert.Equal("qty", picks[1].e.ColumnName);
            Assert.Equal(("", MouseButtons.None), (picks[2].e.ColumnName, picks[2].e.Button));

            // Double-clicking a filter control reports the filter and which of its two controls
            // was hit.
            Raise(Filter("qty").Control2nd, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Same(Filter("qty"), filterClick.Filter);
            Assert.Equal(LookupFilterControl.Filter2nd, filterClick.Control);
        }

        [Fact]
        public void Layout_IsSavedPerAlias_Restored_AndReset()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\RaldeRio\RaldeRio.MfgCommon\DataGridViewLayout_lkLayout", false);
            lookup._PopulateByTable(Parts(), "lkLayout");
            lookup._DataGridView.Columns["name"].Width = 180;
            lookup._DataGridView.Columns["qty"].DisplayIndex = 0;

            using (var other = new Form())
            {
                // A second Lookup with the same alias takes the width stored by the first one.
                var second = new Lookup { Dock = DockStyle.Fill };
                other.Controls.Add(second);
                other.Show();
                second._PopulateByTable(Parts(), "lkLayout");
                Assert.Equal(180, second._DataGridView.Columns["name"].Width);

                // The first context menu item restores the default layout: a width of 100 and
                // display order equal to column order.
                second._ContextMenuStrip.Items[0].PerformClick();
                Assert.Equal(100, second._DataGridView.Columns["name"].Width);
                Assert.All(second._DataGridView.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(c.Index, c.DisplayIndex));

                // A different alias has no stored layout, so the default width stays.
                second._PopulateByTable(Parts(), "lkOtherAlias");
                Assert.Equal(100, second._DataGridView.Columns["name"].Width);
            }
        }

        [Fact]
        public void Layout_IsKept_WhenRepopulatedByTableWithTheSameAlias()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\RaldeRio\RaldeRio.MfgCommon\DataGridViewLayout_lkRefresh", false);
            lookup._PopulateByTable(Parts(), "lkRefresh");
            lookup._DataGridView.Columns["name"].Width = 180;
            // Repopulating with the same alias must keep the width the user set rather than reset
            // it.
            lookup._PopulateByTable(Parts(), "lkRefresh");
            Assert.Equal(180, lookup._DataGridView.Columns["name"].Width);
        }
    }
}
