/*
 * Lists numeric class identifiers for Vault entity kinds, with N_A for unknown or not applicable.
 */
using Autodesk.Connectivity.WebServices;

namespace RaldeRio.VaultCommon
{
	public class Entity
	{
		public enum ClassIds
		{
			FLDR = 0,
			FILE = 1,
			ITEM = 2,
			CO = 3,
			LINK = 4,
			ITEMRDES = 5,
			FRMMSG = 6,
			CUSTENT = 7,
			/// <summary>
			/// unknown or not applicable
			/// </summary>
			N_A = 8
		}
		public Entity()
		{


		}


	}
}
