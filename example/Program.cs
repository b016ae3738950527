// Does the pivot-grid framework's part: builds the Oracle data source from its connection settings,
// loads its measure groups, and asks its command for a statement and for a member's parent.
using System;
using Infragistics.Olap;
using Infragistics.Olap.Data;
using Infragistics.Olap.Data.Base;
using Infragistics.Olap.Xmla;
using Infragistics.Olap.Xmla.Oracle;

var settings = new XmlaOracleConnectionSettings();
// Resolve keys on the exact runtime type of the first argument registered with the container and
// throws InvalidOperationException when none matches; the cast then needs the built view model to
// be an XmlaDataSource.
var dataSource = (XmlaDataSource)OlapContainer<IOlapViewModel>.Instance.Resolve(settings);
var provider = (XmlaDataProvider)dataSource.DataProvider;
// For Oracle settings the composition tests expect XmlaOracleDataSource over XmlaDataProvider over
// XmlaOracleConnection.
Console.WriteLine($"Data source: {dataSource.GetType().Name} over {provider.GetType().Name} over {provider.Connection.GetType().Name}");

// After loading, the tests expect MeasureGroup to be the shared AllMeasureGroup instance, so this
// prints True.
dataSource.LoadMeasureGroups();
Console.WriteLine($"Keeps all measures: {dataSource.MeasureGroup == MeasureGroup.AllMeasureGroup}");

var query = new MdxQuery { Cube = new Cube { UniqueName = "SALES_CUBE" } };
var all = new MdxDimensionMember("[TIME].[ALL]", "[TIME]", 0, null);
var year = new MdxDimensionMember("[TIME].[ALL].[2024]", "[TIME]", 1, all);
var columns = new MdxSet();
// Children of 2024 at depth 1. With the column filter below, the tests' case of this shape expects
// an Intersect of {[TIME].[ALL].[2024], its Children} with the Union of Ancestors(Q1, 2) and
// Ancestors(Q2, 2).
columns.AddElement(new MdxChildrenCollectionElement(year.ElementUniqueName, "[TIME]", 1, all));
query.ColumnAxis = new MdxAxis(0, query.MdxSettings);
((MdxAxis)query.ColumnAxis).AddSet(columns);
var rows = new MdxSet();
rows.AddElement(new MdxDimensionMember("[GEOGRAPHY].[ALL]", "[GEOGRAPHY]", 0, null));
query.RowAxis = new MdxAxis(1, query.MdxSettings);
((MdxAxis)query.RowAxis).AddSet(rows);

var slicer = new MdxSlicerAxis(query.MdxSettings);
slicer.ColumnsFilter = Filter(new MdxDimensionMember("[TIME].[ALL].[2024].[Q1]", "[TIME]", 2, year),
    new MdxDimensionMember("[TIME].[ALL].[2024].[Q2]", "[TIME]", 2, year));
slicer.MeasureFilter = new AxisFilterElement();
slicer.MeasureFilter.SingleFilterElements.Add(new MdxSingleElement("[MEASURES].[SALES]", "[MEASURES]", 0));
var channels = new MdxDimensionMember("[CHANNEL].[ALL]", "[CHANNEL]", 0, null);
// Two kept members of one hierarchy. By the tests' case of that shape, they become an Aggregate
// member named Filter0 in WITH, and the WHERE tuple lists [MEASURES].[SALES] ahead of it.
slicer.FiltersFilter = Filter(new MdxDimensionMember("[CHANNEL].[ALL].[WEB]", "[CHANNEL]", 1, channels),
    new MdxDimensionMember("[CHANNEL].[ALL].[STORE]", "[CHANNEL]", 1, channels));
query.SlicerAxis = slicer;
query.CalculatedMembersCache.Add("[MEASURES].[MARGIN]", "[MEASURES].[SALES] - [MEASURES].[COST]");

var command = dataSource.CreateCommand();
Console.WriteLine(command.GetStatement(query));

// Ancestor names are separated by spaces. For this default, the tests' case of that shape gives
// back the first name, [TIME].[ALL].[2024], and an empty argument gives an empty name.
var ancestorNames = args.Length > 0 ? args[0] : "[TIME].[ALL].[2024] [TIME].[ALL]";
Console.WriteLine($"Parent of {ancestorNames}: {command.GetParentUniqueName(ancestorNames)}");

// Puts all kept members into one collection element, so they form a single hierarchy's entry in
// FilterCollection; with no members the collection is empty.
static AxisFilterElement Filter(params IMdxElement[] keptMembers)
{
    var members = new MdxElementCollectionElement();
    foreach (var member in keptMembers)
    {
        members.AddElement(member);
    }
    var filter = new AxisFilterElement();
    filter.FilterCollection.Add(members);
    return filter;
}
