/*
 * Pairs a profile name with an untyped identifier, and ToString returns only the name.
 */
namespace Nimbus.Core.Models
{
    public class ComboListItem
    {
        public string ProfileName { get; set; }
        public object ProfileIdentifier { get; set; }

        public override string ToString()
        {
            return ProfileName;
        }
    }
}
