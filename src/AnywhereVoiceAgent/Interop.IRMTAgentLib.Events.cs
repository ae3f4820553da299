/*
 * Declares the managed event face of the agent's COM source interface and the provider behind it.
 * The ComEventInterfaceAttribute on _IRMTAgentSinkEvent_Event names
 * _IRMTAgentSinkEvent_EventProvider, whose explicit event passes each add and remove to its
 * add_/remove_ methods. Its finalizer unadvises every stored sink cookie from the connection point
 * before releasing that point.
 */
namespace IRMTAgentLib {
    
    
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_IRMTAgentSinkEvent), typeof(_IRMTAgentSinkEvent_EventProvider))]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface _IRMTAgentSinkEvent_Event {
        
        event _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler IRMTAgentEventChanged;
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("FA092B3B-3484-4586-9A20-A5AAAAC011D2")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(IRMTAgentApiClass))]
    public interface IRMTAgentApi : IIRMTAgent, _IRMTAgentSinkEvent_Event {
    }
    
    internal sealed partial class _IRMTAgentSinkEvent_EventProvider {
        
        event _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler _IRMTAgentSinkEvent_Event.IRMTAgentEventChanged {
            add {
                this.add_IRMTAgentEventChanged(value);
            }
            remove {
                this.remove_IRMTAgentEventChanged(value);
            }
        }
        
        ~_IRMTAgentSinkEvent_EventProvider() {
            this.ReleaseConnectionPoint();
        }
        
        void ReleaseConnectionPoint() {
            lock (this) {
                // Exceptions are swallowed because this runs from the finalizer, where an
                // unhandled exception would end the process.
                try {
                    // When no connection point was ever obtained, there is nothing to unadvise or
                    // release; otherwise each sink helper's cookie is handed back so the server
                    // stops calling that sink.
                    if ((this.m_ConnectionPoint != null)) {
                        foreach (_IRMTAgentSinkEvent_SinkHelper eventSink in this.m_aEventSinkHelpers) {
                            this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    }
                }
                catch (System.Exception) {
                }
            }
        }
    }
}
