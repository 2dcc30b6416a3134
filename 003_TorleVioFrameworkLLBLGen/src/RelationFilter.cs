/*
 * Keeps a list of relations and reads it as a whitelist or a blacklist according to FilterType,
 * which defaults to Whitelist. Relations are matched by equivalence through LLBLGenCommon helpers,
 * not by reference. AllowRelation and DenyRelation turn an intent into an add or a remove on the
 * list depending on the mode, so callers state what they want without handling the mode.
 */
using System.Collections.Generic;


using SD.LLBLGen.Pro.ORMSupportClasses;


namespace TorleVio.Framework.LLBLGen
{
    public class RelationFilter
    {
        /// <summary>
        /// This is a public writable field, and changing it inverts what the existing list means.
        /// For example, a list holding relation R allows R as a Whitelist but denies it as a
        /// Blacklist.
        /// </summary>
        public LLBLGenCommon.FilterListType FilterType;


        public RelationFilter()
        {
            NewCommon(LLBLGenCommon.FilterListType.Whitelist);
        }
        public RelationFilter(LLBLGenCommon.FilterListType myFilterType)
        {
            NewCommon(myFilterType);
        }

        private void NewCommon(LLBLGenCommon.FilterListType myFilterType)
        {
            this.FilterType = myFilterType;
        }

        /// <summary>
        /// Relations exposes this list directly, so adding through it skips the duplicate check in
        /// AllowDenyCommon.
        /// </summary>
        private List<IEntityRelation> myRelations = new List<IEntityRelation>();
        public IList<IEntityRelation> Relations
        {
            get { return this.myRelations; }
        }

        public bool ContainsEquivalent(IEntityRelation myRelation)
        {
            return LLBLGenCommon.ContainsEquivalentRelation(myRelation, this.myRelations);
        }

        public IEntityRelation GetEquivalentRelation(IEntityRelation myRelation)
        {
            return LLBLGenCommon.GetEquivalentRelation(myRelation, this.myRelations);
        }


        public bool isRelationAllowed(IEntityRelation myRelation)
        {
            switch (FilterType)
            {
                case LLBLGenCommon.FilterListType.Blacklist:
                    return !this.ContainsEquivalent(myRelation);
                case LLBLGenCommon.FilterListType.Whitelist:
                    return this.ContainsEquivalent(myRelation);

                // Any FilterType value other than the two handled denies every relation.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Moves a relation to the 'allowed' list
        /// </summary>
        /// <param name="myRelation"></param>
        public void AllowRelation(IEntityRelation myRelation)
        {
            // In a mode other than Blacklist or Whitelist, the call changes nothing.
            switch (FilterType)
            {
                case LLBLGenCommon.FilterListType.Blacklist :
                    AllowDenyCommon(myRelation, LLBLGenCommon.SimpleAddRemoveType.Remove);
                    break;
                case LLBLGenCommon.FilterListType.Whitelist:
                    AllowDenyCommon(myRelation, LLBLGenCommon.SimpleAddRemoveType.Add);
                    break;
            }
        }

        public void DenyRelation(IEntityRelation myRelation)
        {
            switch (FilterType)
            {
                case LLBLGenCommon.FilterListType.Blacklist:
                    AllowDenyCommon(myRelation, LLBLGenCommon.SimpleAddRemoveType.Add);
                    break;
                case LLBLGenCommon.FilterListType.Whitelist:
                    AllowDenyCommon(myRelation, LLBLGenCommon.SimpleAddRemoveType.Remove);
                    break;
            }
        }

        /// <summary>
        /// Add skips a relation already present by equivalence, which keeps the list free of
        /// duplicates. Remove deletes the stored equivalent rather than the passed instance,
        /// because the two may be different objects.
        /// </summary>
        private void AllowDenyCommon(IEntityRelation myRelation, LLBLGenCommon.SimpleAddRemoveType myAddRemove)
        {

            switch(myAddRemove)
            {
                case LLBLGenCommon.SimpleAddRemoveType.Add:
                    if (!this.ContainsEquivalent(myRelation))
                        this.Relations.Add(myRelation);
                    break;
                case LLBLGenCommon.SimpleAddRemoveType.Remove:
                    if (this.ContainsEquivalent(myRelation))
                        this.Relations.Remove(this.GetEquivalentRelation(myRelation));
                    break;
            }
        }
    }
}
