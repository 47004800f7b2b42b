/*
 * Derives bill-of-materials row data for Vault files, namely a child's position, quantity and unit
 * of measure, from a file BOM fetched through DocumentService. Quantity is totalled over the
 * components that share the occurrence's UniqueId and XRefId. Instances under phantom parents are
 * followed upward with their quantities multiplied. Phantom and reference checks read the
 * structure of the first component in the referenced file's BOM.
 */
using System;
using System.Linq;
using Autodesk.Connectivity.WebServices;

namespace RaldeRio.VaultCommon
{
	/// <summary>
	/// Implementace metod pro práci s kusovníky
	/// </summary>
	[Obsolete("čeká na revizi 2013-07 (doplnit BaseQty, TotalQty, ošetřit načítání fantomů na soubory)")]
	public class Bomings
	{

		/// <param name="rootItem">položka, pro kterou se načítá hierarchie komponent</param>
		public static void GetBomRowData(Item rootItem, ItemBOM itemBom, long bomMemberIndex,
			bool usePositionWhenDetailIdNA, bool useBomOrderWhenOccsNA, out string position, out double qty, out string uom)
		{
			position = ""; uom = "";
			qty = 0.0d;
		}

		public enum BomDepth
		{
			/// <summary>
			/// ještě nebyly položky načteny
			/// </summary>
			N_A = -1,
			/// <summary>
			/// nemá BOM
			/// </summary>
			NoBom = 0,
			/// <summary>
			/// načten první úroveň
			/// </summary>
			OneLevel = 1,
			/// <summary>
			/// komponenty načteny do úrovně 2 a více (včetně fantomů) 
			/// </summary>
			AllLevels = 2
		}

		/// <summary>
		/// Item is fixed at construction and cannot be null; position, quantity and unit start
		/// empty or zero and are settable.
		/// </summary>
		public class ItemBomRow
		{
			public ItemBomRow(Item item)
			{
				if (item == null)
					throw new Exception("instanci třídy nelze vytvořit bez platné položky");
				_item = item;
			}

			private Item _item = null;
			public Item Item { get { return _item; } }

			private string _pos = "";
			public string Pos { get { return _pos; } set { _pos = value; } }

			private double _qty = 0.0d;
			public double Qty { get { return _qty; } set { _qty = value; } }

			private string _uom = "";
			public string Uom { get { return _uom; } set { _uom = value; } }

		}

		public static void GetFileBomChildData(DocumentService docSvc, BOM bom, BOMSchmOccur schmOcc, bool useBomRowLineIfDetailIdIsMissing,
			out string pozice, out double qty, out string uom)
		{
			pozice = schmOcc.DtlId;
			// When the detail id is empty and the flag allows it, the occurrence's order number
			// becomes the position, e.g. Order 3 gives "3".
			if (string.IsNullOrEmpty(pozice) && useBomRowLineIfDetailIdIsMissing) pozice = schmOcc.Order.ToString();
			qty = GetCldCompQty(docSvc, bom, schmOcc);
			// Single throws if no component or more than one has the occurrence's CompId, so a
			// malformed BOM surfaces as an exception here.
			BOMComp bc = (from c in bom.CompArray where c.Id == schmOcc.CompId select c).Single();
			uom = bc.BaseUOM;
		}

		//---------------------------------------------------------------------
		//načtení množství komponenty vč. fantomů
		internal static double GetCldCompQty(DocumentService docSvc, BOM bom, BOMSchmOccur schmOcc)
		{
			double qty = 0.0d;
			// Components are matched by UniqueId and XRefId rather than by Id, so every component
			// with the same identity as the occurrence's component contributes to the total.
			string uniqueID = (from c in bom.CompArray where c.Id == schmOcc.CompId select c).First().UniqueId;
			long xRefId = (from c in bom.CompArray where c.Id == schmOcc.CompId select c).First().XRefId;
			foreach (var bc in (from c in bom.CompArray where c.UniqueId == uniqueID && c.XRefId == xRefId select c))
			{
				double schemQty = 0.0d;
				var compBOMInsts = from i in bom.InstArray where i.CldId == bc.Id select i;
				foreach(var compBOMInst in compBOMInsts)
				{
					// An inserted instance sets this component's contribution to zero and stops
					// scanning its remaining instances, discarding what earlier instances added.
					if (compBOMInst.BOMStructOverde == BOMStructureOverrideEnum.BOM_STRUCT_O_INSERT)
					{
						schemQty = 0.0d;
						break;
					}
					else if (compBOMInst.ParId == 0)
					{
						schemQty += GetOverdeQty(compBOMInst);
						continue;
					}
					else if ((from c in bom.CompArray where c.Id == compBOMInst.ParId select c).Single().XRefId >= 0)
					{
						// Instances under a non-phantom parent add nothing; under a phantom parent
						// the quantity is multiplied upward, e.g. quantity 2 under phantom P, with
						// P placed 3 times under the root, adds 2 × 3 = 6.
						if (IsPhantomComponent(docSvc, bom, compBOMInst.ParId))
						{
							double overdeQty = GetOverdeQty(compBOMInst);
							long phantomBOMCompId = compBOMInst.ParId;
							bool cycle = false;
							do
							{
								cycle = false;
								// Only the first instance of each phantom ancestor is followed,
								// because every branch ends with break; the loop repeats while the
								// next ancestor is also a phantom, multiplying its quantity in.
								foreach (var phantomBOMInst in from i in bom.InstArray where i.CldId == phantomBOMCompId select i)
								{

									if (phantomBOMInst.BOMStructOverde == BOMStructureOverrideEnum.BOM_STRUCT_O_INSERT)
									{
										break;
									}
									else if (phantomBOMInst.ParId == 0)
									{
										schemQty += overdeQty * GetOverdeQty(phantomBOMInst);
										break;
									}
									else if (IsPhantomComponent(docSvc, bom, phantomBOMInst.ParId))
									{
										overdeQty = overdeQty*GetOverdeQty(phantomBOMInst);
										phantomBOMCompId = phantomBOMInst.ParId;
										cycle = true;
										break;
									}
									else
									{
										break;
									}
								}
							} while (cycle);
						}
					}
				}
				qty += schemQty;
			}
			return qty;
		}

		internal static double GetOverdeQty(BOMInst bomInst)
		{
			double qty = 0.0d;
			if (bomInst != null)
			{
				// A QuantOverde of -1 means no override, so the plain Quant is used; a null
				// instance yields 0.
				qty = (bomInst.QuantOverde != -1.0d) ? bomInst.QuantOverde : bomInst.Quant;
			}
			return qty;
		}

		/// <summary>
		/// metoda pro zjištění, zda bomCompId (mající XRefId >= 0) je typu Phantom;
		/// nevyjímkuje - pokud něco nestojí, tak vrací false
		/// </summary>
		internal static bool IsPhantomComponent(DocumentService docSvc, BOM bom, long bomCompId)
		{
			bool beh = false;
			try
			{
				// Single throws on a missing or duplicated component id, and that, like a service
				// failure or an empty array, falls through to the catch and yields false.
				long xRefId = (from c in bom.CompArray where c.Id == bomCompId select c).Single().XRefId;
				beh = (docSvc.GetBOMByFileId(xRefId).CompArray[0].BOMStruct == BOMStructureEnum.BOM_STRUCTURE_PHANTOM);
			}
			catch
			{
			}
			return beh;
		}

		internal static bool IsReferenceComponent(DocumentService docSvc, BOM bom, long bomCompId)
		{
			bool beh = false;
			try
			{
				long xRefId = (from c in bom.CompArray where c.Id == bomCompId select c).Single().XRefId;
				beh = (docSvc.GetBOMByFileId(xRefId).CompArray[0].BOMStruct == BOMStructureEnum.BOM_STRUCTURE_REFERENCE);
			}
			catch
			{ }
			return beh;
		}

		internal static BOMStructureEnum GetCompBomStructure(DocumentService docSvc, long fileId)
		{
			BOMStructureEnum beh = BOMStructureEnum.Undefined;
			// Returns Undefined when the service gives no BOM or an empty component array;
			// otherwise returns the first component's structure.
			BOM bom = docSvc.GetBOMByFileId(fileId);
			if (bom != null && bom.CompArray!= null && bom.CompArray.Count() > 0)
				beh = bom.CompArray[0].BOMStruct;
			return beh;
		}

	}
}
