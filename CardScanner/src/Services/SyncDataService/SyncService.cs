/*
 * Resends locally stored check-ins that are still Pending, then decides whether the app has a
 * connectivity problem and reports the outcome. SyncPendingData reads every CheckInOutLog, resends
 * the Pending ones through ICheckInOutService and saves the status it gets back. When
 * App.isThereConnectivityProblem is set, it probes the API chosen by App.loginType. If the API is
 * reachable, it records the check time in Preferences and on the flyout sync item. For manual runs
 * it shows a snackbar, and it always broadcasts a ConnectivityMessage. DeleteOldDataAsync, at most
 * once per stored day, removes logs created more than seven days ago.
 */
using System.Net;
using CardScanner.Models.Entities.Flyout;
using CardScanner.Models.LocalStorage;
using CardScanner.Models.Messages;
using CardScanner.Models.Navigation;
using CardScanner.Resources.Languages;
using CardScanner.Services.CheckApiConnectivityService;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.Functional;
using CardScanner.Services.InOutService;
using CardScanner.Services.Storage;
using CommunityToolkit.Mvvm.Messaging;
using HRMobileAPIs.Entities;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyMvvm;


namespace CardScanner.Services.SyncDataService;

public class SyncService : ISyncService
{
    #region Fields
    private readonly ICheckInOutService _checkInOutService;

    private readonly IDBStoreCheckInsOut<CheckInOutLog> _dBStoreCheckInOuts;

    private readonly ICheckApiConnectivityService _checkApiConnectivityService;

    private readonly IPlaySoundService _playSoundService;

    #endregion
    public SyncService(

    
        ICheckInOutService checkInOutService,
        IDBStoreCheckInsOut<CheckInOutLog> dBStoreCheckInOuts,
        ICheckApiConnectivityService checkApiConnectivityService,
        IPlaySoundService playSoundService)
    {
        _checkInOutService = checkInOutService;
        _dBStoreCheckInOuts = dBStoreCheckInOuts;
        _checkApiConnectivityService = checkApiConnectivityService;
        _playSoundService = playSoundService;
    }

    public async Task<Tuple<bool, bool>> SyncPendingData(bool isManual = false)
    {
        var isSynced = false;
        // This becomes true only when at least one record receives a success from the server: HTTP
        // 200 for OnPremise, or success set in the data for SSO.
        var hadPendingData = false;

        var pendingData = new List<CheckInOutLog>();


        // The table read blocks until it completes; it returns the Pending rows ordered by Id, so
        // they are resent in Id order.
        pendingData.AddRange(GetPendingData());

        // isSynced starts as true; a record that comes back still Pending or fails clears it, and
        // later records do not set it again.
        isSynced = true;

        if (pendingData.Count > 0)
        {
            foreach (var t in pendingData)
            {
                var aEmployee = new Employee
                {
                    afm = t.EmpVat,
                    ln = t.ln,
                    nm = t.nm,
                    id = t.empId
                };

                try
                {

                    // Rows with any other CFR value are skipped: they are not resent or saved, and
                    // isSynced does not change for them.
                    if (t.CFR == (int)CalledCFR.webapi || t.CFR == (int)CalledCFR.notcheckin || t.CFR == null)
                    {

                        // The continuation runs only when InOutService completes normally. If it
                        // faults or is cancelled, the awaited continuation task is cancelled and
                        // its exception lands in the catch below. Unwrap awaits the async lambda's
                        // own Task, so the database update and flag changes finish first.
                        await _checkInOutService.InOutService(aEmployee, t.InOut, t.CreationDate, true, t.CFR).ContinueWith
                                      (async taskResult =>
                                      {
                                          var checkInOutResult = taskResult.Result;
                                          // A null result or a null PostResult leaves the record
                                          // unchanged and does not touch isSynced.
                                          if (checkInOutResult != null && checkInOutResult.PostResult != null)
                                          {
                                              t.checkInStatus = checkInOutResult.checkInStatus;
                                              if (App.loginType == LoginType.OnPremise && checkInOutResult.PostResult.HttpStatus == (int)HttpStatusCode.OK)
                                              {
                                                  t.WasPendingBecameSuccessDate = DateTime.Now;
                                                  hadPendingData = true;
                                              }
                                              if (App.loginType == LoginType.SSO && checkInOutResult.PostResult.Data?.success == true)
                                              {
                                                  t.WasPendingBecameSuccessDate = DateTime.Now;
                                                  hadPendingData = true;
                                              }
                                              // The row is saved whether or not the resend
                                              // succeeded, so a status returned as Pending is
                                              // stored again.
                                              await _dBStoreCheckInOuts.UpdateItemAsync(t); //update local db

                                              if (t.checkInStatus == CheckInStatus.Pending)
                                              {
                                                  App.isThereConnectivityProblem = true;
                                              }
                                              // Once false, this stays false for the rest of the
                                              // loop; statuses Pending then Success end with
                                              // false.
                                              if (isSynced)
                                              {
                                                  isSynced = t.checkInStatus != CheckInStatus.Pending;
                                              }
                                          }
                                      }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap().ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is recorded, and the loop moves on to the next record.
                    isSynced = false;
                }
            }

            if (!isSynced)
            {
                App.isThereConnectivityProblem = true;
                // The sound plays once after the loop, not once for each failed record.
                _playSoundService.PlaySound();
            }
        }

        if (App.isThereConnectivityProblem)
        {
            // The flag is replaced by the probe result. If the API answers, the flag is cleared
            // even though some records may still be Pending.
            App.isThereConnectivityProblem = !await CheckApi();
            if (App.isThereConnectivityProblem)
            {
                _playSoundService.PlaySound();
            }
        } 

        if (!App.isThereConnectivityProblem)
        {
            // The time is stored as a day/month/year hours:minutes string under the key LastCheck.
            var lastCheck = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            Microsoft.Maui.Storage.Preferences.Set("LastCheck", lastCheck);
            // The awaits above may resume off the UI thread, and the flyout is bound UI.
            MainThread.BeginInvokeOnMainThread(() => UpdateLastSyncAtFlyout(AppResources.DoneΑt + ": " + lastCheck, isSynced));
        }
        if (isManual)
        {
            // With nothing pending the user sees AlreadySynchronized. When at least one record
            // succeeded, they see SuccessfulSynchronization. When records were pending but none
            // succeeded, they see NotSynchronized.
            if (pendingData.Count == 0)
            {
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, AppResources.AlreadySynchronized, null, null, "OK");
            }
            else if (pendingData.Count > 0 & hadPendingData)
            {
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, AppResources.SuccessfulSynchronization, null, null, "OK");
            }
            else if (pendingData.Count > 0 && !hadPendingData)
            {
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error, AppResources.NotSynchronized, null, null, "OK");
            }
        }
        // Listeners receive the final flag, after the probe has had a chance to change it.
        WeakReferenceMessenger.Default.Send(new ConnectivityMessage(App.isThereConnectivityProblem));

        // Item1 is isSynced and Item2 is hadPendingData; when nothing was pending the result is
        // (true, false).
        return new Tuple<bool, bool>(isSynced, hadPendingData);
    }


    public async Task DeleteOldDataAsync()
    {
        // The default value is recognised below by its year and means no deletion date has been
        // stored yet.
        var deletedDateTime = Microsoft.Maui.Storage.Preferences.Get("LastDeleted", new DateTime(1991, 1, 1));

        if (deletedDateTime != DateTime.Today)
        {
            var oldData = new List<CheckInOutLog>();
            oldData.AddRange(GetOldData(7));
            bool HasDone = false;
            if (oldData != null && oldData.Count > 0)
            {
                foreach (var t in oldData)
                {
                    try
                    {

                        // A failure on one row is ignored, so the remaining old rows are still
                        // deleted.
                        await _dBStoreCheckInOuts.DeleteItemAsync(t.Id); //update local db
                    }
                    catch { }
                }
                HasDone = true;
            }

            // Today's date is saved only if old rows were found or no date was stored before.
            // Otherwise the check runs again on the next call.
            if (HasDone || deletedDateTime.Year == 1991)
            {
                Microsoft.Maui.Storage.Preferences.Set("LastDeleted", DateTime.Today);
            }
        }
    }

    public void UpdateLastSyncAtFlyout(string lastCheck, bool isSynced = false)
    {
        // If the Shell's binding context is not a FlyoutMasterPageModel, or the menu has no sync
        // item, nothing changes.
        var masterPageViewModel = Shell.Current.BindingContext as FlyoutMasterPageModel;

        var syncMenuItem = masterPageViewModel?.MenuItems.FirstOrDefault(x => x.Id == (int)EFlyoutItems.SyncButton);
        if (syncMenuItem != null)
        {
            syncMenuItem.LastSyncCheck = lastCheck;
            syncMenuItem.HasLastSyncCheck = isSynced;
            // A shown sync check moves the item up with a top margin of -10; otherwise the top
            // margin is 0.
            syncMenuItem.FixMargin = !syncMenuItem.HasLastSyncCheck ?
                                            new Thickness(10, 0, 0, 0) : new Thickness(10, -10, 0, 0);
        }
    }

    private List<CheckInOutLog> GetPendingData()
    {
        var listOfChecks = new List<CheckInOutLog>();

        Task.Run(async () =>
        {
            listOfChecks.AddRange(await _dBStoreCheckInOuts.GetItemsAsync(false));
        }).Wait();
        // The Pending filter and the Id ordering happen in memory, after the full table has been
        // loaded.
        return listOfChecks.Where(t => t.checkInStatus == CheckInStatus.Pending).OrderBy(t => t.Id).ToList();
    }

    private List<CheckInOutLog> GetOldData(int daysBack = 7)
    {
        // The cutoff keeps the current time of day, so a row counts as old when created at or
        // before exactly seven days ago (for daysBack 7).
        var dateDaysBack = DateTime.Now.AddDays(-daysBack);
        try
        {

            var listOfChecks = new List<CheckInOutLog>();

            Task.Run(async () =>
            {
                listOfChecks.AddRange(await _dBStoreCheckInOuts.GetItemsAsync(false));
            }).Wait();
            // Any failure while reading returns null instead of a list.
            return listOfChecks.Where(t => t.CreationDate <= dateDaysBack).ToList();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The probe runs synchronously and returns an already completed task. The result starts as
    /// true, so a login type other than OnPremise or SSO counts as reachable. A probe that throws
    /// before assigning a result also counts as reachable, after the error is logged.
    /// </summary>
    private Task<bool> CheckApi()
    {
        bool isApiReachable = true;
        if (App.loginType == LoginType.OnPremise)
        {
            //Check OnPremise connection
            try
            {
                HRMobileAPIs.DTO.PostResultWithData<HRMobileAPIs.DTO.HRAPI.ApiInfo>? apiVersionResult = null;
                // //we run it sync in order to exit in the next check if approve there is no connectivity
                Task.Run(async () =>
                {
                    apiVersionResult = await _checkApiConnectivityService.CheckCardscannerApi();
                }).Wait();
                // Only an HTTP 200 response counts as reachable; a null result or any other status
                // gives false.
                if (apiVersionResult != null && apiVersionResult.HttpStatus == (int)HttpStatusCode.OK)
                {
                    isApiReachable = true;
                }
                else
                { isApiReachable = false; }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            };
        }
        else if (App.loginType == LoginType.SSO)
        {
            //Check SSO connection
            try
            {
                HRMobileAPIs.DTO.PostResultWithData<string>? healthResult = null;
                // //we run it sync in order to exit in the next check if approve there is no connectivity
                Task.Run(async () =>
                {
                    healthResult = await _checkApiConnectivityService.CheckSmartApi();
                }).Wait();
                // The SSO health check uses the same rule: reachable only on an HTTP 200 response.
                if (healthResult != null && healthResult.HttpStatus == (int)HttpStatusCode.OK)
                {
                    isApiReachable = true;
                }
                else
                { isApiReachable = false; }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            };
        }
        return Task.FromResult(isApiReachable);

    }

}
