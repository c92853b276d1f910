using CardScanner.Services.SyncDataService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace CardScanner.Workers;

/// <summary>
/// Periodic job that syncs Temp data to the cloud DB every minute
/// </summary>
public class SyncDataJob :
    HostedService, IHostedService, IMauiInitializeService
{
    #region Fields
    private ISyncService? _syncService;
    #endregion

    #region Constructors 

    /// <summary>
    /// First pass runs after 10 seconds, then every minute; a pass longer than a minute makes the
    /// next tick be skipped.
    /// </summary>
    public SyncDataJob() : base(TimeSpan.FromSeconds(10), TimeSpan.FromMinutes(1))
    {
    }
    #endregion

    #region Methods

    public void Initialize(IServiceProvider services)
    {
        // Must be set before the first pass, which the 10 second start delay allows for; a null
        // service makes each pass throw and be swallowed.
        _syncService = services.GetService<ISyncService>();
        // Not awaited, because startup only begins the delay and the loop runs on by itself.
        _ = StartAsync(CancellationToken.None);
    }

    protected override async Task OnWork(CancellationToken stoppingToken)
    {
        try
        {
            // Without a license nothing is uploaded or removed.
            if (App.loginType != LoginType.LogedOut)
            {
                // Old data is removed only after the upload, so scans that are still pending are
                // uploaded before cleanup.
                await _syncService!.SyncPendingData(false);
                await _syncService!.DeleteOldDataAsync();
            }
        }
        // Preventing Background Job from stopping just because of an error, an error here would mean that
        // something with the Job has gone wrong and needs to be resolved.
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, $"CardScanner - SyncDataJob Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
    }
    #endregion
}
