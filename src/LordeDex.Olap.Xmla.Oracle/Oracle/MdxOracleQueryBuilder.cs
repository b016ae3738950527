/*
 * Builds the MDX query text from column, row and slicer axes. An axis that has its own filter is
 * first rebuilt from MdxOracleSet sets so children collections can be narrowed. Slicer filters
 * with one element go straight into WHERE, while filters with several elements are turned into
 * calculated members: a MEMBER ... AS 'Aggregate(...)' definition in WITH and the same name in
 * WHERE. Both passes walk FiltersFilter in the same order and advance their index only when a name
 * is produced, so the Nth definition and the Nth WHERE name match.
 */
using System;
using System.Linq;
using System.Text;
using Infragistics.Olap.Data;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class MdxOracleQueryBuilder : MdxQueryBuilder
    {
        public MdxOracleQueryBuilder(MdxSettings settings) : base(settings) { }

        #region Overrides of MdxQueryBuilder
        public override string BuildMdxQuery(IMdxAxis mdxColumnsAxis, IMdxAxis mdxRowsAxis, IMdxAxis mdxSlicerAxis,
            MdxCalculatedMembersCache calculatedMembersCache,
            string cubeName)
        {
            // The slicer axis must also implement IMdxFilterInfo, because it supplies the axis
            // filters, the measure filter and the slicer filters used below.
            var filterInfo = (IMdxFilterInfo)mdxSlicerAxis;

            // The axes are swapped before the calculated members are gathered, so that step sees
            // the rebuilt axes.
            mdxColumnsAxis = GetMdxOracleAxis(filterInfo.ColumnsFilter, mdxColumnsAxis);
            mdxRowsAxis = GetMdxOracleAxis(filterInfo.RowsFilter, mdxRowsAxis);

            var cmCubeMembers = GetCalculatedMembers(mdxColumnsAxis, mdxRowsAxis, filterInfo, calculatedMembersCache);
            var cmFltMembers = GetCalcFilterMembersDefinition(filterInfo);
            var whereClause = GetWhereClause(filterInfo);
            var fromClause = GetFromClause(filterInfo, cubeName);

            StringBuilder sb = new StringBuilder();     

            // WITH is written only when at least one definition exists, and the definitions follow
            // it directly, ahead of SELECT.
            if (!String.IsNullOrEmpty(cmCubeMembers) || !String.IsNullOrEmpty(cmFltMembers))
            {
                sb.Append("WITH" + Environment.NewLine);
            }

            sb.Append(cmCubeMembers);
            sb.Append(cmFltMembers);

            sb.Append("SELECT");
            sb.Append(Environment.NewLine);

            if (mdxColumnsAxis != null)
            {
                sb.Append(mdxColumnsAxis.MdxExpression);
            }
            if (mdxRowsAxis != null)
            {
                // With no columns axis, the rows axis is given index 0 before its MdxExpression is
                // read, so it takes the first axis slot instead of leaving a gap.
                if (mdxColumnsAxis == null)
                {
                    mdxRowsAxis.AxisIndex = 0;
                }
                else
                {
                    sb.Append("," + Environment.NewLine);
                }
                sb.Append(mdxRowsAxis.MdxExpression);
            }
            sb.Append(Environment.NewLine);
            sb.Append(fromClause);
            if (!String.IsNullOrEmpty(whereClause))
            {
                sb.Append(Environment.NewLine);
                sb.Append(whereClause); 
            }

            return sb.ToString();
        }

        /// <summary>
        /// Brackets the cube name as given, so cubeName "Sales" yields "FROM [Sales]", and the
        /// filter info is not used.
        /// </summary>
        protected override string GetFromClause(IMdxFilterInfo filterInfo, string cubeName)
        {
            return "FROM " + String.Format("[{0}]", cubeName);
        }

        /// <summary>
        /// Collects slicer elements into one bracketed tuple, e.g. "WHERE ([Measures].[Sales],
        /// [Time].[All].[Filter0])", and returns an empty string when nothing qualifies.
        /// </summary>
        protected override string GetWhereClause(IMdxFilterInfo filterInfo)
        {
            var collectionElem = new MdxElementCollectionElement();

            // A measure filter adds to the slicer only when it holds exactly one element, and zero
            // or several are skipped.
            if (filterInfo.MeasureFilter != null && filterInfo.MeasureFilter.SingleFilterElements.Count == 1)
            {
                collectionElem.AddElement(filterInfo.MeasureFilter.SingleFilterElements[0]);
            }

            if (filterInfo.FiltersFilter != null)
            {
                // This counter must advance exactly as in GetCalcFilterMembersDefinition so that
                // each name here matches a WITH definition.
                int filterUniqueIndex = 0;
                foreach (var item in filterInfo.FiltersFilter.FilterCollection)
                {
                    var filtersCollection = (IMdxCollectionElement)item;

                    // A one-element filter is placed in the tuple directly, while larger filters
                    // are replaced by their calculated member name.
                    if (filtersCollection.CollectionElements.Count == 1)
                    {
                        collectionElem.AddElement(filtersCollection.CollectionElements[0]);
                    }

                    else
                    {
                        var filterMemberName = GetCalcFilterMemberName(filtersCollection, filterUniqueIndex);

                        if (!String.IsNullOrEmpty(filterMemberName))
                        {
                            collectionElem.AddElement(new MdxSingleElement(filterMemberName, filterMemberName, 0));
                            ++filterUniqueIndex;
                        }
                    }
                }
            }

            // Returning empty lets BuildMdxQuery leave out the WHERE line entirely.
            if (collectionElem.CollectionElements.Count == 0)
            {
                return string.Empty;
            }

            collectionElem.WrapExpressionWithBrackets = new string[] { "(", ")" };

            return "WHERE " + collectionElem.MdxExpression;
        }

        /// <summary>
        /// Emits one calculated MEMBER per slicer filter with more than one element, aggregating
        /// that filter's set, in the same order GetWhereClause uses.
        /// </summary>
        private string GetCalcFilterMembersDefinition(IMdxFilterInfo filterInfo)
        {
            if (filterInfo.FiltersFilter == null || filterInfo.FiltersFilter.FilterCollection.Count == 0)
            {
                return string.Empty;
            }

            int filterUniqueIndex = 0;

            StringBuilder stringBuilder = new StringBuilder();
            foreach (var item in filterInfo.FiltersFilter.FilterCollection)
            {
                var filtersCollection = (IMdxCollectionElement)item;
                
                if (filtersCollection.CollectionElements.Count > 1)
                {
                    var filterMemberName = GetCalcFilterMemberName(filtersCollection, filterUniqueIndex);

                    if (!String.IsNullOrEmpty(filterMemberName))
                    {
                         stringBuilder.Append("MEMBER " + filterMemberName + " AS" + Environment.NewLine);
                        stringBuilder.Append("'Aggregate(" + filtersCollection.MdxExpression + ")'");
                        ++filterUniqueIndex;
                    }
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The name is the top ancestor's unique name plus ".[FilterN]", e.g. root "[Time].[All]"
        /// with index 0 gives "[Time].[All].[Filter0]". A first element that is not a dimension
        /// member uses its SourceItemExpression as the prefix, and the collection must hold at
        /// least one element.
        /// </summary>
        private string GetCalcFilterMemberName(IMdxCollectionElement filtersCollection, int nameUniqueIndex)
        {
            string filterMemberName = null;

            var firstElement = (MdxElement)filtersCollection.CollectionElements[0];
            var firstElementAsMember = firstElement as MdxDimensionMember;

            if (firstElementAsMember != null)
            {
                // Walks up to the root so that all filters on one hierarchy share the same prefix
                // and differ only by index.
                while (firstElementAsMember.Parent != null)
                {
                    firstElementAsMember = firstElementAsMember.Parent;
                }

                filterMemberName = String.Format("{0}.[Filter{1}]", firstElementAsMember.ElementUniqueName, nameUniqueIndex);
            }
            else
            {
            filterMemberName = String.Format("{0}.[Filter{1}]", firstElement.SourceItemExpression, nameUniqueIndex);
            }

            return filterMemberName;

        }
        #region Private Members
        /// <summary>
        /// With an axis filter, copies every set's elements into a new MdxOracleSet that carries
        /// the filter, on a new axis with the same index and settings. Without one the axis is
        /// returned untouched. The axis must be an MdxAxis for the settings cast.
        /// </summary>
        private IMdxAxis GetMdxOracleAxis(IAxisFilterElement axisFilterElement, IMdxAxis mdxAxis)
        {
            if (axisFilterElement != null)
            {
                var newAxis = new MdxAxis(mdxAxis.AxisIndex, ((MdxAxis)mdxAxis).MdxSettings);
                foreach (var mdxSetItem in mdxAxis.GetMdxSets())
                {
                    var newSet = new MdxOracleSet(axisFilterElement);
                    foreach (var mdxElementItem in mdxSetItem.GetMdxElements())
                    {
                        newSet.AddElement(mdxElementItem);
                    }
                    newAxis.AddSet(newSet);
                }
                mdxAxis = newAxis;
            }
            return mdxAxis;
        }
        #endregion //Private Members
        #endregion //Overrides of MdxQueryBuilder
    }
}
