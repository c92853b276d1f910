/*
 * Gathers diagnostics and opens a mail draft with the cached log files attached. SendLogs checks
 * the cache "Logs" folder; with no files it shows an info snackbar. Otherwise it builds a text
 * report, writes it to info.txt and attaches it ahead of the logs. The report depends on
 * App.loginType: on-premise queries the server's API and backend versions through the connectivity
 * service, while SSO lists profile subscription fields. Shared state is read from App (profile,
 * CompanyView, serverData), and App.HRAPIVersion is written as a side effect of the API version
 * check.
 */
using System.Net;
using CardScanner.Services.CheckApiConnectivityService;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.EmailService;
using System.Text;

namespace CardScanner.Services.Functional
{
    public class GetLogService : IGetLogService
    {
        private readonly ISendEmailService _sendEmailService;
        private readonly ICheckApiConnectivityService _checkApiConnectivityService;
        private readonly IFileService _fileService;
        public GetLogService(ISendEmailService sendEmailService, ICheckApiConnectivityService checkApiConnectivityService, IFileService fileService)
        {
            _sendEmailService = sendEmailService;
            _checkApiConnectivityService = checkApiConnectivityService;
            _fileService = fileService;
        }

        public async void SendLogs()
        {
            var cacheFolder = Path.Combine(FileSystem.CacheDirectory, "Logs");

            List<string> logFiles = null;
            bool logFolderExists = Directory.Exists(cacheFolder);
            bool hasLogFiles = false;

            // logFiles stays null unless the folder exists. hasLogFiles covers both null and empty
            // lists, so the mail branch only runs with at least one file.
            if (logFolderExists) { logFiles = _fileService.GetFiles(cacheFolder); hasLogFiles = logFiles != null && logFiles.Count > 0; }

            if (logFolderExists && hasLogFiles)
            {
                string subject = string.Empty;
                // For SSO, version 2.1, user email E, AFM X and branch 3 give "CardScanner 2.1 [E]
                // (X-3)". On-premise puts "-" in place of the email, and any other login type
                // leaves the subject empty.
                if (App.loginType == LoginType.SSO) { subject = $"CardScanner {VersionTracking.CurrentVersion} [{App.profile.Email}] ({App.CompanyView.CompanyAFM}-{App.CompanyView.BranchΑΑ})"; }
                else if (App.loginType == LoginType.OnPremise) { subject = $"CardScanner {VersionTracking.CurrentVersion} [-] ({App.CompanyView.CompanyAFM}-{App.CompanyView.BranchΑΑ})"; }

                // The report is built first because it may await two network calls before anything
                // is written.
                string infoFileContent = await BuildInfoFile();

                //Save device info
                var infofilePath = Path.Combine(FileSystem.CacheDirectory, "info.txt");
                if (File.Exists(infofilePath))
                {
                    File.Delete(infofilePath);
                }
                // The write is blocked on with Wait, so info.txt exists on disk before it is
                // attached below.
                Task.Run(async () => await File.WriteAllTextAsync(infofilePath, infoFileContent)).Wait();

                List<string> attachments = new List<string>();
                // The report comes first in the attachment list, followed by the log files in the
                // order the file service returned them.
                attachments.Add(infofilePath); attachments.AddRange(logFiles);
                
                string body = Resources.Languages.AppResources.LogInfo;

                //CALL FOR EMAIL SENDING
                try
                {
                    // The draft always goes to a single fixed recipient, with the localized
                    // LogInfo text as its body.
                    await _sendEmailService.SendEmailWithAttachmentsPaths(subject, body, new List<string>() { "support@helpdesk.example" }, attachments);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, $"CardScanner - SendLogs Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
                }
            }
            else
            {
                // This is not awaited, and the info message shows for 5 seconds.
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Info, Resources.Languages.AppResources.LogInfoAlert, 5);
            }
        }

        /// <summary>
        /// Sections are separated by blank lines. On-premise adds the endpoint and two version
        /// lines fetched from the server, while SSO adds account lines from App.profile. The
        /// company ID line appears only for on-premise. A login type that matches neither branch
        /// still produces the company, device and app sections.
        /// </summary>
        private async Task<string> BuildInfoFile()
        {
            StringBuilder bodyBuilder = new StringBuilder();
            bodyBuilder.AppendLine();

            bodyBuilder.AppendLine("Product Info:");
            bodyBuilder.AppendLine();
            if (App.loginType == LoginType.OnPremise)
            {
                bodyBuilder.AppendLine("Name: Calnenia HR API");
                bodyBuilder.AppendLine($"API URL: {App.serverData.EndPoint}");
                // Each version helper returns a line even when it fails (error text or an empty
                // string), so the report is still built when the server cannot be reached.
                bodyBuilder.AppendLine(await GetApiVersion());
                bodyBuilder.AppendLine(await GetBackendVersion());
            }
            if (App.loginType == LoginType.SSO)
            {
                bodyBuilder.AppendLine("Name: Calnenia Smart Ergani");

                bodyBuilder.AppendLine();
                bodyBuilder.AppendLine("Account Info:");
                bodyBuilder.AppendLine();
                bodyBuilder.AppendLine($"Email: {App.profile.Email}");
                bodyBuilder.AppendLine($"Subscription Name: {App.profile.SubscriptionName}");
                bodyBuilder.AppendLine($"Subscription Expiration Date: {App.profile.SubscriptionExpirationDate}");
                bodyBuilder.AppendLine($"App Identifier: {App.profile.AppIdentifier}");
            }
            bodyBuilder.AppendLine();

            bodyBuilder.AppendLine();
            bodyBuilder.AppendLine("Company Info:");
            bodyBuilder.AppendLine();
            if (App.loginType == LoginType.OnPremise) { bodyBuilder.AppendLine($"Company ID: {App.CompanyView.CompanyID}"); }
            bodyBuilder.AppendLine($"Company AFM: {App.CompanyView.CompanyAFM}");
            bodyBuilder.AppendLine($"Company Name: {App.CompanyView.CompanyName}");
            bodyBuilder.AppendLine($"Ergani ID: {App.CompanyView.ErganiID}");
            bodyBuilder.AppendLine($"Branch ΑΑ: {App.CompanyView.BranchΑΑ}");
            bodyBuilder.AppendLine($"Branch Name: {App.CompanyView.BranchName}");
            bodyBuilder.AppendLine();
            bodyBuilder.AppendLine();

            bodyBuilder.AppendLine("Device Info:");
            bodyBuilder.AppendLine();
            // The device and app blocks each end with their own line break, so AppendLine adds one
            // more blank line after them.
            bodyBuilder.AppendLine(GetDeviceInfos());
            bodyBuilder.AppendLine();

            bodyBuilder.AppendLine("App Info:");
            bodyBuilder.AppendLine();
            bodyBuilder.AppendLine(GetVersionInfos());

            return bodyBuilder.ToString();
        }
        private string GetDeviceInfos()
        {
            StringBuilder bodyBuilder = new StringBuilder();

            bodyBuilder.AppendLine($"Device Model: {DeviceInfo.Model}");
            bodyBuilder.AppendLine($"Manufacturer: {DeviceInfo.Manufacturer}");
            bodyBuilder.AppendLine($"Device Name: {DeviceInfo.Name}");
            bodyBuilder.AppendLine($"Platform: {DeviceInfo.Platform}");
            bodyBuilder.AppendLine($"Operating System Version: {DeviceInfo.VersionString}");
            bodyBuilder.AppendLine($"Device Type: {DeviceInfo.DeviceType}");
            bodyBuilder.AppendLine($"Device: {DeviceInfo.Idiom}");

            return bodyBuilder.ToString();
        }
        private string GetVersionInfos()
        {
            StringBuilder bodyBuilder = new StringBuilder();

            bodyBuilder.AppendLine($"Current Version: {VersionTracking.CurrentVersion}");
            // Histories are joined with commas, so ["1.0","1.1"] becomes "1.0, 1.1", and a null
            // history is written as "N/A".
            bodyBuilder.AppendLine($"Version History: {(VersionTracking.VersionHistory != null ? string.Join(", ", VersionTracking.VersionHistory) : "N/A")}");
            bodyBuilder.AppendLine($"Build History: {(VersionTracking.BuildHistory != null ? string.Join(", ", VersionTracking.BuildHistory) : "N/A")}");
            bodyBuilder.AppendLine($"Is First Launch Ever: {VersionTracking.IsFirstLaunchEver}");
            bodyBuilder.AppendLine($"Is First Launch For Current Version: {VersionTracking.IsFirstLaunchForCurrentVersion}");

            return bodyBuilder.ToString();
        }

        public async Task<string> GetApiVersion()
        {
            // App.HRAPIVersion is cleared first, so it stays empty on any failure. It holds the
            // server's version only after a successful call that carries data.
            App.HRAPIVersion = string.Empty;

            try
            {
                var hrApisRes = await _checkApiConnectivityService.CheckCardscannerApi();
                // All four checks must pass, so a 200 response with Succeeded false, or with null
                // Data, still takes the else branch.
                if (hrApisRes != null && hrApisRes.HttpStatus == (int)HttpStatusCode.OK && hrApisRes.Succeeded && hrApisRes.Data!=null)
                {
                    var message = $"API Version: {hrApisRes.Data.ApiVersion}";
                    App.HRAPIVersion = hrApisRes.Data.ApiVersion;
                    return message;
                }
                else
                {
                    // A null result or null ApiErrors gives the line "API Errors: No Errors".
                    return $"API Errors: {hrApisRes?.ApiErrors?.ToString() ?? "No Errors"}";
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"CardScanner - GetAPIVersion Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
                // Exceptions are logged and turned into an empty string, which leaves a blank line
                // in the report.
                return string.Empty;
            }
        }

        public async Task<string> GetBackendVersion()
        {
            try
            {
                var hrApisRes = await _checkApiConnectivityService.GetBackendVersion();
                // On success this returns "Backend Version: …". Otherwise the returned line
                // reports the HTTP status, for example "HttpStatus: 500".
                if (hrApisRes != null && hrApisRes.HttpStatus == (int)HttpStatusCode.OK && hrApisRes.Succeeded && hrApisRes.Data != null)
                {
                    return $"Backend Version: {hrApisRes.Data.BackendVersion}";
                }
                else
                {
                    var error = $"Backend Errors: {hrApisRes?.ApiErrors?.ToString() ?? "No Errors"}";
                     error = $"HttpStatus: {hrApisRes.HttpStatus}";
                    return error;
                }
            }
            catch (Exception ex) 
            {
                Serilog.Log.Error(ex, $"CardScanner - GetBackendVersion Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
                return string.Empty;
            }
        }
    }
}
