/*
 * Finds, creates and reserves Vault change orders through the ChangeOrderService reached via the
 * VaultManager connection. The default routing is looked up lazily from the default workflow and
 * reused for new change orders. EditableEcoAvailable either uses an existing unlocked change order
 * or creates one. It then retries obtaining an editable copy for up to 60 seconds and reports
 * failure through its message rather than throwing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using System.Threading;

namespace RaldeRio.VaultCommon
{
	/// <summary>
	/// třída pro administraci ECO
	/// </summary>
	public class EcoMaster
	{

		public EcoMaster(VaultManager vaultManager)
		{
			_vltMgr = vaultManager;
		}

		private VaultManager _vltMgr = null;
		public VaultManager VaultMgr { get { return _vltMgr; } }

		private Routing _defaultRouting = null;
		public Routing DefaultRouting
		{
			get
			{
				// The routing is cached only once found; if the default workflow has no default
				// routing, null is returned and the lookup repeats on the next access.
				if (_defaultRouting == null)
				{
					Workflow wf = _vltMgr.VltCn.WebServiceManager.ChangeOrderService.GetDefaultWorkflow();
					_defaultRouting = _vltMgr.VltCn.WebServiceManager.ChangeOrderService.GetRoutingsByWorkflowId(wf.Id).FirstOrDefault(r => r.IsDflt == true);
				}
				return _defaultRouting;
			}
		}

		public bool EcoExists(string ecoNumber, out ChangeOrder eco)
		{
			eco = null;
			try
			{
				// Any exception from the lookup leaves eco null, so the change order reads as not
				// existing.
				eco = VaultMgr.VltCn.WebServiceManager.ChangeOrderService.GetChangeOrderByNumber(ecoNumber);
			}
			catch { }
			return (null == eco) ? false : true;
		}
		public bool EcoExists(string ecoNumber)
		{
			ChangeOrder co = null;
			return EcoExists(ecoNumber, out co);
		}

		/// <summary>
		/// metoda pro závěrečnou kontrolu dostupnosti ChangeOrder editu
		/// </summary>
		/// <param name="ecoNumber">číslo ECO</param>
		/// <param name="editableEco">editovatelný ChangeOrder objekt</param>
		/// <param name="ecoCreated">informuje, že ECO objekt byl vytvořen</param>
		/// <param name="msg">popis chyby</param>
		/// <returns>příznak, zda je možné ECO editovat a případný popis chyby</returns>
		public bool EditableEcoAvailable(string ecoNumber, out ChangeOrder editableEco, out bool ecoCreated, out string msg)
		{
			// průběhový popis
			string stage = "Init";
			//příznak úspěchu metody
			bool ret = true;
			ChangeOrder eco = null;
			editableEco = null;
			ecoCreated = false;
			msg = "";
			try
			{
				eco = null;
				// pokud existuje ECO cíl, stoupneme k němu ...
				if (this.EcoExists(ecoNumber, out eco))
				{
					stage = string.Format("rezervace ECO [{0}] pro editaci I", eco.Num);
					if (eco.Locked == true) throw new Exception(string.Format("ECO [{0}] uzamčen/nelze rezervovat", ecoNumber));
				}
				else
				{
					//... nebo vytvoříme
					stage = "vytvoření nového ECO";
					eco = VaultMgr.VltCn.WebServiceManager.ChangeOrderService.AddChangeOrder(DefaultRouting.Id, ecoNumber, "", "", System.DateTime.Now, null, null, null, null, null, null, null);
					ecoCreated = true;
				}

				stage = string.Format("rezervace ECO [{0}] pro editaci II", eco.Num);

				string ex = "N/A";
				int timeout = 60;
				DateTime now = System.DateTime.Now;
				// Each failed EditChangeOrder records its message and waits one second, so about
				// 60 attempts fit in the limit; the last error is reported if none succeeds.
				while ((System.DateTime.Now - now).TotalSeconds < timeout)
				{
					try
					{
						editableEco = VaultMgr.VltCn.WebServiceManager.ChangeOrderService.EditChangeOrder(eco.Id);
						break;
					}
					catch (Exception e) { ex = e.Message;}
					System.Threading.Thread.Sleep(1000);
				}
				if (editableEco == null) 
				{
					ret = false;
					msg = string.Format("časový limit ({0} sekund) pro získání editovatelného ECO [{1}] vypršel (chyba: {2})", timeout, eco.Num, ex);
				}

			}
			catch (Exception e)
			{
				// A locked change order or a failed creation ends here, with the stage showing
				// which step failed and any restriction codes appended.
				ret = false;
				msg = string.Format("EditableEcoAvailable, (stage: {0}): {1}", stage, e.Message);
				msg += AdmsGadgets.GetRestrictionCodesString(e);
			}
			return ret;
		}

	}
}
