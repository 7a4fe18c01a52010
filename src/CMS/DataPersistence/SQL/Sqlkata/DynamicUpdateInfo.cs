/*
 * Pairs two column-name-to-value maps, Data and Origin, for one row.
 */
using System.Collections.Generic;

namespace CMS.DataPersistence.SQL.Sqlkata
{
    class DynamicUpdateInfo
    {
        public IDictionary<string, object> Data { get; set; }

        public IDictionary<string, object> Origin { get; set; }
    }


}
