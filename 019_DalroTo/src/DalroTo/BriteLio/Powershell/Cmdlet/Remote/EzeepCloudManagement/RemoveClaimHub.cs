/*
 * Removes a connector from the ezeep admin portal. The connector is chosen by a piped connector,
 * an Id string or a serial number. A connector Guid is resolved first: the piped connector's Id is
 * tried, then the parsed Id parameter, and if neither gives a non-empty Guid the connector is
 * looked up by Serial. The session token is then renewed if it is no longer valid, the delete
 * request is sent, and the response status is written. A FlurlHttpException goes to HandleError
 * and is rethrown only when HandleError returns false.
 */
using System;
using System.Management.Automation;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Flurl.Http;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway.Exceptions;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.EzeepCloudManagement
{
    [Cmdlet("Remove", NounPrefix + "ClaimEzpHub")]
    public class RemoveClaimHub : ClaimCmndlet
    {
        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "ByConnectorId")]
        public string Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "ByConnectorSerial")]
        public string Serial { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "piped")]
        public EzpConnector Connector { get; set; }

        /// <summary>
        /// Returns Guid.Empty when no usable id exists. For example, the Id "abc" fails to parse,
        /// which sends ProcessRecordAsync into the serial lookup.
        /// </summary>
        private Guid CreateModelFromParams()
        {
            // When Connector is null, the null-conditional gives null, the pattern fails, and the
            // Id parameter is tried next.
            if (Connector?.Id is Guid id && !id.Equals(default))
            {
                return Connector.Id;
            }

            if (Guid.TryParse(this.Id, out Guid connectorId) && !connectorId.Equals(default))
            {
                return connectorId;
            }

            return default;
        }

        protected override async Task ProcessRecordAsync()
        {
            Guid id = this.CreateModelFromParams();

            // connector id not set -> find connector by serial
            if (id.Equals(default))
            {
                // The lookup receives the empty id together with Serial, so the serial is what
                // identifies the connector here.
                EzpConnector fetchedConnector =
                    await new EzpAdminPortal(this.Verbose)
                        .GetFreshConnector(id, null, Serial, TokenSource.Token);
                // A missing connector, or one without an id, stops the cmdlet before any delete
                // request is made.
                if (fetchedConnector is null || fetchedConnector.Id.Equals(default))
                {
                    throw new ConnectorNotFoundException();
                }

                id = fetchedConnector.Id;
            }

            // Only the token refresh and the delete are covered by the catch, so lookup failures
            // above are not passed to HandleError.
            try
            {
                // refresh jwt token, when invalid
                if (!EzpSession.Instance.IsTokenValid())
                {
                    IEzpSession session = EzpSession.Instance;
                    EzpToken token = await EzpSession.Instance.LoginTool.GetToken(TokenSource.Token);
                    session.Token = token;
                }

                // execute web request
                HttpResponseMessage result =
                    await new EzpAdminPortal(this.Verbose)
                        .Delete(id, TokenSource.Token);

                // write info
                await WriteResult(result);
            }
            catch (FlurlHttpException e)
            {
                // The resolved id is passed as the context for the error handling.
                if (!await this.HandleError(e, id.ToString()))
                    throw;
            }
        }

        private async Task WriteResult(HttpResponseMessage result)
        {
            // A null response or 204 No Content has no body to show. The message is printed only
            // when -Verbose was bound explicitly.
            if (result == null || result.StatusCode == HttpStatusCode.NoContent)
            {
                if (this.MyInvocation.BoundParameters.ContainsKey("Verbose"))
                {
                    WriteObject("Empty server response.");
                }

                return;
            }

            HttpStatusCode statusCode = result.StatusCode;
            string content = await result.Content.ReadAsStringAsync();

            // The output has the form "status - body", for example "NotFound - " followed by the
            // response text.
            WriteObject(string.Format("{0} - {1}", statusCode, content));
        }
    }
}
