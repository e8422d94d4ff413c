using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Base of the diagnostics data of a PubSub element.
    /// </summary>
    public class PubSubElementDiagnosticsEventArgs : EventArgs
    {
    }
}
