/*
 * Two read-only event-argument classes for lookup events. One carries a picked row as a
 * column-name-to-value dictionary, with the column and mouse button involved. The other carries
 * the double-clicked filter and its control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// vybraný řádek lookupu (klik, dvojklik, Enter)
    /// </summary>
    public class LookupPickEventArgs : EventArgs
    {
        public LookupPickEventArgs(Dictionary<string, object> row, string columnName, MouseButtons button)
        {
            // Keeps the caller's dictionary itself, so later changes to that dictionary show
            // through Row.
            Row = row;
            ColumnName = columnName;
            Button = button;
        }

        public Dictionary<string, object> Row { get; }
        public string ColumnName { get; }
        public MouseButtons Button { get; }
    }

    /// <summary>
    /// dvojklik do filtru lookupu
    /// </summary>
    public class LookupFilterDoubleClickEventArgs : EventArgs
    {
        public LookupFilterDoubleClickEventArgs(LookupFilter filter, LookupFilterControl control)
        {
            Filter = filter;
            Control = control;
        }

        public LookupFilter Filter { get; }
        public LookupFilterControl Control { get; }
    }
}
