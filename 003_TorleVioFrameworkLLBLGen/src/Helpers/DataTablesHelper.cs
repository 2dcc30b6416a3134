using System;
using System.Linq;
using System.Data;

namespace TorleVio.Framework.LLBLGen.Helpers
{
    public class DataTablesHelper
    {
        /// <summary>
        /// Returns a copy that has the source table's columns and at most maxNumberOfMatches rows
        /// matching the DataTable.Select filter. The source table is not changed.
        /// </summary>
        public static DataTable returnMatches(string filter, DataTable tableToFilter, int maxNumberOfMatches)
        {
            /*This function takes any datatable and returns at most the number of rows specified.  So you can use 
             * it for other things too, like autocomplete.  
             */



            //Set up a new blank datatable...I need a to clone here because you from what I understand,
            //you can't just "Add" a row to a datatable without first defining columns.  Clone makes a new 
            //structure to spec then we winnow out the result set to the specified matches:
            DataTable tableForDashboardUse = tableToFilter.Clone();
                         
            // Apply filter and get matches
            DataRow[] foundRows = tableToFilter.Select(filter);

            // The loop reads foundRows[0] before it checks its bound, so it must not start when
            // there are no matches.
            if (foundRows.Length != 0)
            {
                // copy rows
                for (Int32 i = 0; i <= maxNumberOfMatches - 1; i++)
                {

                    tableForDashboardUse.ImportRow(foundRows[i]);

                    // Stops at the last match. For example, 3 matches with a maximum of 10 gives 3
                    // rows.
                    if (i == foundRows.Length - 1) break;
                }
            }

            return tableForDashboardUse;
        }

    }
}
