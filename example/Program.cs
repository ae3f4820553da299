using System;
using System.Reflection;
using System.Runtime.InteropServices;
using IRMTAgentLib;
using IRMTAgentStubs;

// On Windows a caller writes `IRMTAgentApi agent = new IRMTAgentApi();` and gets the IRMT agent's COM server.
IRMTAgentServerStandIn agent = new IRMTAgentServerStandIn("1.2.0");

agent.SetNeverSleepParam(IRMTAgentFeatureEnum.E_AUDIO, 1);
agent.SetNeverSleepParam(IRMTAgentFeatureEnum.E_DONOTDISTURB, 1);
agent.GetNeverSleepParam(IRMTAgentFeatureEnum.E_AUDIO, out int audio);
agent.GetNeverSleepParam(IRMTAgentFeatureEnum.E_DONOTDISTURB, out int dnd);
Console.WriteLine($"E_AUDIO={audio} E_DONOTDISTURB={dnd}");
// 22 * 60 = 1320 and 7 * 60 = 420. Start may exceed end, and both are stored as given.
agent.SetDoNotDisturbTimeInterval(22 * 60, 7 * 60);
agent.GetDoNotDisturbTimeInterval(out uint start, out uint end);
Console.WriteLine($"do not disturb from minute {start} to minute {end}");
agent.GetNeverSleepApiVersion(out string version);
Console.WriteLine($"API version {version}");

// What the runtime does for `agent.IRMTAgentEventChanged += ...` on a COM object: it creates the event provider.
ComEventInterfaceAttribute events = typeof(_IRMTAgentSinkEvent_Event).GetCustomAttribute<ComEventInterfaceAttribute>();
// The agent passed here is the object whose connection point the provider's sinks are advised on.
_IRMTAgentSinkEvent_Event provider = (_IRMTAgentSinkEvent_Event)Activator.CreateInstance(events.EventProvider, agent);

_IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler first = (IRMTAgentEventCodeEnum code, ref bool cancel) =>
    Console.WriteLine($"first handler received {code}");
_IRMTAgentSinkEvent_IRMTAgentEventChangedEventHandler second = (IRMTAgentEventCodeEnum code, ref bool cancel) => {
    Console.WriteLine($"second handler received {code}, sets Cancel");
    cancel = true;
};
// Removing a handler that was never added does nothing, so sinks below counts only the two added.
provider.IRMTAgentEventChanged -= first;
provider.IRMTAgentEventChanged += first;
provider.IRMTAgentEventChanged += second;
Console.WriteLine($"sinks: {agent.SinkCount}");
// Both handlers share one Cancel, and second sets it, so both fires print True.
Console.WriteLine($"Cancel: {agent.Fire(IRMTAgentEventCodeEnum.E_IRMT_EVENT_UPDATE_AVAILABLE)}");
Console.WriteLine($"Cancel: {agent.Fire(IRMTAgentEventCodeEnum.E_IRMT_EVENT_STATE_CHANGE)}");

provider.IRMTAgentEventChanged -= second;
// Only first is left and it never sets Cancel, so this prints False and sinks is 1.
Console.WriteLine($"Cancel: {agent.Fire(IRMTAgentEventCodeEnum.E_IRMT_EVENT_SERVICE_STOP)}");
Console.WriteLine($"sinks: {agent.SinkCount}");

// What the runtime does when it releases the COM object. Removing the last handler instead would end in
// Marshal.ReleaseComObject, which only Windows has.
((IDisposable)provider).Dispose();
// Dispose unadvised the remaining sink, so this prints 0.
Console.WriteLine($"sinks: {agent.SinkCount}");
