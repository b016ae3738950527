// Stand-in for the OLAP pivot-grid framework's XMLA data source (Infragistics.Olap.Xmla): it builds
// the statements and reads the values that a real one would exchange with a server, and talks to none.
using System.ComponentModel;
using Infragistics.Olap.Data;
using Infragistics.Olap.Data.Base;

namespace Infragistics.Olap.Xmla
{
    public class XmlaConnectionSettings : IConnectionSettings { }

    public class XmlaConnection : IOlapConnection
    {
        public XmlaConnection(IConnectionSettings settings)
        {
            this.ConnectionSettings = settings;
        }

        public IConnectionSettings ConnectionSettings { get; }
    }

    public class XmlaDataProvider : IDataProvider
    {
        public XmlaDataProvider(IOlapConnection connection)
        {
            this.Connection = connection;
        }

        public IOlapConnection Connection { get; }
    }

    public abstract class XmlaCommand
    {
        protected XmlaCommand(XmlaConnection connection)
        {
            this.Connection = connection;
        }

        public XmlaConnection Connection { get; }

        public string GetStatement(IMdxQuery query)
        {
            return this.GenerateCommand(query);
        }

        public string GetParentUniqueName(string parentProperty)
        {
            return this.ResolveMemberParentUniqueName(parentProperty);
        }

        protected abstract string GenerateCommand(IMdxQuery query);

        protected abstract string ResolveMemberParentUniqueName(string parentUniqueName);
    }

    public abstract class XmlaDataSource : IOlapViewModel
    {
        private IConnectionSettings _connectionSettings;

        protected XmlaDataSource()
        {
        }

        protected XmlaDataSource(IDataProvider provider)
        {
            this.DataProvider = provider;
        }

        public IDataProvider DataProvider { get; private set; }

        public IConnectionSettings ConnectionSettings
        {
            get { return this._connectionSettings; }
            set
            {
                this._connectionSettings = value;
                this.DataProvider = OlapContainer<IDataProvider>.Instance.Resolve(value);
            }
        }

        public MeasureGroup MeasureGroup { get; set; }

        public XmlaCommand CreateCommand()
        {
            return this.GetXmlaCommand();
        }

        public void LoadMeasureGroups()
        {
            this.OnMeasureGroupsLoaded(new AsyncCompletedEventArgs(null, false, null));
        }

        protected abstract XmlaCommand GetXmlaCommand();

        protected abstract void OnMeasureGroupsLoaded(AsyncCompletedEventArgs e);
    }

    public class FilterViewModelBase : IFilterViewModel
    {
        public FilterViewModelBase(IOlapViewModel olapViewModel, IDataProvider dataProvider, ICube cube, IHierarchy hierarchy)
        {
            this.OlapViewModel = olapViewModel;
            this.DataProvider = dataProvider;
            this.Cube = cube;
            this.Hierarchy = hierarchy;
        }

        public IOlapViewModel OlapViewModel { get; }

        public IDataProvider DataProvider { get; }

        public ICube Cube { get; }

        public IHierarchy Hierarchy { get; }
    }

    public class BaseMeasureViewModel : IMeasureViewModel
    {
        public BaseMeasureViewModel(IOlapViewModel olapViewModel, IDataProvider dataProvider, ICube cube, IMeasure measure)
        {
            this.OlapViewModel = olapViewModel;
            this.DataProvider = dataProvider;
            this.Cube = cube;
            this.Measure = measure;
        }

        public IOlapViewModel OlapViewModel { get; }

        public IDataProvider DataProvider { get; }

        public ICube Cube { get; }

        public IMeasure Measure { get; }
    }
}
