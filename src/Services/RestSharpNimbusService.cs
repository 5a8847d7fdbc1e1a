/*
 * Implements the Nimbus service interface over HTTP against one server. A single RestClient
 * handles the API calls, and a raw HttpWebRequest handles the liveness probe. Every API call
 * except IsEndpointOnline first requires a non-empty key; without one it returns false or null
 * without any network call. The key is sent in an X-API-USER header. Constructing an instance
 * changes process-wide ServicePointManager settings: it forces TLS 1.2 and adds a certificate
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Newtonsoft.Json.Serialization;
using System.Security.Cryptography.X509Certificates;
using Nimbus.Core.Models;
using Nimbus.Core.Interfaces;

namespace Nimbus.Core.Services
{


public class RestSharpNimbusService : INimbusService
{
    private const string API = "api/v1";
    private string _apiKey { get; set; }
    private string _server { get; set; }
    private readonly RestClient RestClient;

    public RestSharpNimbusService(string server, string apiKey)
    {
        //Make sure the server ends with a /
        _server = server.EndsWith("/") ? server : server + "/";
        _apiKey = apiKey;
        // CreateClient runs after _server is normalised because the RestClient takes it as its
        // base URL.
        RestClient = CreateClient();
    }

    /// <summary>
    /// Returns true if the Nimbus Daemon is online and able to handle requests
    /// </summary>
    /// <returns></returns>
    public bool IsNimbusRunning()
    {
        var request = (HttpWebRequest)WebRequest.Create(_server + @"swagger/index.html");
        request.Timeout = 15000;
        request.Method = "HEAD";
        // This callback applies only to this request and accepts a certificate only when there are
        // no policy errors.
        request.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (WebException)
        {
            // Timeouts and non-success statuses surface as WebException, so all of these end up as
            // false.
            return false;
        }
    }


    public bool IsNimbusTokenOk()
    {
        if (string.IsNullOrEmpty(_apiKey))
            return false;
        
        var request = new RestRequest("api/v1/addressbook");
        request.AddHeader("X-API-USER", _apiKey);
        var response = RestClient.Get(request);
        // Any status other than 401 counts as a working token, including server errors.
        return (response.StatusCode != HttpStatusCode.Unauthorized);
    }

    /// <summary>
    /// Retrieves a list of Nimbus address book entries that have been defined. 
    /// </summary>
    /// <returns></returns>
    public IEnumerable<AddressBookEntry> GetAddressBookEntries()
    {
        if (string.IsNullOrEmpty(_apiKey))
            return null;
        
        var request = new RestRequest("api/v1/addressbook");
        request.AddHeader("X-API-USER", _apiKey);
        var response = RestClient.Get(request);
        // Callers get null both when there is no key and when the response fails, so they must
        // null-check the result.
        if (response.IsSuccessful)
            return JsonConvert.DeserializeObject<IEnumerable<AddressBookEntry>>(response.Content);
        else
            return null;
    }


    public IEnumerable<LiteAccountEntry> GetLiteAccounts()
    {
        if (string.IsNullOrEmpty(_apiKey))
            return null;
        
        // Follows the same pattern as GetAddressBookEntries, but calls the liteaccount endpoint.
        var request = new RestRequest("api/v1/liteaccount");
        request.AddHeader("X-API-USER", _apiKey);
        var response = RestClient.Get(request);
        if (response.IsSuccessful)
            return JsonConvert.DeserializeObject<IEnumerable<LiteAccountEntry>>(response.Content);
        else
            return null;
    }

    private RestClient CreateClient()
    {
        var restClient = new RestClient(_server);
        //Enable TLS 1.2 support
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        // Each construction adds another copy of this handler to the process-wide callback. Every
        // copy accepts a certificate only when there are no policy errors.
        ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        return restClient;
    }

    /// <summary>
    /// Sends a file with the given file name and data to the end profile id
    /// </summary>
    /// <param name="profileIdentifier">the account's profile identifier</param>
    /// <param name="fileName">the file name</param>
    /// <param name="data">the raw file data</param>
    /// <returns>Whether the send was successful</returns>
    public bool Send(string profileIdentifier, string fileName, byte[] data)
    {
        if (String.IsNullOrEmpty(_apiKey))
            return false;        

        // Base64 grows the payload by a third, so 300 bytes become 400 characters. Null data makes
        // Convert throw rather than return false.
        string dataEncoded = Convert.ToBase64String(data);
        var request = new RestRequest("api/v1/file/send");
        request.AddHeader("X-API-USER", _apiKey);
        request.AddHeader("X-ORIGIN", "NIMBUSOFFICE.WORD");
        // The anonymous object's property names become the JSON keys profileIdentifier, fileName
        // and data.
        request.AddJsonBody(new { profileIdentifier, fileName, data = dataEncoded });
        var response = RestClient.Post(request);
        return response.IsSuccessful;
    }

    public bool IsEndpointOnline(string profileIdentifier)
    {
        // Unlike the other calls, this one runs without checking the key first, and it inserts the
        // identifier directly into the path.
        var request = new RestRequest("api/v1/addressbook/" + profileIdentifier + "/isonline");
        request.AddHeader("X-API-USER", _apiKey);
        var response = RestClient.Get(request);
        if (response.IsSuccessful)
            return Convert.ToBoolean( response.Content.Replace("\"", "") );
        else
            return false;
    }



}


}
