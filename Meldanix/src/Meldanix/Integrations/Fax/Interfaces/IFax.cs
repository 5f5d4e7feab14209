using System;
using System.Collections.Generic;
using System.IO;

namespace Meldanix.Integrations.Fax.Interfaces
{
    /// <summary>
    /// Defines a single fax held by a fax server.
    /// </summary>
    public interface IFax : IDisposable
    {
        /// <summary>
        /// Gets the handle that identifies this fax on its server.
        /// </summary>
        object Handle { get; }
        /// <summary>
        /// Gets the attachments of this fax.
        /// </summary>
        List<Stream> Attachments { get; }
        /// <summary>
        /// Gets the XML description of this fax.
        /// </summary>
        string XML { get; }
        /// <summary>
        /// Marks this fax on its server.
        /// </summary>
        void Mark();
        /// <summary>
        /// Gets the value of the named fax property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The property value.</returns>
        string GetPropertyValue(string propertyName);
        /// <summary>
        /// Gets the date of this fax.
        /// </summary>
        DateTime Date { get; }
        /// <summary>
        /// Gets the status of this fax.
        /// </summary>
        int Status { get; }
    }
}
