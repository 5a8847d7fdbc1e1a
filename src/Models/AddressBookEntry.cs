/*
 * One address book entry: a profile identifier and a display name.
 */
namespace Nimbus.Core.Models
{
    public class AddressBookEntry
    {
        public string ProfileIdentifier { get; set; }
        public string ProfileName { get; set; }
    }
}
