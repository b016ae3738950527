/*
 * Connection settings whose static constructor registers four object compositions keyed by this
 * settings type. They serve view models, data providers, filter view models and measure view
 * models. Each one chains the settings into XmlaOracleConnection and then into XmlaDataProvider.
 * The view model composition also adds XmlaOracleDataSource, and the filter and measure
 * compositions add cube, hierarchy or measure parts. The registrations run once, before the type
 * is first used.
 */
using Infragistics.Olap.Data;
using Infragistics.Olap.Data.Base;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class XmlaOracleConnectionSettings : XmlaConnectionSettings
    {
        #region Constructors
        static XmlaOracleConnectionSettings()
        {
            // for view model
            var customConnectionSettingsForViewModelComposition = new OlapComposition();
            // The listed types match the constructor parameters, as with
            // XmlaOracleDataSource(IDataProvider) and XmlaOracleConnection(IConnectionSettings),
            // giving the chain settings → connection → provider → data source.
            customConnectionSettingsForViewModelComposition.AddOlapPart<XmlaOracleDataSource>(typeof(IDataProvider));
            customConnectionSettingsForViewModelComposition.AddOlapPart<XmlaDataProvider>(typeof(IOlapConnection));
            customConnectionSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnection>(interfaceTypes: typeof(IConnectionSettings));
            customConnectionSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnectionSettings>();
            OlapContainer<IOlapViewModel>.Instance.Register(typeof(XmlaOracleConnectionSettings), customConnectionSettingsForViewModelComposition);
            // for data provider
            var customConnectionSettingsComposition = new OlapComposition();
            // The data provider composition stops at the provider and includes no data source
            // part.
            customConnectionSettingsComposition.AddOlapPart<XmlaDataProvider>(typeof(IOlapConnection));
            customConnectionSettingsComposition.AddOlapPart<XmlaOracleConnection>(interfaceTypes: typeof(IConnectionSettings));
            customConnectionSettingsComposition.AddOlapPart<XmlaOracleConnectionSettings>();
            OlapContainer<IDataProvider>.Instance.Register(typeof(XmlaOracleConnectionSettings), customConnectionSettingsComposition);
            // for FilterViewModel
            var customFilterModelSettingsForViewModelComposition = new OlapComposition();
            // The filter view model is built from a view model, a provider, a cube and a
            // hierarchy, and the Cube and Hierarchy parts below are added to supply the last two.
            customFilterModelSettingsForViewModelComposition.AddOlapPart<FilterViewModelBase>(typeof(IOlapViewModel), typeof(IDataProvider),
                                                                                             typeof(ICube), typeof(IHierarchy));
            customFilterModelSettingsForViewModelComposition.AddOlapPart<XmlaDataProvider>(typeof(IOlapConnection));
            customFilterModelSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnection>(interfaceTypes: typeof(IConnectionSettings));
            customFilterModelSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnectionSettings>();
            customFilterModelSettingsForViewModelComposition.AddOlapPart<Cube>();
            customFilterModelSettingsForViewModelComposition.AddOlapPart<Hierarchy>();
            OlapContainer<IFilterViewModel>.Instance.Register(typeof(XmlaOracleConnectionSettings), customFilterModelSettingsForViewModelComposition);
            // for MeasureViewModel
            var customMeasureViewModelSettingsForViewModelComposition = new OlapComposition();
            // Mirrors the filter composition but uses a measure in place of a hierarchy.
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<BaseMeasureViewModel>(typeof(IOlapViewModel), typeof(IDataProvider),
                                                                                             typeof(ICube), typeof(IMeasure));
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<XmlaDataProvider>(typeof(IOlapConnection));
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnection>(interfaceTypes: typeof(IConnectionSettings));
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<XmlaOracleConnectionSettings>();
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<Cube>();
            customMeasureViewModelSettingsForViewModelComposition.AddOlapPart<Measure>();
            OlapContainer<IMeasureViewModel>.Instance.Register(typeof(XmlaOracleConnectionSettings), customMeasureViewModelSettingsForViewModelComposition);
        }
        #endregion //Constructors
    }
}
