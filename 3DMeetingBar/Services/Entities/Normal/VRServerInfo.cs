/*
 * Describes one server by name, IP and port, with the port kept as text.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class VRServerInfo
    {
        public string serverName { get; set; }
        public string serverIp { get; set; }
        public string serverPort { get; set; }
    }
}
