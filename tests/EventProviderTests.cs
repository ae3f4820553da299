using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using IRMTAgentLib;
using IRMTAgentStubs;
using Xunit;

// The event interface as the runtime gets it for a COM object: the provider that its ComEventInterfaceAttribute names.
public class EventProviderTests {

    readonly IRMTAgentServerStandIn m_agent = new IRMTAgentServerStandIn("1.0");
    readonly _IRMTAgentSinkEvent_Event m_events;
    readonly List<string> m_received = new List<string>();

    public EventProviderTests() {
        ComEventInterfaceAttribute attribute = typeof(_IRMTAgentSinkEvent_Event).GetCustomAttribute<ComEventInterfaceAttribute>();
        m_events = (_IRMTAgentSinkEvent_Event)Activator.CreateInstance(attribute.EventProvider, m_agent);
    }

    _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler Handler(string name, bool setsCancel = false) =>
        (IRMTAgentEventCodeEnum code, ref bool cancel) => {
            m_received.Add(name + " " + code);
            // Uses |= so a handler that does not set Cancel keeps a true left by an earlier one,
            // and the flag Fire returns stays true once any handler sets it.
            cancel |= setsCancel;
        };

    [Fact]
    public void Subscribed_handlers_receive_the_event_and_the_Cancel_one_sets_comes_back() {
        m_events.IRMTAgentEventChanged += Handler("first");
        m_events.IRMTAgentEventChanged += Handler("second", setsCancel: true);

        Assert.True(m_agent.Fire(IRMTAgentEventCodeEnum.E_IRMT_EVENT_STATE_CHANGE));
        Assert.Equal(new[] { "first E_IRMT_EVENT_STATE_CHANGE", "second E_IRMT_EVENT_STATE_CHANGE" }, m_received);
    }

    [Fact]
    public void Unsubscribing_removes_only_that_handler_and_one_never_subscribed_changes_nothing() {
        _IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler first = Handler("first"), never = Handler("never");
        // Removing a handler before any was added must not throw, even though the provider has no
        // connection yet.
        m_events.IRMTAgentEventChanged -= never;
        m_events.IRMTAgentEventChanged += first;
        m_events.IRMTAgentEventChanged += Handler("second");
        m_events.IRMTAgentEventChanged -= never;
        Assert.Equal(2, m_agent.SinkCount);

        m_events.IRMTAgentEventChanged -= first;
        m_agent.Fire(IRMTAgentEventCodeEnum.E_IRMT_EVENT_SERVICE_STOP);
        Assert.Equal(1, m_agent.SinkCount);
        Assert.Equal(new[] { "second E_IRMT_EVENT_SERVICE_STOP" }, m_received);
    }

    [Fact]
    public void Dispose_unadvises_every_sink_and_so_does_the_finalizer_of_a_provider_never_disposed() {
        m_events.IRMTAgentEventChanged += Handler("first");
        m_events.IRMTAgentEventChanged += Handler("second");

        ((IDisposable)m_events).Dispose();
        Assert.Equal(0, m_agent.SinkCount);

        // The provider made in the helper is unreachable once the helper returns, so a full
        // collection followed by waiting for finalizers runs its finalizer, which unadvises the
        // one sink.
        IRMTAgentServerStandIn agent = SubscribedThroughAProviderNobodyKeeps();
        Assert.Equal(1, agent.SinkCount);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Equal(0, agent.SinkCount);
    }

    /// <summary>
    /// NoInlining keeps the provider in this method's own frame, so the JIT cannot leave it
    /// reachable from the test method's stack when GC.Collect runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    IRMTAgentServerStandIn SubscribedThroughAProviderNobodyKeeps() {
        IRMTAgentServerStandIn agent = new IRMTAgentServerStandIn("1.0");
        ((_IRMTAgentSinkEvent_Event)Activator.CreateInstance(m_events.GetType(), agent)).IRMTAgentEventChanged += Handler("dropped");
        return agent;
    }
}
