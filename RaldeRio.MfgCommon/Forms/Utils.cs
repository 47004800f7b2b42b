/*
 * Keeps each grid column's width and display position as a user setting, one entry per column
 * name, under a section named from the layout alias. It can put them back or reset them to
 * defaults.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// rozložení sloupců gridu (šířka, pořadí) uložené v uživatelském nastavení podle aliasu
    /// </summary>
    public static class Utils
    {
        static string LayoutSection(string layoutAlias)
        {
            return "DataGridViewLayout_" + layoutAlias;
        }

        public static void DataGridViewSave(DataGridView grid, string layoutAlias)
        {
            foreach (DataGridViewColumn column in grid.Columns)
                Registry.SetUserSetting(LayoutSection(layoutAlias), column.Name, string.Format("{0};{1}", column.Width, column.DisplayIndex));
        }

        public static void DataGridViewRestore(DataGridView grid, string layoutAlias)
        {
            // An empty or missing value splits into one part and is skipped, while a non-numeric
            // one makes int.Parse throw. Going by ascending saved position keeps each DisplayIndex
            // from being moved by lower ones set after it.
            var saved = grid.Columns.Cast<DataGridViewColumn>()
                .Select(c => new { Column = c, Value = Registry.GetUserSetting(LayoutSection(layoutAlias), c.Name, "").Split(';') })
                .Where(s => s.Value.Length == 2)
                .OrderBy(s => int.Parse(s.Value[1]))
                .ToList();
            foreach (var s in saved)
            {
                s.Column.Width = int.Parse(s.Value[0]);
                // Clamped to the last column: a saved position 7 on a 5-column grid becomes 4.
                s.Column.DisplayIndex = Math.Min(int.Parse(s.Value[1]), grid.Columns.Count - 1);
            }
        }

        public static void DataGridViewReset(DataGridView grid)
        {
            int defaultWidth = new DataGridViewTextBoxColumn().Width;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                column.Width = defaultWidth;
                // Display order returns to the order of the Columns collection.
                column.DisplayIndex = column.Index;
            }
        }
    }
}
