/*
 * A data source that obtains its commands by resolving XmlaOracleCommand for the provider's
 * connection, and that selects the group covering all measures once measure groups have loaded.
 */
using Infragistics.Olap.Xmla;
using Infragistics.Olap.Data.Base;
using System.ComponentModel;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class XmlaOracleDataSource : XmlaDataSource
    {
        #region Constructors

        public XmlaOracleDataSource()
            : base()
        {
        }

        public XmlaOracleDataSource(IDataProvider provider)
            : base(provider)
        {
        }
        #endregion //Constructors

        #region Overrides

        protected override XmlaCommand GetXmlaCommand()
        {
            // DataProvider must be an XmlaDataProvider, since its Connection is the key used to
            // resolve the command.
            return OlapContainer<XmlaOracleCommand>.Instance.Resolve(((XmlaDataProvider)DataProvider).Connection);
        }

        protected override void OnMeasureGroupsLoaded(AsyncCompletedEventArgs e)
        {
            // Whatever groups were loaded, the all-measures group is chosen, and the event
            // arguments are not read.
            this.MeasureGroup = MeasureGroup.AllMeasureGroup;
        }
        #endregion //Overrides
    }
}
