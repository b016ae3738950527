/*
 * A connection type whose static constructor registers a composition that pairs it with
 * XmlaOracleCommand. Resolving a command for this connection, as XmlaOracleDataSource does, then
 * yields the command type meant for it.
 */
using Infragistics.Olap.Xmla;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class XmlaOracleConnection : XmlaConnection
    {
        static XmlaOracleConnection()
        {
            var customConnectionComposition = new OlapComposition();
            // The listed type matches the constructor parameter of
            // XmlaOracleCommand(XmlaOracleConnection).
            customConnectionComposition.AddOlapPart<XmlaOracleCommand>(typeof(XmlaOracleConnection));
            customConnectionComposition.AddOlapPart<XmlaOracleConnection>();
            OlapContainer<XmlaOracleCommand>.Instance.Register(typeof(XmlaOracleConnection), customConnectionComposition);
        }

        public XmlaOracleConnection(IConnectionSettings settings)
            : base(settings)
        {

        }
    }
}
