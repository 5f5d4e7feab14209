using Meldanix.Integrations.Fax.Interfaces;
using RFCOMAPILib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Meldanix.Integrations.Fax.Adapter
{
    /// <summary>
    /// One fax of the server's COM interface.
    /// </summary>
    internal class ComFax : IFax
    {
        private ReceivedFax _fax = null;

        internal ComFax(ReceivedFax fax)
        {
            this._fax = fax;
        }

        public object Handle
        {
            get { return this._fax.Handle; }
        }

        public DateTime Date
        {
            get { return this._fax.Date; }
        }

        public int Status
        {
            get { return this._fax.Status; }
        }

        public string XML
        {
            get { return this._fax.XML; }
        }

        /// <summary>
        /// Gets the fax image as one TIFF stream.
        /// </summary>
        public List<Stream> Attachments
        {
            get { return new List<Stream> { new MemoryStream(this._fax.Image) }; }
        }

        public string GetPropertyValue(string propertyName)
        {
            return this._fax.GetField(propertyName);
        }

        /// <summary>
        /// Records on the server that this fax was imported, so later polls skip it.
        /// </summary>
        public void Mark()
        {
            this._fax.Imported = BoolType.True;
        }

        public void Dispose()
        {
            ComFax.Release(this._fax);
            this._fax = null;
        }

        internal static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
