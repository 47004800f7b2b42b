/*
 * Checks that FileBOMRetriever turns a file's bill of materials into one row per part file, and
 * that the Bomings helpers resolve position, quantity and unit for one child. FileWithBom stores a
 * BOM with the single scheme id 1 for a new file. Top builds the root component of a file's own
 * BOM, Cld a child that points to another file by XRefId, and Occ a scheme occurrence with order
 * and detail id. The tests combine phantom, reference and override cases, and the expected numbers
 * trace the quantities through them.
 */
using System.Linq;
using Autodesk.Connectivity.WebServices;
using RaldeRio.VaultCommon;
using Xunit;

namespace Tests.VaultCommon
{
    public class BomTests : VaultTest
    {
        /// <summary>
        /// Id 0 marks the root component, and BaseQty later multiplies that part's total quantity.
        /// </summary>
        private static BOMComp Top(string uid, BOMStructureEnum s, double baseQty = 1) => new BOMComp { Id = 0, UniqueId = uid, BOMStruct = s, BaseQty = baseQty };
        /// <summary>
        /// A child with the default structure, so whether it counts is decided by the root
        /// structure of the linked file's own BOM.
        /// </summary>
        private static BOMComp Cld(long id, string uid, File file) =>
            new BOMComp { Id = id, UniqueId = uid, XRefId = file.Id, XRefTyp = XRefTypeEnum.kXRefTypeKDesignsInDVaultAndOnlyUsedByThisDesign, BOMStruct = BOMStructureEnum.kDefaultBOMStructure };
        /// <summary>
        /// SchmId 1 matches the only scheme that FileWithBom creates.
        /// </summary>
        private static BOMSchmOccur Occ(long compId, int order, string dtlId = null) => new BOMSchmOccur { SchmId = 1, CompId = compId, Order = order, DtlId = dtlId };

        private File FileWithBom(string name, params BOMComp[] comps)
        {
            File f = Vlt.AddFile(V, "$/Bom", name);
            V.FileBOMs[f.Id] = new BOM { CompArray = comps, SchmArray = new[] { new BOMSchm { Id = 1 } } };
            return f;
        }

        [Fact]
        public void FileBOMRows_PhantomsMultipliedAndSummed_ReferencesLeftOut()
        {
            File a = FileWithBom("a.ipt", Top("A", BOMStructureEnum.kNormalBOMStructure, 2.5)), b = FileWithBom("b.ipt", Top("B", BOMStructureEnum.kNormalBOMStructure)),
                r = FileWithBom("r.ipt", Top("R", BOMStructureEnum.kReferenceBOMStructure)), c = FileWithBom("c.ipt", Top("C", BOMStructureEnum.kNormalBOMStructure)),
                d = FileWithBom("d.ipt", Top("D", BOMStructureEnum.kNormalBOMStructure));
            // Phantom assembly p holds b twice and a once; p gets no row, and its children are
            // multiplied by p's own quantity.
            File p = FileWithBom("p.iam", Top("P", BOMStructureEnum.kPhantomBOMStructure), Cld(1, "P/B", b), Cld(2, "P/A", a));
            BOM pBom = V.FileBOMs[p.Id];
            pBom.InstArray = new[] { new BOMInst { CldId = 1, Quant = 2 }, new BOMInst { CldId = 2, Quant = 1 } };
            pBom.SchmOccArray = new[] { Occ(1, 1), Occ(2, 2) };

            File t = FileWithBom("t.iam", Top("T", BOMStructureEnum.kNormalBOMStructure), Cld(1, "T/A", a), Cld(2, "T/P", p), Cld(3, "T/R", r), Cld(4, "T/C", c), Cld(5, "T/D", d),
                new BOMComp { Id = 6, UniqueId = "T/Q", BOMStruct = BOMStructureEnum.kPhantomBOMStructure });
            BOM tBom = V.FileBOMs[t.Id];
            // c has Quant 4 overridden to 7, d carries a reference override, and phantom component
            // 6 has no file but holds one a (ParId 6) and is used four times.
            tBom.InstArray = new[] { new BOMInst { CldId = 1, Quant = 2 }, new BOMInst { CldId = 2, Quant = 3 }, new BOMInst { CldId = 3, Quant = 1 },
                new BOMInst { CldId = 4, Quant = 4, QuantOverde = 7 }, new BOMInst { CldId = 5, Quant = 1, BOMStructOverde = BOMStructureOverrideEnum.kReferenceBOMStructureOverride },
                new BOMInst { ParId = 6, CldId = 1, Quant = 1 }, new BOMInst { CldId = 6, Quant = 4 } };
            // Only a's occurrence carries detail id 10, which the first row reports.
            tBom.SchmOccArray = new[] { Occ(1, 1, "10"), Occ(2, 2), Occ(3, 3), Occ(4, 4, "40"), Occ(5, 5) };
            tBom.PropArray = new[] { new BOMProp { Id = 9, DispName = "Material" } };
            tBom.CompAttrArray = new[] { new BOMCompAttr { CompId = 1, AttrId = 9, Val = "Steel" } };

            var rows = new FileBOMRetriever(Vlt.SignIn(Srv)).GetFileBOMRows(t.Id).ToList();

            // Rows follow scheme order: r drops out as a reference, phantoms p and 6 give no rows
            // of their own, and d stays with zero quantity.
            Assert.Equal(new[] { a.Id, b.Id, c.Id, d.Id }, rows.Select(x => x.FileId));
            // a: 2 direct + 1 × 4 through component 6 + 1 × 3 through p = 9; b: 2 × 3 = 6; c keeps
            // Quant 4; d gets 0.
            Assert.Equal(new[] { 2 + 1 * 4 + 1 * 3, 2 * 3, 4, 0 }, rows.Select(x => x.Quant));
            // TotalQty adds base quantity and overrides: a is (2 + 4) × 2.5 + 2.5 × 3 = 22.5, b is
            // 6, c is the override 7 and d is 0.
            Assert.Equal(new[] { (2 + 4) * 2.5 + 2.5 * 3, 2 * 3, 7, 0 }, rows.Select(x => x.TotalQty));
            Assert.Equal("10", rows[0].DtlId);
            // Attribute values are keyed by the property's display name.
            Assert.Equal("Steel", rows[0].CompAttrs["Material"]);
            // A file whose root is a reference yields no rows.
            Assert.Empty(new FileBOMRetriever(Vlt.SignIn(Srv)).GetFileBOMRows(r.Id));
        }

        [Fact]
        public void BomChildData_QuantityThroughPhantomAndInsertOverride()
        {
            // ph's root is phantom, so quantities through component 2 are multiplied by its
            // instance count of 3.
            File ph = FileWithBom("ph.iam", new BOMComp { BOMStruct = BOMStructureEnum.BOM_STRUCTURE_PHANTOM }), x = FileWithBom("x.ipt", Top("X", BOMStructureEnum.kNormalBOMStructure));
            var bom = new BOM
            {
                CompArray = new[] { Top("T", BOMStructureEnum.kNormalBOMStructure), new BOMComp { Id = 2, UniqueId = "Ph", XRefId = ph.Id },
                    new BOMComp { Id = 3, UniqueId = "X", XRefId = x.Id, BaseUOM = "ks" }, new BOMComp { Id = 4, UniqueId = "Y", XRefId = x.Id, BaseUOM = "m" },
                    new BOMComp { Id = 5, UniqueId = "Z", XRefId = x.Id } },
                InstArray = new[] { new BOMInst { ParId = 0, CldId = 2, Quant = 3 }, new BOMInst { CldId = 3, Quant = 1 }, new BOMInst { ParId = 2, CldId = 3, Quant = 2 },
                    new BOMInst { CldId = 4, Quant = 1, BOMStructOverde = BOMStructureOverrideEnum.BOM_STRUCT_O_INSERT }, new BOMInst { CldId = 5, Quant = 4, QuantOverde = 2.5 } }
            };
            var docSvc = Vlt.SignIn(Srv).WebServiceManager.DocumentService;

#pragma warning disable CS0618
            // X: 1 direct + 2 × 3 through the phantom = 7; with an empty DtlId, the order 7
            // becomes the position.
            Bomings.GetFileBomChildData(docSvc, bom, Occ(3, 7, ""), true, out string pos, out double qty, out string uom);
            Assert.Equal(new object[] { "7", 1 + 6.0, "ks" }, new object[] { pos, qty, uom });
            // The insert override with false gives an empty position and zero quantity, while the
            // unit still comes from BaseUOM.
            Bomings.GetFileBomChildData(docSvc, bom, Occ(4, 8, ""), false, out pos, out qty, out uom);
            Assert.Equal(new object[] { "", 0.0, "m" }, new object[] { pos, qty, uom });
            // A non-empty DtlId 5 is used as the position, and QuantOverde 2.5 replaces Quant 4.
            Bomings.GetFileBomChildData(docSvc, bom, Occ(5, 9, "5"), true, out pos, out qty, out uom);
            Assert.Equal(new object[] { "5", 2.5 }, new object[] { pos, qty });
            Assert.Equal(BOMStructureEnum.kPhantomBOMStructure, Bomings.GetCompBomStructure(docSvc, ph.Id));
            // Component 2 is phantom, not reference.
            Assert.False(Bomings.IsReferenceComponent(docSvc, bom, 2));
#pragma warning restore CS0618
        }
    }
}
