using Nimbus.Core.Models;
using System.Collections.Generic;

namespace Nimbus.Core.Interfaces
{
    public interface INimbusService
    {
        /// <summary>
        /// Returns true if the Nimbus Daemon is online and able to handle requests
        /// </summary>
        /// <returns></returns>
        bool IsNimbusRunning();

        /// <summary>
        /// Tests whether the current API token is active and able to handle requests
        /// P.S. This is different to the IsNimbusRunning function
        /// </summary>
        /// <returns></returns>
        bool IsNimbusTokenOk();

        /// <summary>
        /// Retrieves a list of Nimbus address book entries that have been defined. 
        /// </summary>
        /// <returns></returns>
        IEnumerable<AddressBookEntry> GetAddressBookEntries();

        /// <summary>
        /// Retrieves a list of Nimbus lite accounts
        /// </summary>
        /// <returns>List of lite accounts</returns>
        IEnumerable<LiteAccountEntry> GetLiteAccounts();

        /// <summary>
        /// Returns whether the endpoint with the given profile identifier is online
        /// </summary>
        /// <returns></returns>
        bool IsEndpointOnline(string profileIdentifier);

        /// <summary>
        /// Sends a file with the given file name and data to the end profile id
        /// </summary>
        /// <param name="profileIdentifier">the account's profile identifier</param>
        /// <param name="fileName">the file name</param>
        /// <param name="data">the raw file data</param>
        /// <returns>Whether the send was successful</returns>
        bool Send(string profileIdentifier, string fileName, byte[] data);
    }
}
