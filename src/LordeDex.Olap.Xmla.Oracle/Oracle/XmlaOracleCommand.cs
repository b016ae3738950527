/*
 * Turns an MDX query into command text for this connection. It replaces the dimension properties
 * on both axes with ANCESTOR_NAMES alone, rebuilds the axis expressions so they pick up that
 * change, and hands the axes to MdxOracleQueryBuilder. It also reduces a parent unique name to its
 * first bracketed token.
 */
using System;
using Infragistics.Olap.Data;
using System.Windows;
using Infragistics.Olap.Xmla;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class XmlaOracleCommand : XmlaCommand
    {
        protected const string AncestorNamesPropertyStringConstant = "ANCESTOR_NAMES";
        public XmlaOracleCommand(XmlaOracleConnection connection) : base(connection) { }

        protected override string GenerateCommand(IMdxQuery query)
        {
            // Clear removes any properties set earlier, because these settings belong to the query
            // object and the change persists on it.
            query.MdxSettings.DimensionPropertiesOnColumns.Clear();
            query.MdxSettings.DimensionPropertiesOnColumns.Add(AncestorNamesPropertyStringConstant);

            query.MdxSettings.DimensionPropertiesOnRows.Clear();
            query.MdxSettings.DimensionPropertiesOnRows.Add(AncestorNamesPropertyStringConstant);

            // The rebuild must come after the property change, or the axis text would keep the old
            // properties.
            if (query.ColumnAxis != null)
            {
                query.ColumnAxis.RebuildExpression();
            }
            if (query.RowAxis != null)
            {
                query.RowAxis.RebuildExpression();
            }

            return new MdxOracleQueryBuilder(query.MdxSettings).BuildMdxQuery(query.ColumnAxis, query.RowAxis, query.SlicerAxis, query.CalculatedMembersCache, query.Cube.UniqueName);
        }

        protected override string ResolveMemberParentUniqueName(string parentUniqueName)
        {
            if (string.IsNullOrEmpty(parentUniqueName))
            {
                return string.Empty;
            }

            // Keeps the text before the first space, strips its first and last characters and
            // rebrackets it: "[Geo] x" gives "[Geo]". That token must be at least two characters
            // long, or Substring throws.
            string memberName = parentUniqueName.Split(new [] { ' ' })[0].Trim();
            string objectName = memberName.Substring(1, memberName.Length - 2);
            return "[" + objectName + "]";
        }
    }
}
