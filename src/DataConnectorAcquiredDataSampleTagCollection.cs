/*
 * Holds the string key/value tags of an acquired sample as a read-only list. Each instance takes a
 * snapshot of its input, and one shared empty instance serves samples that are created without
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FendaVia.Em2s {
    /// <summary>
    /// Collection of tags of an acquired <see cref="DataConnectorAcquiredDataSample"/>.
    /// </summary>
    public sealed class DataConnectorAcquiredDataSampleTagCollection : ReadOnlyCollection<KeyValuePair<String, String>> {
        #region Constructors
        /// <summary>
        /// ToArray copies the sequence once, so later changes to the caller's enumerable do not
        /// show through.
        /// </summary>
        internal DataConnectorAcquiredDataSampleTagCollection(IEnumerable<KeyValuePair<String, String>> tags) : base(tags.ToArray()) { }
        #endregion

        #region Fields
        private static readonly DataConnectorAcquiredDataSampleTagCollection empty = new DataConnectorAcquiredDataSampleTagCollection(Enumerable.Empty<KeyValuePair<String, String>>());
        #endregion

        #region Properties
        internal static DataConnectorAcquiredDataSampleTagCollection Empty => empty;
        #endregion
    }
}
