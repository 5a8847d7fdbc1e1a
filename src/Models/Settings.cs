/*
 * The server address and API key that SettingsHelper reads and writes.
 */
namespace Nimbus.Core.Models
{
    public class Settings
    {
        public string Server { get; set; }
        public string ApiKey { get; set; }
    }
}
