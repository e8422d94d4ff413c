/*
 * Numeric event identifiers for the gateway, each tagged with an EventLogDescription attribute
 * that gives its text, a System.Diagnostics EventLogEntryType severity and an Enabled flag. Values
 * are grouped by hundreds: 1xx for gateway state and configuration, 2xx for ABCC IO data alive
 * counter and status flags, 3xx for ABCC state, and 4xx for heartbeat commands. Every Warning and
 * Error entry is Enabled, while routine acknowledgments and status flag changes are not.
 */
using System.Diagnostics;
using TORRELIO.Common;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// The explicit int base and explicit member values keep each identifier's number fixed, so
    /// reordering or inserting members does not shift existing ids.
    /// </summary>
    public enum GatewayEventId : int
    {
        [EventLogDescription(
            Description = "The gateway has changed state.",
            EntryType = EventLogEntryType.Information,
            Enabled = true)]
        Gateway_StateChanged = 101,

        [EventLogDescription(
            Description = "The gateway is in the Error state.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        Gateway_StateError = 102,

        [EventLogDescription(
            Description = "The gateway instance's configuration.",
            EntryType = EventLogEntryType.Information,
            Enabled = true)]
        Gateway_Configuration = 103,

        /// <summary>
        /// The alive counter has three outcomes: acknowledged in time (201, Information, disabled),
        /// acknowledged late (202, Warning) and never acknowledged (203, Error).
        /// </summary>
        [EventLogDescription(
            Description = "The PLC acknowledged the alive counter change.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_AliveAck = 201,

        [EventLogDescription(
            Description = "The PLC acknowledged the alive counter change but it took a longer time than expected.",
            EntryType = EventLogEntryType.Warning,
            Enabled = true)]
        AbccIOData_AliveLateAck = 202,

        [EventLogDescription(
            Description = "The alive counter change acknowledgment timed out.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        AbccIOData_AliveTimeout = 203,

        /// <summary>
        /// These four entries cover both status flags, IT to PLC and PLC to IT, as seen from each
        /// direction, giving ids 204 to 207; all are Information and disabled.
        /// </summary>
        [EventLogDescription(
            Description = "Direction IT to PLC: The status flag for messages from IT to PLC changed value.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_ItToPlc_StatusItToPlcChanged = 204,

        [EventLogDescription(
            Description = "Direction PLC to IT: The status flag for messages from IT to PLC changed value.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_PlcToIt_StatusItToPlcChanged = 205,

        [EventLogDescription(
            Description = "Direction IT to PLC: The status flag for messages from PLC to IT changed value.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_ItToPlc_StatusPlcToItChanged = 206,

        [EventLogDescription(
            Description = "Direction PLC to IT: The status flag for messages from PLC to IT changed value.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_PlcToIt_StatusPlcToItChanged = 207,

        /// <summary>
        /// Ids 208 and 209 are the success and timeout outcomes of a status flag acknowledgment
        /// from the PLC; only the timeout is enabled.
        /// </summary>
        [EventLogDescription(
            Description = "The PLC acknowledged the status flag change.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccIOData_ItToPlc_MessageAck = 208,

        [EventLogDescription(
            Description = "The status flag change acknowledgment from the PLC timed out.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        AbccIOData_ItToPlc_MessageTimeout = 209,

        /// <summary>
        /// Besides the general state change, the ERROR and EXCEPTION states each get their own
        /// Error-level id.
        /// </summary>
        [EventLogDescription(
            Description = "The ABCC state has changed.",
            EntryType = EventLogEntryType.Information,
            Enabled = true)]
        AbccMessage_StateChanged = 301,

        [EventLogDescription(
            Description = "The ABCC is in the ERROR state.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        AbccMessage_StateError = 302,

        [EventLogDescription(
            Description = "The ABCC is in the EXCEPTION state.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        AbccMessage_StateException = 303,

        /// <summary>
        /// Heartbeat entries follow the same pattern as 201 to 203: an in-time acknowledgment is
        /// disabled, a late one is a Warning and a timeout is an Error.
        /// </summary>
        [EventLogDescription(
            Description = "The gateway acknowledged the heartbeat.",
            EntryType = EventLogEntryType.Information,
            Enabled = false)]
        AbccCommand_HeartbeatAck = 401,

        [EventLogDescription(
            Description = "The gateway acknowledged the heartbeat but it took a longer time than expected.",
            EntryType = EventLogEntryType.Warning,
            Enabled = true)]
        AbccCommand_HeartbeatLateAck = 402,

        [EventLogDescription(
            Description = "The heartbeat acknowledgment timed out.",
            EntryType = EventLogEntryType.Error,
            Enabled = true)]
        AbccCommand_HeartbeatTimeout = 403
    }
}
