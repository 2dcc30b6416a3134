/*
 * Holds a view's filter and sorter. Both are created at construction, so callers can add
 * predicates and sort clauses without checking for null.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen
{
    public class ViewFilterArgs
    {
        private IPredicateExpression _PredicateExpression = new PredicateExpression();

        public ViewFilterArgs()
        {
            // make sure sorter is available.
            Sorter = new SortExpression();
        }

        public SortExpression Sorter { get; private set; }
        /// <summary>
        /// Virtual, so subclasses can supply a different predicate expression.
        /// </summary>
        public virtual IPredicateExpression PredicateExpression { get { return _PredicateExpression; } }
    }
}
