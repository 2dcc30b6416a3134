using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.Support.Strings;

namespace TorleVio.Framework.LLBLGen.Helpers.Predicates
{
    public class FullTextPredicateHelper
    {
        /// <summary>
        /// Returns null, not an empty expression, when the search value is exactly empty; a null
        /// value is not treated as empty.
        /// </summary>
        public static IPredicateExpression BuildFullTextPredicate(string fullTextSearchValue, IList<StringParameterMap> mappingCollection, IList<IEntityFieldCore> columnsToFilter)
        {
            if (fullTextSearchValue == string.Empty)
            {
                //No full text search value entered.
                return null;
            }

            PredicateExpression subExpression = new PredicateExpression();
            string strippedValue = string.Empty;

            //Any fields that end with * will be built and included in the predicate for searching.
            StringParametersHelper.BuildPredicatesForParametersFromSearchText(
                fullTextSearchValue, subExpression, ref  strippedValue, mappingCollection);

            // When only parameter tokens were given, the result holds just those predicates with
            // no full-text search.
            if (strippedValue != string.Empty)
            {
                //There is an actual full text search value in the search field          
                subExpression.AddWithAnd(GenerateFullTextPredicate(strippedValue, columnsToFilter));
            }

            return subExpression;
        }

        /// <summary>
        /// Shortcut that takes the parameter maps and searched columns from the full-text object.
        /// </summary>
        public static IPredicateExpression BuildFullTextPredicate(string fullTextSearchValue,
            IFullTextObject fullTextObject)
        {
            return BuildFullTextPredicate(fullTextSearchValue, fullTextObject.Perameters, fullTextObject.FullTextFieldsToIncludeInAutoQuery);
        }

        internal static IPredicateExpression GenerateFullTextPredicate(string searchText, IList<IEntityFieldCore> columnsToFilter)
        {
            // TrimEnd with an empty array trims whitespace; a trailing * is appended only when
            // nothing was trimmed and the text does not already end in *.
            int origLen = searchText.Length;
            searchText = searchText.TrimEnd(new char[] { });
            // Example: "foo bar" becomes "foo bar*", so only the last word is searched as a
            // prefix; "foo bar " stays without a wildcard.
            if (origLen == searchText.Length && Substring.Right(searchText, 1) != "*")
                searchText += "*";

            PredicateExpression wherePred = new PredicateExpression();
            // Each space-separated word becomes its own Contains predicate, and all are ANDed, so
            // every word must match.
            var searchArgs = searchText.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);


            for (int i = 0; i <= searchArgs.Length - 1; i++)
            {
                // Every word is quoted: the full-text syntax needs it for prefix terms (bar* becomes
                // "bar*"), and a word such as and, or, not or near is then searched for, not read
                // as an operator. A double quote inside a word is doubled.
                string searchSyntax = string.Format("\"{0}\"", searchArgs[i].Replace("\"", "\"\""));
                wherePred.AddWithAnd(new FieldFullTextSearchPredicate(columnsToFilter.ToArray(), FullTextSearchOperator.Contains, searchSyntax));
            }
            return wherePred;
        }
    }
}
