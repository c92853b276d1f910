/*
 * Records an employee's arrival or leave scan. InOutService first checks the local log for an
 * earlier entry of the same kind in the same minute. CheckInOutAsync then sends the scan either to
 * the Smart Ergani card service (SSO login) or to the on-premise card/in and card/out endpoints,
 * and maps both replies to one PostResultWithData<CheckInOutResponse>. The result is wrapped in a
 * NavDataObject whose status and Success flag depend on the login type, and AddCheckInOutToStorage
 * writes it to the same local log the duplicate check reads. Every step reads the shared
 * App.loginType and App.CompanyView, so both must be set before a scan is processed.
 */
using CardScanner.Extensions;
using CardScanner.Models.LocalStorage;
using CardScanner.Models.Navigation;
using CardScanner.Resources.Languages;
using CardScanner.Services.Login;
using CardScanner.Services.SmartErganiApi;
using CardScanner.Services.Storage;
using CardScanner.Utilities;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.DTO.SmartErgani;
using HRMobileAPIs.Entities;
using Serilog;
using System.Net;

namespace CardScanner.Services.InOutService;

public class CheckInOutService : ICheckInOutService
{
    private readonly ISmartErganiService _smartErganiService;
    private readonly ILoginOnPremiseService _loginOnPremiseService;
    private readonly IDBStoreCheckInsOut<CheckInOutLog> _dBStoreCheckInOuts;

    public CheckInOutService(ISmartErganiService smartErganiService, ILoginOnPremiseService loginOnPremiseService, IDBStoreCheckInsOut<CheckInOutLog> dBStoreCheckInOuts)
    {
        _smartErganiService = smartErganiService;
        _loginOnPremiseService = loginOnPremiseService;
        _dBStoreCheckInOuts = dBStoreCheckInOuts;
    }

    /// <summary>
    /// isPending marks an entry that is already stored: it skips both the duplicate check and the
    /// local write. CFR is passed to the log query and the request, and when it equals
    /// CalledCFR.webapi a duplicate does not stop the server call.
    /// </summary>
    public async Task<NavDataObject> InOutService(Employee employee, EmployeeAction EmployeeAction, DateTime _date, bool isPending = false, int? CFR = 0)
    {
        PostResultWithData<CheckInOutResponse> postResult = null;
        NavDataObject navDataObject = null;
        bool isHitInTheSameMinutes = false;

        if (!isPending && employee is not null)
        {
            // Blocks until the local log lookup finishes, so the flag is set before the switch
            // below reads it.
            Task.Run(async () => { isHitInTheSameMinutes = await IsHitInTheSameMinutes(App.CompanyView.ErganiID, employee.afm, _date, EmployeeAction, CFR); }).Wait();
        }

        if (employee is null)
        {
            // A missing employee gives Success false, with no server call and no log entry.
            navDataObject = new NavDataObject { PostResult = postResult, EmployeeAction = EmployeeAction, Success = false, EmployeeFullNameFromQrCode = string.Empty, Employee = null, DeviceTimestampCheck = _date };

            return await Task.FromResult(navDataObject);
        }

        try
        {
            switch (EmployeeAction)
            {
                case EmployeeAction.Arrival:
                    // A duplicate within the minute gets a local error result instead of a server
                    // call, unless CFR is webapi. That result has no Data but is non-null, so the
                    // later null checks treat it as an answer.
                    if (isHitInTheSameMinutes == true && CFR != (int)CalledCFR.webapi)
                    {
                        postResult = new PostResultWithData<CheckInOutResponse>
                        {
                            Data = null,
                            ErrorMsg = AppResources.SameStatement
                        };
                    }
                    else
                    {
                        // The continuation runs only if the call completed. If CheckInOutAsync
                        // faults, the continuation is cancelled and awaiting it throws; the catch
                        // below logs that and postResult stays null. A null result also leaves
                        // postResult null.
                        await CheckInOutAsync(employee, _date, EmployeeAction.Arrival, CFR).ContinueWith(x =>
                        {
                            if (x.Result is not null)
                            {
                                postResult = x.Result;
                            }
                        }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(continueOnCapturedContext: true);
                    }
                    break;
                case EmployeeAction.Leave:
                    if (isHitInTheSameMinutes == true && CFR != (int)CalledCFR.webapi)
                    {
                        postResult = new PostResultWithData<CheckInOutResponse>
                        {
                            Data = null,
                            ErrorMsg = AppResources.SameStatement
                        };
                    }
                    else
                    {
                        await CheckInOutAsync(employee, _date, EmployeeAction.Leave, CFR).ContinueWith(x =>
                        {
                            if (x.Result is not null)
                            {
                                postResult = x.Result;
                            }
                        }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(continueOnCapturedContext: true);
                    }
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the method still returns a NavDataObject; a
            // postResult left null is reported as NoNetwork.
            Log.Error(ex, $"CardScanner - InOutService Send QR Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }

        // Status is chosen in this order: no result gives NoNetwork, then a set duplicate flag
        // gives AlreadyIn, and only otherwise is the HTTP status mapped. A webapi call that
        // reached the server while the duplicate flag was set is therefore still AlreadyIn.
        navDataObject = new NavDataObject
        {
            PostResult = postResult,
            EmployeeAction = EmployeeAction,
            EmployeeFullNameFromQrCode = employee.ln + " " + employee.nm,
            Employee = employee,
            DeviceTimestampCheck = _date,
            checkInStatus = postResult == null ? CheckInStatus.NoNetwork : isHitInTheSameMinutes ? CheckInStatus.AlreadyIn : Utils.GetStatus((System.Net.HttpStatusCode)postResult.HttpStatus)
        };

        if (postResult is not null)
        {
            // Success means 202 Accepted for SSO (the Smart Ergani path) and 200 OK for
            // on-premise; a logged-out login leaves Success at its default.
            switch (App.loginType)
            {
                case LoginType.LogedOut:
                    break;
                case LoginType.SSO:
                    navDataObject.Success = postResult.HttpStatus == (int)HttpStatusCode.Accepted;
                    break;
                case LoginType.OnPremise:
                    navDataObject.Success = postResult.HttpStatus == (int)HttpStatusCode.OK;
                    break;
                default:
                    navDataObject.Success = false;
                    break;
            }
        }
        else
        {
            navDataObject.Success = false;
        }

        if (App.loginType == LoginType.OnPremise)
        {
            // On-premise results are stored unless pending, duplicate, or the server's detail
            // equals the Warning alert level's string. A null result has no detail, so a NoNetwork
            // scan is still stored.
            if (!isPending && !isHitInTheSameMinutes && navDataObject.PostResult?.RestObjectResult?.detail != AlertLevels.Warning.EnumToString())
            {
                await AddCheckInOutToStorage(navDataObject);
            }
        }
        else if (App.loginType == LoginType.SSO)
        {
            // SSO results are stored unless pending, duplicate, or answered with 409 Conflict. A
            // null result has no status, so a NoNetwork scan is still stored.
            if (!isPending && !isHitInTheSameMinutes && navDataObject.PostResult?.HttpStatus != (int)HttpStatusCode.Conflict)
            {
                await AddCheckInOutToStorage(navDataObject);
            }
        }

        return await Task.FromResult(navDataObject);
    }

    /// <summary>
    /// Returns true when the first logged entry from GetInOuts with the same year, month, day and
    /// minute-of-hour as dt lies 0 to 60 seconds before dt. Example: dt 10:15:40 with a log at
    /// 10:15:05 gives 35 seconds, so true. A log at 09:15:20 matches the minute but gives 3620
    /// seconds, so false. A log later than dt gives a negative value, so false. No log or no match
    /// leaves -1, so false.
    /// </summary>
    private async Task<bool> IsHitInTheSameMinutes(string id_ergani, string emp_vat, DateTime dt, EmployeeAction employeeAction, int? CFR = 0)
    {
        int totalDifSeconds = -1;

        List<CheckInOutLog> lst = await _dBStoreCheckInOuts.GetInOuts(id_ergani, emp_vat, employeeAction, CFR);

        if (lst is not null && lst.Any())
        {
            List<CheckInOutLog> lstwhere = lst.Where(t =>
                t.CreationDate.Year == dt.Year
                && t.CreationDate.Month == dt.Month
                && t.CreationDate.Day == dt.Day
                && t.CreationDate.Minute == dt.Minute).ToList();

            if (lstwhere is not null && lstwhere.Any())
            {
                // Only the first match, in the order GetInOuts returns them, is compared.
                var dtlast = lstwhere.FirstOrDefault()?.CreationDate;
                if (dtlast is not null)
                {
                    totalDifSeconds = (int)(dt - (DateTime)dtlast).TotalSeconds;
                }
            }
        }

        return !(totalDifSeconds < 0 || totalDifSeconds > 60) ? true : false;
    }

    /// <summary>
    /// Builds one CheckInOutLog from the NavDataObject and the shared company, then saves it.
    /// Returns false on null input or on any exception, which includes a null Employee.
    /// </summary>
    private async Task<bool> AddCheckInOutToStorage(NavDataObject navDataObject)
    {
        if (navDataObject is null)
        {
            return await Task.FromResult(false);
        }

        try
        {
            // CreationDate takes the server's dt for OutWithInRange and the device time otherwise.
            // ResultMessage is null for Pending, otherwise the response message, or the REST error
            // title when there is no Data. For Pending, CFR is webapi only when the result was
            // called as webapi, otherwise notcheckin; for any other status it copies the result's
            // CalledCFR.
            var addCheckInOut = new CheckInOutLog
            {
                CmpVat = App.CompanyView.CompanyAFM,
                ID_Ergani = App.CompanyView.ErganiID,
                InOut = navDataObject.EmployeeAction,
                EmpName = navDataObject.EmployeeFullNameFromQrCode,
                EmpVat = navDataObject.Employee.afm,
                CreationDate = navDataObject.checkInStatus == CheckInStatus.OutWithInRange ? navDataObject.PostResult.Data.dt : navDataObject.DeviceTimestampCheck,
                ResultMessage = navDataObject.checkInStatus != CheckInStatus.Pending ? navDataObject.PostResult?.Data != null ? navDataObject.PostResult?.Data?.message : navDataObject.PostResult?.RestObjectResult?.title : null,
                checkInStatus = navDataObject.checkInStatus,
                empId = navDataObject.Employee.id,
                ln = navDataObject.Employee.ln,
                nm = navDataObject.Employee.nm,
                CFR = navDataObject.checkInStatus == CheckInStatus.Pending ? navDataObject.PostResult != null && navDataObject.PostResult.CalledCFR == (int)CalledCFR.webapi ? (int)CalledCFR.webapi : (int)CalledCFR.notcheckin : navDataObject.PostResult?.CalledCFR
            };

            // CMPID comes from the response data when there is any, and is null otherwise.
            if ((navDataObject is not null && navDataObject?.PostResult is not null) && navDataObject?.PostResult?.Data is not null)
            {
                addCheckInOut.CMPID = navDataObject?.PostResult?.Data?.CMPID;
            }
            else
            {
                addCheckInOut.CMPID = null;
            }

            await _dBStoreCheckInOuts.AddItemAsync(addCheckInOut);

            return await Task.FromResult(true);
        }
        catch
        {
            return await Task.FromResult(false);
        }
    }

    /// <summary>
    /// Returns null when the login type is neither SSO nor on-premise, or on-premise for an action
    /// other than arrival or leave; InOutService reports that null as NoNetwork.
    /// </summary>
    private async Task<PostResultWithData<CheckInOutResponse>> CheckInOutAsync(Employee employee, DateTime dt, EmployeeAction employeeAction, int? CFR)
    {
        CheckInOutRequest reqCheckInOut = new CheckInOutRequest(employee, dt, CFR);

        PostResultWithData<CheckInOutResponse> postResult = null;

        if (App.loginType == LoginType.SSO)
        {
            // Arrival maps to IO.IN and every other action to IO.OUT. The card carries the
            // request's date and CFR and the shared branch number.
            var scanCard = new Card
            {
                ENm = reqCheckInOut.nm,
                ELn = reqCheckInOut.ln,
                EAFM = reqCheckInOut.afm,
                CId = reqCheckInOut.id,
                BAA = App.CompanyView.BranchΑΑ,
                Io = employeeAction == EmployeeAction.Arrival ? (int)IO.IN : (int)IO.OUT,
                Dt = reqCheckInOut.dt,
                CFR = reqCheckInOut.CFR
            };

            PostResultWithData<CheckInResponseSmart> postResultSmart = await _smartErganiService.PostCard(scanCard, false);

            CheckInOutResponse checkInOutResponse = null;
            PostResultWithData<CheckInOutResponse> checkInOutPostResult = new PostResultWithData<CheckInOutResponse>();

            // 202, 406 and 409 are treated as answers with a body. Each becomes Data with its
            // message and name, marked success only for 202, and with dt set to the scanned time;
            // AddCheckInOutToStorage uses that dt for OutWithInRange.
            if (postResultSmart is not null && (postResultSmart.HttpStatus == (int)HttpStatusCode.Accepted || postResultSmart.HttpStatus == (int)HttpStatusCode.NotAcceptable || postResultSmart.HttpStatus == (int)HttpStatusCode.Conflict))
            {
                checkInOutResponse = new CheckInOutResponse
                {
                    message = postResultSmart.Data.Message,
                    name = postResultSmart.Data.Name,
                    success = postResultSmart.HttpStatus == (int)HttpStatusCode.Accepted,
                    dt = scanCard.Dt
                };

                checkInOutPostResult.Data = checkInOutResponse;
                checkInOutPostResult.HttpStatus = postResultSmart.HttpStatus;
            }
            else
            {
                // Any other status, or no result, keeps only the error details and leaves Data null.
                checkInOutPostResult.HttpStatus = postResultSmart?.HttpStatus ?? 0;
                checkInOutPostResult.ErrorCode = postResultSmart?.ErrorCode;
                checkInOutPostResult.ApiErrors = postResultSmart?.ApiErrors;
                checkInOutPostResult.ErrorMsg = postResultSmart?.ErrorMsg;
                checkInOutPostResult.Data = checkInOutResponse;
            }

            return checkInOutPostResult;
        }
        else if (App.loginType == LoginType.OnPremise)
        {
            switch (employeeAction)
            {
                case EmployeeAction.Arrival:
                    return await _loginOnPremiseService.PostAndGetSourceAsync<CheckInOutResponse>(App.serverData.EndPoint, "card/in", reqCheckInOut, HttpCallOptions.Authorized);
                case EmployeeAction.Leave:
                    return await _loginOnPremiseService.PostAndGetSourceAsync<CheckInOutResponse>(App.serverData.EndPoint, "card/out", reqCheckInOut, HttpCallOptions.Authorized);
                default:
                    return postResult;
            }
        }
        else
        {
            if (postResult is not null)
            {
                postResult.CalledCFR = (int)reqCheckInOut.CFR;
            }
            return postResult;
        }
    }
}
