using System.Collections.Generic;
using System.Linq;

using AWC = Autodesk.Connectivity.WebServices;

namespace RaldeRio.VaultCommon
{
    /// <summary>
    /// One first-level BOM row of a file, as FileBOMRetriever builds it.
    /// </summary>
    public class FileBOMRow
    {
        public FileBOMRow(long fileId, AWC.BOMComp bomComp)
        {
            FileId = fileId;
            BOMComp = bomComp;
        }

        public long FileId { get; private set; }
        public AWC.BOMComp BOMComp { get; private set; }
        public string DtlId { get; set; }
        public int Order { get; set; }
        public int Quant { get; set; }
        public double TotalQty { get; set; }

        /// <summary>
        /// The component's attribute values, keyed by property display name.
        /// </summary>
        public Dictionary<string, string> CompAttrs { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Reads the attribute values the BOM holds for the component into CompAttrs.
        /// </summary>
        public void PopulateBOMCompAttrs(long compId, AWC.BOM bom)
        {
            if (bom.CompAttrArray == null) return;
            foreach (AWC.BOMCompAttr attr in bom.CompAttrArray.Where(a => a.CompId == compId))
            {
                AWC.BOMProp prop = bom.PropArray.First(p => p.Id == attr.AttrId);
                CompAttrs[prop.DispName] = attr.Val;
            }
        }
    }
}
