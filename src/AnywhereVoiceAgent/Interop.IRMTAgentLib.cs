/*
 * Connects .NET code to a COM agent component that reads and sets numbered feature parameters, a
 * do-not-disturb interval and an API version string. Events travel from the COM object's
 * connection point to .NET handlers. On the first subscription the event provider finds the
 * connection point for the sink interface, then wraps each handler in a sink helper, advises it
 * and keeps the returned cookie. When the COM object fires IRMTAgentEventChanged, the helper
 * passes the event code and the Cancel flag to its handler. Unsubscribing unadvises the matching
 * helper, and removing the only remaining one releases the connection point so a later
 * subscription starts over.
 */
namespace IRMTAgentLib {
    
    
    /// <summary>
    /// The COM object calls this sink object through the _IRMTAgentSinkEvent interface, and the
    /// object relays each call to one .NET delegate.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IRMTAgentSinkEvent_SinkHelper : _IRMTAgentSinkEvent {
        
        /// <summary>
        /// Stays null until add_IRMTAgentEventChanged sets it after Advise succeeds, and
        /// remove_IRMTAgentEventChanged matches handlers against it.
        /// </summary>
        public _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler m_IRMTAgentEventChangedDelegate;
        
        /// <summary>
        /// Holds the cookie returned by Advise, which Unadvise needs to disconnect this exact sink.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Cancel is passed by ref and marked In/Out on the sink interface, so a value the handler
        /// assigns goes back to the COM caller.
        /// </summary>
        public void IRMTAgentEventChanged(IRMTAgentEventCodeEnum NewValue, ref bool Cancel) {
            // A call that arrives between Advise and the delegate assignment finds null here and
            // is dropped instead of throwing.
            if ((this.m_IRMTAgentEventChangedDelegate != null)) {
                this.m_IRMTAgentEventChangedDelegate(NewValue, ref Cancel);
            }
        }
        
        internal _IRMTAgentSinkEvent_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_IRMTAgentEventChangedDelegate = null;
        }
    }
    
    internal sealed partial class _IRMTAgentSinkEvent_EventProvider : _IRMTAgentSinkEvent_Event, System.IDisposable {
        
        /// <summary>
        /// Wraps the COM object as a connection point container and is set once in the constructor,
        /// where a failed cast throws.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per subscription in the order added. It is null until the first
        /// Init and again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means no sink is connected, and add_IRMTAgentEventChanged uses that null test to
        /// decide when to call Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        private void Init() {
            System.Guid tmpIID = typeof(_IRMTAgentSinkEvent).GUID;
            // Looks up the connection point by the sink interface's GUID. If the container has
            // none, the exception passes out through the lock.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out m_ConnectionPoint);
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_IRMTAgentEventChanged(_IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler handler) {
            // add and remove both lock this instance, so the list and the connection point change
            // together.
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Each subscription gets its own helper and cookie, even for a repeated handler. A
                // handler added twice needs two removals.
                _IRMTAgentSinkEvent_SinkHelper eventSink = new _IRMTAgentSinkEvent_SinkHelper();
                int cookie = 0;
                // Advise runs before the delegate is set, so a failed Advise leaves nothing in the
                // list.
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_IRMTAgentEventChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Removes at most one helper, the first whose delegate equals handler. An unknown handler,
        /// or a list that is already null, changes nothing.
        /// </summary>
        public void remove_IRMTAgentEventChanged(_IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    // count is read before removal, so a value of 1 means the helper being removed
                    // is the last one.
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (
                    ; (index < count); 
                    index = (index + 1)) {
                        _IRMTAgentSinkEvent_SinkHelper eventSink = ((_IRMTAgentSinkEvent_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if (((eventSink.m_IRMTAgentEventChangedDelegate != null) 
                                    && (eventSink.m_IRMTAgentEventChangedDelegate.Equals(handler)))) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Disconnects the removed sink, so the COM object stops calling it.
                            this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                            // Other helpers remain, so the connection point stays open for them.
                            if ((count > 1)) {
                                break;
                            }
                            // With no subscribers left, the connection point is released and both
                            // fields are cleared. The next add then runs Init again and gets a new
                            // connection point and list.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only stores the container. The connection point is looked up on the first subscription.
        /// </summary>
        public _IRMTAgentSinkEvent_EventProvider(object connectionPointContainer) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainer));
        }

        /// <summary>
        /// ReleaseConnectionPoint is declared in another part of this partial class. Finalization
        /// is suppressed after it runs.
        /// </summary>
        public void Dispose() {
            this.ReleaseConnectionPoint();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// The COM dispatch interface of the agent. Each member maps to a DispId, and the runtime turns
    /// a failing HRESULT into an exception.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("FA092B3B-3484-4586-9A20-A5AAAAC011D2")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4288)))]
    public interface IIRMTAgent {
        
        /// <summary>
        /// nParamId chooses the feature, and bEnable is an int flag instead of a .NET bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetNeverSleepParam([System.Runtime.InteropServices.InAttribute()] IRMTAgentFeatureEnum nParamId, [System.Runtime.InteropServices.InAttribute()] int bEnable);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDoNotDisturbTimeInterval([System.Runtime.InteropServices.InAttribute()] uint nStartTimeInMinutes, [System.Runtime.InteropServices.InAttribute()] uint nEndTimeInMinutes);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetNeverSleepApiVersion([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbsRetValue);
        
        /// <summary>
        /// Returns the value of the chosen feature through an out int, despite the pbs prefix on
        /// the name.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetNeverSleepParam([System.Runtime.InteropServices.InAttribute()] IRMTAgentFeatureEnum nParamId, out int pbsRetValue);
        
        /// <summary>
        /// Returns both interval bounds in one call, matching the two values
        /// SetDoNotDisturbTimeInterval accepts.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetDoNotDisturbTimeInterval(out uint pnStartTimeInMinutes, out uint pnEndTimeInMinutes);
    }
    
    /// <summary>
    /// Creating this class creates the COM object. Its members are extern, so every call goes to
    /// that object, and its DispIds match IIRMTAgent.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("IRMTAgentLib._IRMTAgentSinkEvent\0\0")]
    [System.Runtime.InteropServices.GuidAttribute("01AFB642-FFB6-45F2-BFA9-A9778C308459")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    public class IRMTAgentApiClass : IIRMTAgent, IRMTAgentApi, _IRMTAgentSinkEvent_Event {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetNeverSleepParam([System.Runtime.InteropServices.InAttribute()] IRMTAgentFeatureEnum nParamId, [System.Runtime.InteropServices.InAttribute()] int bEnable);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDoNotDisturbTimeInterval([System.Runtime.InteropServices.InAttribute()] uint nStartTimeInMinutes, [System.Runtime.InteropServices.InAttribute()] uint nEndTimeInMinutes);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNeverSleepApiVersion([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbsRetValue);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNeverSleepParam([System.Runtime.InteropServices.InAttribute()] IRMTAgentFeatureEnum nParamId, out int pbsRetValue);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetDoNotDisturbTimeInterval(out uint pnStartTimeInMinutes, out uint pnEndTimeInMinutes);
        
        /// <summary>
        /// The runtime implements adding and removing handlers for this event on the COM object's
        /// connection point.
        /// </summary>
        public virtual extern event _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler IRMTAgentEventChanged;
    }
    
    /// <summary>
    /// Lists the return codes of the agent API, with zero for success and one negative code for
    /// failure.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("2EA0FA6A-8A5C-4192-82EE-766D837BF719")]
    public enum IRMTAgentApiReturnCodeEnum {
        
        E_SUCCESS = 0,
        
        E_FAILURE = -2147213312,
    }
    
    /// <summary>
    /// The codes passed as NewValue to IRMTAgentEventChanged.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("EF38763B-CD19-4FD9-A57A-B35918824871")]
    public enum IRMTAgentEventCodeEnum {
        
        E_IRMT_EVENT_UPDATE_AVAILABLE = 0,
        
        E_IRMT_EVENT_STATE_CHANGE = 1,
        
        E_IRMT_EVENT_SERVICE_STOP = 2,
    }
    
    /// <summary>
    /// The parameter ids accepted by SetNeverSleepParam and GetNeverSleepParam.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("E13E537C-B3A2-4CB0-BA35-4BEEDD2080D2")]
    public enum IRMTAgentFeatureEnum {
        
        E_IRMT_STATE = 0,
        
        E_AUDIO = 1,
        
        E_DONOTDISTURB = 2,
        
        E_APPLICATION_SUSPEND = 3,
        
        E_SHOW_LYNC_CONTROLS = 4,
        
        E_TURN_ON_DISPLAY_ON_LYNC = 5,
        
        E_ENTER_S3_ON_DND = 6,
        
        E_ENABLE_RMT_ON_DC = 7,
        
        E_BATTERY_PRESENT = 8,
    }

    /// <summary>
    /// An IDispatch-only interface, so the COM object calls the sink through Invoke using DispId 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("15586501-F1D0-4C8C-99A8-A9D8EF553F0C")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4096)))]
    public interface _IRMTAgentSinkEvent {

        /// <summary>
        /// PreserveSig keeps the signature as declared, without HRESULT translation.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void IRMTAgentEventChanged([System.Runtime.InteropServices.InAttribute()] IRMTAgentEventCodeEnum NewValue, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool Cancel);
    }

    /// <summary>
    /// ComVisible false keeps this handler type out of COM. Cancel is by ref, so a handler's
    /// assignment reaches the sink helper and then the COM caller.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler([System.Runtime.InteropServices.InAttribute()] IRMTAgentEventCodeEnum NewValue, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool Cancel);
}
