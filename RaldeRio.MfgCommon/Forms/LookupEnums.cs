namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// Nastavení pravidel pro sestavení filtru
    /// </summary>
    public enum LookupFilterSyntax
    {
        /// <summary>
        /// Chooses whether the filter is built as a DataView RowFilter expression or as an SQL
        /// WHERE clause.
        /// </summary>
        RowFilter, WhereClause
    }

    /// <summary>
    /// Filter
    /// </summary>
    public enum LookupFilterControl
    {
        Filter2nd, FilterBase
    }

    public enum LookupFilterTypes
    {
        Text, Number, Bool, Date, Other
    }
        /// <summary>
        /// Zástupné znaky lze definovat před, za nebo oboustranně kol vyhledávaného textu
        /// </summary>
        public enum Wildcards
    {
        /// <summary>
        /// Where wildcards are placed around the searched text: none, both sides, before only, or
        /// after only.
        /// </summary>
        No, BeforeAndAfter, BeforeOnly, AfterOnly
    }
}
