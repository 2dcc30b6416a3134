using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using SD.LLBLGen.Pro.ORMSupportClasses;

namespace TorleVio.Framework.LLBLGen.Helpers.Predicates
{
    public static class StringParametersHelper
    {
        /// <summary>
        /// Every "[...]" segment is stripped from outputString and returned as a match. For
        /// example, "abc [x=1]" gives "abc " and the match "[x=1]".
        /// </summary>
        public static MatchCollection ExtractParametersFromString(String inputString, ref String outputString)
        {
            // match square brackets 
            string myRegex = @"\[[^\]]+\]";

            outputString = Regex.Replace(inputString, myRegex, "");

            return Regex.Matches(inputString, myRegex);
        }
        public static Boolean DoesStringMatchParameter(String parameterRawText, String parameterName)
        {
            // Case-insensitive. The name must directly follow "[" and be followed by =, >, < or <>
            // and then a digit, so "[X=5]" matches "x". The name goes into the pattern unescaped.
            return Regex.IsMatch(parameterRawText.ToLower() , String.Format("\\[{0}(\\=|\\>|\\<|\\<\\>)[0-9]", parameterName.ToLower()));

        }
        public static Object ExtractParameterValue(String parameterRawText)
        {
            // The digits after the operator are read. For example, "[x=12]" gives 12.
            return Convert.ToInt32(Regex.Match(parameterRawText, @"(?<=[=<>])[0-9]+").Value);
        }
        public static ComparisonOperator ConvertRawToOperator(String rawString)
        {
            String operatorValue = Regex.Match(rawString, @"\<\>|\=|\<|\>").Value;

            return ConvertToOperator(operatorValue);
        }

        
        public static ComparisonOperator ConvertToOperator(String operatorValue)
        {                    

            var comparisonOperator = ComparisonOperator.None;

            switch (operatorValue)
            {
                case "=":
                    comparisonOperator = ComparisonOperator.Equal;
                    break;
                case "<":
                    comparisonOperator = ComparisonOperator.LesserThan;
                    break;
                case ">":
                    comparisonOperator = ComparisonOperator.GreaterThan;
                    break;
                case "<>":
                    comparisonOperator = ComparisonOperator.NotEqual;
                    break;
                default:
                    throw new Exception(String.Format("Operator '{0}' is not supported", operatorValue));
            }

            return comparisonOperator;

        }

        /// <summary>
        /// Extracts the bracketed parameters (such as "[x=1]") from the search text, adds a predicate to the given
        /// PredicateExpression for each parameter that matches one of the maps, and gives back the search text
        /// with the parameters removed.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="pe"></param>
        /// <param name="outputSearchText"></param>
        /// <param name="listOfMaps"></param>
        internal static void BuildPredicatesForParametersFromSearchText(String searchText, PredicateExpression pe, ref String outputSearchText, IList<StringParameterMap> listOfMaps)           
        {
            // split all the parameters off of the string    
        
            // Pass 1 split off custom params
            MatchCollection parameterMatches = ExtractParametersFromString(searchText, ref outputSearchText);

            // Every map is tested against every parameter. Parameters that match no map are
            // dropped without any predicate, and all predicates are joined with AND.
            foreach (Match matchText in parameterMatches)
            {
                foreach (StringParameterMap curMap in listOfMaps)
                {
                    BuildPredicateForParameter(pe, matchText.Value, curMap);
                }
            }
        }

        internal static void BuildPredicateForParameter(PredicateExpression pe, String parameterRawText, StringParameterMap map)
        {
            if (DoesStringMatchParameter(parameterRawText, map.ParameterName))
            {
                Object thisValue = ExtractParameterValue(parameterRawText);
                ComparisonOperator thisOperator = ConvertRawToOperator(parameterRawText);

                pe.AddWithAnd(new FieldCompareValuePredicate(map.EntityField, null, thisOperator, thisValue, string.Empty, false));
            }
        }   
    }
}
