/*
 * One lite account: an email address and an integer transfer limit.
 */
namespace Nimbus.Core.Models
{
    public class LiteAccountEntry
    {
        public string EmailAddress { get; set; }

        public int TransferLimit { get; set; }
    }
}
