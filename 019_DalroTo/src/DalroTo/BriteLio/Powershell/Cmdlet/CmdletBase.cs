/*
 * Base for PowerShell cmdlets that turn bound parameters into a validated request model, send it
 * to the hub's versioned HTTP API through Flurl, and write the result to the pipeline.
 * ProcessRecordAsync drives each record in a fixed order: SetUpUri resolves a remote connector
 * when one is named and builds the client, then GetOrigin, model creation and validation, the
 * subclass's Execute and ProcessResult run. HTTP failures go first to the remote handler, which
 * can log in again, look the connector up again and re-run the whole pass. Otherwise they go to
 * the local handler, which turns error bodies into translated exception text. State is shared
 * through the EzpSession and PowershellSession singletons and through a per-record retry counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway.Exceptions;
using DalroTo.BriteLio.Powershell.Cmdlet.Remote;
using DalroTo.BriteLio.Powershell.Extensions;
using Newtonsoft.Json;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Tasks;
using Flurl;
using Flurl.Http.Content;
using System.ComponentModel.DataAnnotations;
using BriteLio.Powershell.Properties;
using BriteLio.Transport.Translation;
using DalroTo.BriteLio.Powershell.Exceptions;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
    public abstract class CmdletBase<TParam, TResult> : AsyncPsCmdletBase where TParam : class, new() where TResult : class
    {
        /// <summary>
        /// Together with Version1, this gives the leading api/v1 segments of every URL that
        /// CreateFlurlClient builds.
        /// </summary>
        private const string Api = "api";
        private const string Version1 = "v1";
        
        /// <summary>
        /// One Translations instance is shared by all cmdlet instances and is built on the first
        /// translation lookup.
        /// </summary>
        private static readonly Lazy<Translations> TranslationsLazy =
            new Lazy<Translations>(() => new Translations());

        protected readonly string ControllerName;
        private readonly string _method;
        /// <summary>
        /// Passed to SetQueryParams when SetUpUri builds the client for this cmdlet.
        /// </summary>
        private readonly object[] _query;
        /// <summary>
        /// HandleHttpErrorsRemoteHub checks this against 3 for 401/404 retries and against 2 for
        /// 500 retries.
        /// </summary>
        private short counter;

        protected IFlurlClient FlurlClient;
        protected Translations Translations => TranslationsLazy.Value;

        /// <summary>
        /// Set by GetOrigin on each pass before the parameter model is built; null unless a
        /// subclass overrides GetOrigin.
        /// </summary>
        protected TParam Origin;

        [Parameter(ValueFromPipeline = false, Mandatory = false)]
        public string Proxy { get; set; }

        [Parameter(ValueFromPipeline = false, Mandatory = false)]
        public virtual string ConnectorName { get; set; }
        
        [Parameter(ValueFromPipeline = false, Mandatory = false)]
        public virtual string ConnectorSerial { get; set; }

        /// <summary>
        /// Guid.Empty, the default, is treated as not given in both connector checks.
        /// </summary>
        [Parameter(ValueFromPipeline = false, Mandatory = false)]
        public virtual Guid ConnectorId { get; set; }

        protected CmdletBase(string controllerName, string method, params object[] querySegments)
        {
            ControllerName = controllerName;
            _method = method;
            _query = querySegments;
        }

        protected override async Task ProcessRecordAsync()
        {
            // Counts every pass through this method, including the retries started from the remote
            // error handler, which call it again. It is reset when a pass ends, so each record
            // gets its own count.
            counter++;

            TParam param = null;
            
            try
            {
                // Must run before Execute: it sets ServiceUriBase for remote connectors, and
                // CreateFlurlClient throws when that base is blank.
                await SetUpUri(TokenSource.Token);
                Origin = await GetOrigin(TokenSource.Token);

                param = CreateModelFromParamsAndValidate();
                TResult result = await Execute(param, TokenSource.Token);
                WriteVerbose(JsonConvert.SerializeObject(result));
                ProcessResult(result);
            }
            catch (FlurlHttpException httpException)
            {
                // Without call details neither handler can read a status code, so the original
                // exception goes up unchanged.
                if(httpException.Call == null)
                    throw;

                // True means a retry pass has already run inside the handler, so this pass ends
                // without output of its own.
                if (await HandleHttpErrorsRemoteHub(httpException, TokenSource.Token))
                    return;

                // This handler throws a translated exception when it can build one; if it returns,
                // the original exception is rethrown.
                HandleErrorMethodLocalHub(httpException);
                throw;
            }
            catch (PsValidationException e)
            {
                // ThrowItemNotFound always throws, so nothing runs after it in this catch.
                ThrowItemNotFound(e);
            }
            catch (ValidationException e)
            {
                var message = Translate(e.Message);
                // When there is no translation the text comes back unchanged, and the original
                // exception is rethrown to keep its stack.
                if (e.Message.Equals(message))
                    throw;

                throw new ValidationException(message);
            }
            catch (ConnectorNotFoundException e)
            {
                // TrySetUpRemoteHub throws this only after setting Selected to null, so the target
                // object here is null; it is reported as a non-terminating error.
                ErrorRecord errorRecord = new ErrorRecord(e, e.Message, ErrorCategory.ObjectNotFound, EzpSession.Instance.Selected);
                WriteError(errorRecord);
            }
            finally
            {
                counter = 0;
            }
        }

        private void HandleErrorMethodLocalHub(FlurlHttpException httpException)
        {
            // With no response there is no body to parse, so only the exception's own message is
            // translated and thrown.
            if(httpException?.Call?.Response == null)
                throw new Exception(String.Join("\n", Translate(new List<string>() {httpException?.Message})));
            
            // A 401 only adds an authentication error record; the body is still parsed and a more
            // detailed exception may follow.
            if (httpException?.Call?.Response?.StatusCode == 401)
            {
                string errorId = "ERROR_UNAUTHORIZED";
                var exception = new UnauthorizedAccessException(Translate(errorId));
                    
                WriteError(new ErrorRecord(exception, errorId, ErrorCategory.AuthenticationError, null));
            }

            IEnumerable<string> translations = new string[] { };
            try
            {
                // Blocks on the read because this method is synchronous.
                var responseBody = httpException.Call?.Response?.ResponseMessage?.Content?.ReadAsStringAsync().Result;
                
                if (String.IsNullOrWhiteSpace(responseBody))
                {
                    WriteVerbose("Response is empty.");
                    return;
                }

                WriteVerbose(responseBody);
                
                var errors = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseBody);
                IEnumerable<string> errorList = errors.ExtractErrorDetail();
                var list = errorList.ToList();
                // Keeps every entry but the last two when there are at least three, otherwise only
                // the first: 5 entries give range 3, while 2 entries give 0, which becomes 1. With
                // an empty list GetRange throws, and the catch leaves translations empty.
                var range = 1;
                if (list.Count - 2 >= 1)
                    range = list.Count - 2;

                translations = Translate(list.GetRange(0, range));
                
            }
            catch (Exception)
            {
                // just try
            }
            
            // The original HTTP exception is kept as the inner exception.
            if (translations.Any())
                throw new Exception(string.Join("\n", translations), httpException);

            
            // Fallback when the body gave nothing usable; if this is empty too, the method returns
            // and the caller rethrows.
            translations = Translate(httpException.ExtractErrorMessage(Verbose));
                    
            if (translations.Any())
                throw new Exception(string.Join("\n", translations), httpException);
        }

        private async Task<bool> HandleHttpErrorsRemoteHub(FlurlHttpException httpException, CancellationToken cancellationToken)
        {
            // No connector parameter and no management URL on the selected connector means the
            // local hub, so remote retries don't apply.
            if (String.IsNullOrWhiteSpace(ConnectorSerial)
                && String.IsNullOrWhiteSpace(ConnectorName)
                && ConnectorId == default(Guid)
                && String.IsNullOrWhiteSpace(EzpSession.Instance.Selected?.ManagementUrl))
                return false;

            WriteVerbose($"HttpStausCode: {httpException.Call.Response?.StatusCode}");
            switch (httpException.Call.Response?.StatusCode)
            {
                case 401: //Token isn't valid 
                case 404: //Device has a new manament url
                    // The counter goes up on each pass, so the third failing pass stops here and
                    // at most two retries are started for 401/404.
                    if (counter >= 3) 
                        return false;
                    await RefreshUrlAndTokenAndTryAgain(cancellationToken);
                    return true;
                case 403:
                    var content = await httpException.Call.Response.ResponseMessage.Content.ReadAsStringAsync();

                    // Writes an error record and falls out of the switch, returning false, so the
                    // local handler still runs afterwards.
                    if (content.Contains("hub-unavailable"))
                    {
                        string message = "The Hub is currently unavailable";
                        var exception = new Exception(message);
                        
                        WriteError(new ErrorRecord(exception, message, ErrorCategory.InvalidResult, null));
                        break;
                    }

                    // Only an expired token triggers a new login; any other 403 returns false.
                    if (!content.Contains("TokenExpired"))
                        break;
                    await RefreshUrlAndTokenAndTryAgain(cancellationToken);
                    return true;
                case 500:
                    // Re-runs the pass once without logging in again: the first pass has counter 1
                    // and retries, the second has counter 2 and stops.
                    if (counter >= 2)
                        return false;
                    await ProcessRecordAsync();
                    return true;
            }

            return false;
        }

        private async Task RefreshUrlAndTokenAndTryAgain(CancellationToken ct)
        {
            // Clearing the cached connectors and selection makes the next lookup go back to the
            // portal.
            EzpSession.Instance.Connectors = null;
            EzpSession.Instance.Selected = null;
            if (Verbose)
                WriteObject("Starting ezwinlogin tool to get token.");
            // Gets a new token even if the current one is still valid.
            EzpSession.Instance.Token = await new EzpLoginTool().GetToken(ct);

            await RefreshConnectors(ct);
            await RefreshConnectors(ct);
            // The re-run pass goes through ProcessRecordAsync again, so it raises the counter that
            // limits further retries.
            await ProcessRecordAsync();
        }

        protected async Task SetUpUri(CancellationToken ct)
        {
            // Remote setup must come first because it sets the ServiceUriBase that the client is
            // built from.
            await TrySetUpRemoteHub(ct);
            FlurlClient = CreateFlurlClient(ControllerName, _method, _query);
        }

        protected async Task TrySetUpRemoteHub(CancellationToken cancellationToken)
        {
            // Any connector parameter switches to remote mode; an empty ConnectorName or
            // ConnectorSerial still counts because only null is checked here.
            if (ConnectorId != default(Guid) || ConnectorName != null || ConnectorSerial != null)
            {
                // A new token is fetched only when the cached one is no longer valid.
                if (!EzpSession.Instance.IsTokenValid())
                {
                    EzpSession.Instance.Token = await EzpSession.Instance.LoginTool.GetToken(TokenSource.Token);
                }

                if (Verbose)
                    WriteObject("Get fresh url.");
                // Cleared before the lookup, so a base URI left from an earlier connector is not
                // reused if the lookup throws.
                PowershellSession.Instance.ServiceUriBase = null;
                EzpAdminPortal portal = new EzpAdminPortal(Verbose);
                EzpSession.Instance.Selected = await portal.GetConnector(
                    ConnectorId,
                    ConnectorName,
                    ConnectorSerial,
                    TokenSource.Token
                );

                if (EzpSession.Instance.Selected == null)
                {
                    if (Verbose)
                        WriteObject("No connector found");
                    throw new ConnectorNotFoundException();
                }

                if (Verbose)
                    WriteObject("Getting managed url. ");
                // The managed URL of the chosen connector becomes the base URI for every client
                // that CreateFlurlClient builds afterwards.
                PowershellSession.Instance.ServiceUriBase = await portal.GetManagedUrl(EzpSession.Instance.Selected,
                    cancellationToken);
            }
        }

        private async Task RefreshConnectors(CancellationToken cancellationToken)
        {
            EzpSession.Instance.Connectors = null;
            EzpSession.Instance.Selected = null;
            await TrySetUpRemoteHub(cancellationToken);
        }

        private void ThrowItemNotFound(PsValidationException e)
        {
            // The translated text is used as a format string, with the exception's type name
            // filling its placeholder.
            var itemNotFound = Translate(TranslationKey.ITEM_NOT_FOUND.ToString());
            var typename = e.GetTypeName();

            throw new ValidationException(string.Format(itemNotFound, typename));
        }

        /// <summary>
        /// Default has no origin; overrides can load one with GetOriginAsync.
        /// </summary>
        public virtual async Task<TParam> GetOrigin(CancellationToken ct)
        {
            return await Task.FromResult((TParam) null);
        }

        /// <summary>
        /// Uses this cmdlet's controller with a different method and query, sends a GET and
        /// deserializes the JSON body to T.
        /// </summary>
        public async Task<T> GetOriginAsync<T>(string method, CancellationToken ct, params object[] querySegments)
        {
            var flurlClient = CreateFlurlClient(ControllerName, method, querySegments);

            var request = flurlClient.Request();

            var resultObject = await request.GetJsonAsync<T>(cancellationToken: ct);
            return resultObject;
        }

        private TParam CreateModelFromParamsAndValidate()
        {
            var model = CreateModelFromParams();
            if (model != null)
                Validator.ValidateObject(model, new ValidationContext(model), true);
            return model;
        }

        /// <summary>
        /// Returning null skips validation, and Execute then receives null.
        /// </summary>
        protected virtual TParam CreateModelFromParams()
        {
            return null;
        }


        protected abstract Task<TResult> Execute(TParam param, CancellationToken ct);

        protected virtual void ProcessResult(TResult result)
        {
            // Null and Void results write nothing to the pipeline.
            if (result == null || result is Void)
                return;
            if (result is ResultDictionary dictionary)
                ProcessErrorResult(dictionary);
            else
                WriteObject(result);
        }

        protected void ProcessErrorResult(ResultDictionary dictionary)
        {
            WriteObject(TransformResultDictionaryIntern(dictionary));
        }

        protected virtual IEnumerable<string> Translate(IEnumerable<string> keys)
        {
            // Null keys give null instead of an empty sequence; blank entries are dropped and
            // translation runs lazily when the result is enumerated.
            if (keys == null)
                return null;
            return keys.Where(str => !String.IsNullOrWhiteSpace(str)).Select(Translate);
        }

        protected string Translate(string message)
        {
            // The language comes from the saved settings, not from the PowerShell culture.
            return Translations.GetTranslation(Settings.Default.Language, message);
        }


        protected virtual object TransformResultDictionaryIntern(ResultDictionary dict)
        {
            // Each value is read as a sequence of objects, turned into strings and translated; a
            // value that is not such a sequence gives a null list for its key.
            return dict.Select(e =>
                new KeyValuePair<string, IEnumerable<string>>(e.Key, Translate((e.Value as IEnumerable<object>)?.Select(v => v.ToString()))));
        }

        protected override void StopProcessing()
        {
            // Cancelling the shared token stops pending awaits when PowerShell stops the pipeline,
            // for example on Ctrl+C.
            TokenSource.Cancel();
            base.StopProcessing();
        }

        protected Stream GetFileStream(string path)
        {
            // File.Exists resolves a relative path against the process working directory, which
            // can differ from the PowerShell location used as the fallback.
            if (File.Exists(path))
                return new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            return new System.IO.FileStream((System.IO.Path.Combine(SessionState.Path.CurrentFileSystemLocation.ToString(), path)), System.IO.FileMode.Open, System.IO.FileAccess.Read);
        }

        protected IFlurlClient CreateFlurlClient(string controller, string method, params object[] querySegments)
        {
            if (String.IsNullOrWhiteSpace(PowershellSession.Instance.ServiceUriBase))
                throw new Exception(
                    "Uri to the Hub is not set. Call Set-MibeZaUri or select a remote device via -ConnectorName or -ConnectorSerial.");

            // For example, a base of hub/ with controller Tasks and method GetResult gives
            // hub/api/v1/Tasks/GetResult followed by the query segments.
            var path = (PowershellSession.Instance.ServiceUriBase ?? string.Empty).TrimEnd('/') + "/" +
                       Url.Combine(Api, Version1, controller, method).SetQueryParams(querySegments);
            WriteVerbose(path);

            var clientFactory = new HubHttpClientFactory();
            return clientFactory.CreateFlurlClient(null, path);
        }


        protected async Task HandleTask(TaskReference param, CancellationToken ct)
        {
            if (param == null)
                return;

            TaskResult taskResult;
            // Polls with no client-side delay; the loop ends only when the task completes, the
            // request fails or the token is cancelled.
            do
            {
                taskResult = await CreateFlurlClient("Tasks", "GetResult", new KeyValuePair<string, string>("TaskId", param.TaskId), new KeyValuePair<string, TimeSpan>("TimeOut", param.TimeOut))
                    .Request().GetJsonAsync<TaskResult>(cancellationToken: ct);
            }
            while (!taskResult.HasCompleted);

            // The errors of a failed task are written as ordinary output, not as error records.
            if (taskResult.HasFailed)
            {
                WriteObject(taskResult.Errors);
            }
        }

        public async Task<IFlurlResponse> AsyncPostMultipart(string name, Stream data, CancellationToken ct)
        {
            // Posts to this cmdlet's controller and method without its query segments; name is
            // used both as the form field name and as the file name.
            return await CreateFlurlClient(ControllerName, _method)
                .Request()
                .PostMultipartAsync(buildContent =>
                {
                    buildContent
                        .AddFile(name, data, name);
                }, cancellationToken: ct);
        }
    }
}
