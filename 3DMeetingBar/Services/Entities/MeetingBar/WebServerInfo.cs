/*
 * Holds a single web server URI as a string.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class WebServerInfo
    {
        public string webServerUri { get; set; }
    }
}
