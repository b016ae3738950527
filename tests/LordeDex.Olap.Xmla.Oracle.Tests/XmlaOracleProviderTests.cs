/*
 * Checks the Oracle XMLA provider through its public entry points: the MDX statement its command
 * generates for hand-built queries, the parent name it reads from an ancestor-names string, and
 * the concrete types the composition container builds from Oracle connection settings. Queries
 * come from the helpers at the end. NewQuery gives a [Sales] cube and an empty slicer axis,
 * NewAxis puts one element in one set on one axis, and Member, Kept and NewFilter build member
 * chains and per-hierarchy filter lists. Expected statements are joined with Environment.NewLine,
 * so they match only where the command breaks lines at exactly those points.
 */
using System;
using Infragistics.Olap.Data;
using Infragistics.Olap.Data.Base;
using Xunit;

namespace Infragistics.Olap.Xmla.Oracle.Tests
{
    public class XmlaOracleProviderTests
    {
        /// <summary>
        /// A chain from depth 0 down: Usa's Parent is GeoAll, and Member uses such parents to
        /// derive deeper members of the same hierarchy.
        /// </summary>
        private static readonly MdxDimensionMember GeoAll = new MdxDimensionMember("[Geo].[All]", "[Geo]", 0, null);
        private static readonly MdxDimensionMember Usa = new MdxDimensionMember("[Geo].[All].[USA]", "[Geo]", 1, GeoAll);
        private static readonly MdxDimensionMember ProductAll = new MdxDimensionMember("[Product].[All]", "[Product]", 0, null);

        #region Statements
        /// <summary>
        /// NewQuery adds no dimension properties, yet each axis is expected with ANCESTOR_NAMES, so
        /// the command supplies them. A one-member filter goes into WHERE as is, after the measure.
        /// </summary>
        [Fact]
        public void StatementHasAncestorNamesOnBothAxesAndFiltersInWhere()
        {
            var query = NewQuery();
            query.ColumnAxis = NewAxis(0, query, new MdxSingleElement("[Time].[2020]", "[Time]", 1));
            query.RowAxis = NewAxis(1, query, Usa);
            query.CalculatedMembersCache.Add("[Measures].[Profit]", "[Measures].[Sales] - [Measures].[Cost]");
            var slicer = (MdxSlicerAxis)query.SlicerAxis;
            slicer.MeasureFilter = new AxisFilterElement();
            slicer.MeasureFilter.SingleFilterElements.Add(new MdxSingleElement("[Measures].[Sales]", "[Measures]", 0));
            slicer.FiltersFilter = NewFilter(Kept(Member("[Product].[All].[Bikes]", ProductAll)));

            Assert.Equal(Lines("WITH",
                "MEMBER [Measures].[Profit] AS '[Measures].[Sales] - [Measures].[Cost]'",
                "SELECT",
                "{[Time].[2020]} DIMENSION PROPERTIES ANCESTOR_NAMES ON 0,",
                "{[Geo].[All].[USA]} DIMENSION PROPERTIES ANCESTOR_NAMES ON 1",
                "FROM [Sales]",
                "WHERE ([Measures].[Sales], [Product].[All].[Bikes])"), NewCommand().GetStatement(query));
        }

        /// <summary>
        /// Each NewFilter entry with several members becomes a numbered Aggregate member, Filter0
        /// then Filter1 in FilterCollection order. The expected text has no line break after each
        /// closing quote, so that layout is pinned too.
        /// </summary>
        [Fact]
        public void FiltersOfSeveralMembersAreAggregatedIntoNumberedMembers()
        {
            var query = NewQuery();
            query.ColumnAxis = NewAxis(0, query, Usa);
            var bikes = Member("[Product].[All].[Bikes].[Road]", Member("[Product].[All].[Bikes]", ProductAll));
            var cars = Member("[Product].[All].[Cars]", ProductAll);
            var stores = Kept(new MdxSingleElement("[Store].[A]", "[Store]", 1), new MdxSingleElement("[Store].[B]", "[Store]", 1));
            ((MdxSlicerAxis)query.SlicerAxis).FiltersFilter = NewFilter(Kept(bikes, cars), stores);

            Assert.Equal(Lines("WITH",
                "MEMBER [Product].[All].[Filter0] AS",
                "'Aggregate({[Product].[All].[Bikes].[Road], [Product].[All].[Cars]})'MEMBER [Store].[Filter1] AS",
                "'Aggregate({[Store].[A], [Store].[B]})'SELECT",
                "{[Geo].[All].[USA]} DIMENSION PROPERTIES ANCESTOR_NAMES ON 0",
                "FROM [Sales]",
                "WHERE ([Product].[All].[Filter0], [Store].[Filter1])"), NewCommand().GetStatement(query));
        }

        /// <summary>
        /// With no column axis, the row set is expected ON 0. Since every slicer filter is still
        /// null, no WITH or WHERE appears.
        /// </summary>
        [Fact]
        public void RowsAloneGoOutOnColumnsWithoutWhere()
        {
            var query = NewQuery();
            query.RowAxis = NewAxis(1, query, Usa);

            Assert.Equal(Lines("SELECT",
                "{[Geo].[All].[USA]} DIMENSION PROPERTIES ANCESTOR_NAMES ON 0",
                "FROM [Sales]"), NewCommand().GetStatement(query));
        }

        /// <summary>
        /// The children of USA (depth 1) are paired with USA itself. Only CA and NY (depth 2) get
        /// Ancestors terms, with distance 2, while GeoAll at depth 0 gets none.
        /// </summary>
        [Fact]
        public void FilteredChildrenIntersectWithTheAncestorsOfTheKeptMembers()
        {
            var query = NewQuery();
            query.ColumnAxis = NewAxis(0, query, new MdxChildrenCollectionElement(Usa.ElementUniqueName, "[Geo]", 1, GeoAll));
            ((MdxSlicerAxis)query.SlicerAxis).ColumnsFilter = NewFilter(Kept(GeoAll, Member("[Geo].[All].[USA].[CA]", Usa), Member("[Geo].[All].[USA].[NY]", Usa)));

            Assert.Equal(Lines("SELECT",
                "{Intersect({[Geo].[All].[USA], [Geo].[All].[USA].Children}, "
                + "Union(Ancestors([Geo].[All].[USA].[CA], 2), Ancestors([Geo].[All].[USA].[NY], 2)))} DIMENSION PROPERTIES ANCESTOR_NAMES ON 0",
                "FROM [Sales]"), NewCommand().GetStatement(query));
        }

        /// <summary>
        /// Children of [Geo].[All] at depth 0 are expected without their parent in braces, and
        /// Ancestors(USA, 1) uses USA's depth. The row filter keeps only a [Geo] member, and the
        /// [Time] children stay bare.
        /// </summary>
        [Fact]
        public void ChildrenAtTheTopOrWithoutTheirFilterAreNotPaired()
        {
            var query = NewQuery();
            query.ColumnAxis = NewAxis(0, query, new MdxChildrenCollectionElement(GeoAll.ElementUniqueName, "[Geo]", 0, null));
            query.RowAxis = NewAxis(1, query, new MdxChildrenCollectionElement("[Time].[2020]", "[Time]", 1, null));
            var slicer = (MdxSlicerAxis)query.SlicerAxis;
            slicer.ColumnsFilter = NewFilter(Kept(Usa));
            slicer.RowsFilter = NewFilter(Kept(Usa));

            Assert.Equal(Lines("SELECT",
                "{Intersect([Geo].[All].Children, Ancestors([Geo].[All].[USA], 1))} DIMENSION PROPERTIES ANCESTOR_NAMES ON 0,",
                "{[Time].[2020].Children} DIMENSION PROPERTIES ANCESTOR_NAMES ON 1",
                "FROM [Sales]"), NewCommand().GetStatement(query));
        }
        #endregion //Statements

        /// <summary>
        /// With two names the first is expected back; an empty string yields an empty string.
        /// </summary>
        [Theory]
        [InlineData("[Geo].[All].[USA] [Geo].[All]", "[Geo].[All].[USA]")]
        [InlineData("", "")]
        public void ParentIsReadFromAncestorNames(string ancestorNames, string parentUniqueName)
        {
            Assert.Equal(parentUniqueName, NewCommand().GetParentUniqueName(ancestorNames));
        }

        #region Composition
        /// <summary>
        /// Resolving with only the settings builds the whole chain, and the connection must hold
        /// that same settings instance. Setting ConnectionSettings later resolves a provider
        /// through OlapContainer&lt;IDataProvider&gt;, which must also reach an Oracle connection.
        /// </summary>
        [Fact]
        public void OracleSettingsBuildTheOracleDataSourceAndCommand()
        {
            var settings = new XmlaOracleConnectionSettings();
            var dataSource = Assert.IsType<XmlaOracleDataSource>(OlapContainer<IOlapViewModel>.Instance.Resolve(settings));
            var connection = Assert.IsType<XmlaOracleConnection>(Assert.IsType<XmlaDataProvider>(dataSource.DataProvider).Connection);
            Assert.Same(settings, connection.ConnectionSettings);
            Assert.Same(connection, Assert.IsType<XmlaOracleCommand>(dataSource.CreateCommand()).Connection);

            var setDataSource = new XmlaOracleDataSource { ConnectionSettings = settings };
            Assert.IsType<XmlaOracleConnection>(Assert.IsType<XmlaDataProvider>(setDataSource.DataProvider).Connection);
        }

        /// <summary>
        /// Build hands back any argument that already is an instance of the wanted type, so the
        /// passed data source itself becomes OlapViewModel; Assert.Same checks that.
        /// </summary>
        [Fact]
        public void FilterAndMeasureViewModelsCarryAnOracleConnection()
        {
            var settings = new XmlaOracleConnectionSettings();
            var dataSource = new XmlaOracleDataSource();

            var filter = Assert.IsType<FilterViewModelBase>(OlapContainer<IFilterViewModel>.Instance.Resolve(settings, dataSource));
            var measure = Assert.IsType<BaseMeasureViewModel>(OlapContainer<IMeasureViewModel>.Instance.Resolve(settings, dataSource));

            Assert.Same(dataSource, filter.OlapViewModel);
            Assert.IsType<XmlaOracleConnection>(Assert.IsType<XmlaDataProvider>(filter.DataProvider).Connection);
            Assert.Same(dataSource, measure.OlapViewModel);
            Assert.IsType<XmlaOracleConnection>(Assert.IsType<XmlaDataProvider>(measure.DataProvider).Connection);
        }
        #endregion //Composition

        [Fact]
        public void LoadedMeasureGroupsKeepAllMeasures()
        {
            var dataSource = new XmlaOracleDataSource { ConnectionSettings = new XmlaOracleConnectionSettings() };
            dataSource.LoadMeasureGroups();

            // AllMeasureGroup is one static instance, so Assert.Same demands that exact object and
            // not an equal copy.
            Assert.Same(MeasureGroup.AllMeasureGroup, dataSource.MeasureGroup);
        }

        #region Helpers
        /// <summary>
        /// Builds a new data source for each call through the container, so no command state
        /// carries over between tests.
        /// </summary>
        private static XmlaCommand NewCommand()
        {
            var dataSource = (XmlaDataSource)OlapContainer<IOlapViewModel>.Instance.Resolve(new XmlaOracleConnectionSettings());
            return dataSource.CreateCommand();
        }

        /// <summary>
        /// Always sets a slicer axis, so tests can cast SlicerAxis directly; its four filters stay
        /// null until a test assigns them.
        /// </summary>
        private static MdxQuery NewQuery()
        {
            var query = new MdxQuery { Cube = new Cube { UniqueName = "Sales" } };
            query.SlicerAxis = new MdxSlicerAxis(query.MdxSettings);
            return query;
        }

        /// <summary>
        /// The axis shares the query's MdxSettings, so dimension properties added there reach this
        /// axis's expression.
        /// </summary>
        private static MdxAxis NewAxis(int axisIndex, MdxQuery query, IMdxElement element)
        {
            var set = new MdxSet();
            set.AddElement(element);
            var axis = new MdxAxis(axisIndex, query.MdxSettings);
            axis.AddSet(set);
            return axis;
        }

        /// <summary>
        /// Takes hierarchy and depth from the parent: ProductAll at depth 0 gives Bikes depth 1 and
        /// Road depth 2, all in [Product]. A null parent throws NullReferenceException.
        /// </summary>
        private static MdxDimensionMember Member(string uniqueName, MdxDimensionMember parent)
        {
            return new MdxDimensionMember(uniqueName, parent.ParentHierarchyUniqueName, parent.MemberDepth + 1, parent);
        }

        /// <summary>
        /// One collection element per hierarchy, with the default { } brackets around its members.
        /// </summary>
        private static MdxElementCollectionElement Kept(params IMdxElement[] members)
        {
            var keptMembers = new MdxElementCollectionElement();
            foreach (var member in members)
            {
                keptMembers.AddElement(member);
            }
            return keptMembers;
        }

        /// <summary>
        /// Each argument becomes one FilterCollection entry; the aggregate test numbers them
        /// Filter0, Filter1 in this order.
        /// </summary>
        private static AxisFilterElement NewFilter(params MdxElementCollectionElement[] keptMembersByHierarchy)
        {
            var filter = new AxisFilterElement();
            foreach (var keptMembers in keptMembersByHierarchy)
            {
                filter.FilterCollection.Add(keptMembers);
            }
            return filter;
        }

        /// <summary>
        /// Uses Environment.NewLine, so the expected text follows the line ending of the running
        /// platform.
        /// </summary>
        private static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines);
        }
        #endregion //Helpers
    }
}
