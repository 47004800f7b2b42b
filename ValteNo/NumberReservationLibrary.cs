/*
 * Wraps a Vault connection to read the activated numbering schemes and to generate file numbers
 * from one of them. Every call goes through the stored Connection property, so it must hold a live
 * connection before any call is made.
 */
using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework;

namespace ValteNo
{
    class NumberReservationLibrary
    {
     
        private Connection connection;
        private List<string> _numbers = new List<string>();

        public NumberReservationLibrary(Connection connection)
        {
            Connection = connection;
        }

        internal Autodesk.Connectivity.WebServices.NumSchm[] GetNumberScheme()
        {
            return Connection.WebServiceManager.DocumentService.GetNumberingSchemesByType(Autodesk.Connectivity.WebServices.NumSchmType.Activated);
        }

        /// <summary>
        /// Calls the server once for each number requested, each time with the same scheme and
        /// field inputs; a count of zero or less returns an empty list.
        /// </summary>
        internal List<string> GenerateNumber(long schmID, string[] fieldInputs, int numberForReservation)
        {
            List<String> list = new List<string>();
            for (int i = 0; i < numberForReservation; i++)
            {
                list.Add(Connection.WebServiceManager.DocumentService.GenerateFileNumber(schmID, fieldInputs));
            }
            return list;
        }

        internal long GetSchmID(NumSchm numSchm)
        {
            return numSchm.SchmID;
        }

        /// <summary>
        /// The constructor and all methods read the connection through this property.
        /// </summary>
        internal Connection Connection { get => connection; set => connection = value; }
    }
}
