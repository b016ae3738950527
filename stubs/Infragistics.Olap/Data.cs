// Stand-in for the OLAP pivot-grid framework's data model (Infragistics.Olap.Data and .Base): the
// query, its settings and the query builder's base, only as far as the Oracle provider calls them.
using System;
using System.Collections.Generic;
using System.Text;

namespace Infragistics.Olap.Data
{
    public interface IOlapConnection { }

    public interface ICube
    {
        string UniqueName { get; }
    }

    public interface IHierarchy
    {
        string UniqueName { get; }
    }

    public interface IMeasure
    {
        string UniqueName { get; }
    }

    public class MdxSettings
    {
        public IList<string> DimensionPropertiesOnColumns { get; } = new List<string>();

        public IList<string> DimensionPropertiesOnRows { get; } = new List<string>();
    }

    public class MdxCalculatedMembersCache : Dictionary<string, string> { }

    public interface IMdxFilterInfo
    {
        IAxisFilterElement ColumnsFilter { get; }

        IAxisFilterElement RowsFilter { get; }

        IAxisFilterElement MeasureFilter { get; }

        IAxisFilterElement FiltersFilter { get; }
    }

    public class MdxSlicerAxis : MdxAxis, IMdxFilterInfo
    {
        public MdxSlicerAxis(MdxSettings mdxSettings)
            : base(-1, mdxSettings)
        {
        }

        public IAxisFilterElement ColumnsFilter { get; set; }

        public IAxisFilterElement RowsFilter { get; set; }

        public IAxisFilterElement MeasureFilter { get; set; }

        public IAxisFilterElement FiltersFilter { get; set; }
    }

    public interface IMdxQuery
    {
        MdxSettings MdxSettings { get; }

        IMdxAxis ColumnAxis { get; }

        IMdxAxis RowAxis { get; }

        IMdxAxis SlicerAxis { get; }

        MdxCalculatedMembersCache CalculatedMembersCache { get; }

        ICube Cube { get; }
    }

    public class MdxQuery : IMdxQuery
    {
        public MdxSettings MdxSettings { get; set; } = new MdxSettings();

        public IMdxAxis ColumnAxis { get; set; }

        public IMdxAxis RowAxis { get; set; }

        public IMdxAxis SlicerAxis { get; set; }

        public MdxCalculatedMembersCache CalculatedMembersCache { get; set; } = new MdxCalculatedMembersCache();

        public ICube Cube { get; set; }
    }

    public abstract class MdxQueryBuilder
    {
        protected MdxQueryBuilder(MdxSettings settings)
        {
        }

        public abstract string BuildMdxQuery(IMdxAxis mdxColumnsAxis, IMdxAxis mdxRowsAxis, IMdxAxis mdxSlicerAxis,
            MdxCalculatedMembersCache calculatedMembersCache, string cubeName);

        protected abstract string GetFromClause(IMdxFilterInfo filterInfo, string cubeName);

        protected abstract string GetWhereClause(IMdxFilterInfo filterInfo);

        protected string GetCalculatedMembers(IMdxAxis mdxColumnsAxis, IMdxAxis mdxRowsAxis, IMdxFilterInfo filterInfo,
            MdxCalculatedMembersCache calculatedMembersCache)
        {
            var stringBuilder = new StringBuilder();
            foreach (var item in calculatedMembersCache)
            {
                stringBuilder.Append("MEMBER " + item.Key + " AS '" + item.Value + "'" + Environment.NewLine);
            }
            return stringBuilder.ToString();
        }
    }
}

namespace Infragistics.Olap.Data.Base
{
    public interface IDataProvider { }

    public class Cube : ICube
    {
        public string UniqueName { get; set; }
    }

    public class Hierarchy : IHierarchy
    {
        public string UniqueName { get; set; }
    }

    public class Measure : IMeasure
    {
        public string UniqueName { get; set; }
    }

    public class MeasureGroup
    {
        public static readonly MeasureGroup AllMeasureGroup = new MeasureGroup();
    }
}
