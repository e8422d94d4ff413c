/*
 * Five gateway states with implicit values 0 to 4; Disconnected is the default value.
 */
namespace TORRELIO.AnybusNetGateway
{
    public enum GatewayStatus
    {
        Disconnected,
        Connected,
        PreOperational,
        Operational,
        Error,
    }
}
