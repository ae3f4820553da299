// Stand-in for the IRMT agent's COM server (CLSID 01AFB642-FFB6-45F2-BFA9-A9778C308459), the Windows
// service behind IIRMTAgent that fires _IRMTAgentSinkEvent through a COM connection point. That server
// runs only on Windows; this managed class takes its place so that the library's jobs run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IRMTAgentLib;

namespace IRMTAgentStubs {

    public sealed class IRMTAgentServerStandIn : IIRMTAgent, IConnectionPointContainer, IConnectionPoint {

        const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        readonly string m_version;
        readonly Dictionary<IRMTAgentFeatureEnum, int> m_features = new Dictionary<IRMTAgentFeatureEnum, int>();
        uint m_dndStart, m_dndEnd;
        readonly Dictionary<int, _IRMTAgentSinkEvent> m_sinks = new Dictionary<int, _IRMTAgentSinkEvent>();
        int m_lastCookie;

        public IRMTAgentServerStandIn(string version) {
            m_version = version;
        }

        public int SinkCount => m_sinks.Count;

        // What the service does when the agent's state changes: tells each advised sink, with one shared Cancel.
        public bool Fire(IRMTAgentEventCodeEnum code) {
            bool cancel = false;
            foreach (_IRMTAgentSinkEvent sink in m_sinks.Values.ToList()) {
                sink.IRMTAgentEventChanged(code, ref cancel);
            }
            return cancel;
        }

        public void SetNeverSleepParam(IRMTAgentFeatureEnum nParamId, int bEnable) => m_features[nParamId] = bEnable;

        public void GetNeverSleepParam(IRMTAgentFeatureEnum nParamId, out int pbsRetValue) => pbsRetValue = m_features.GetValueOrDefault(nParamId);

        public void SetDoNotDisturbTimeInterval(uint nStartTimeInMinutes, uint nEndTimeInMinutes) {
            m_dndStart = nStartTimeInMinutes;
            m_dndEnd = nEndTimeInMinutes;
        }

        public void GetDoNotDisturbTimeInterval(out uint pnStartTimeInMinutes, out uint pnEndTimeInMinutes) {
            pnStartTimeInMinutes = m_dndStart;
            pnEndTimeInMinutes = m_dndEnd;
        }

        public void GetNeverSleepApiVersion(out string pbsRetValue) => pbsRetValue = m_version;

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) {
            if (riid != typeof(_IRMTAgentSinkEvent).GUID) {
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            }
            ppCP = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie) {
            pdwCookie = ++m_lastCookie;
            m_sinks.Add(pdwCookie, (_IRMTAgentSinkEvent)pUnkSink);
        }

        /// <summary>
        /// An unknown cookie is silently ignored here, whereas the IConnectionPoint contract has
        /// Unadvise fail with CONNECT_E_NOCONNECTION.
        /// </summary>
        public void Unadvise(int dwCookie) => m_sinks.Remove(dwCookie);

        /// <summary>
        /// These four members throw NotSupportedException, whereas a COM connection point and
        /// container return an enumerator, the event interface's IID or the owning container.
        /// </summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotSupportedException();

        public void GetConnectionInterface(out Guid pIID) => throw new NotSupportedException();

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => throw new NotSupportedException();

        public void EnumConnections(out IEnumConnections ppEnum) => throw new NotSupportedException();
    }
}
