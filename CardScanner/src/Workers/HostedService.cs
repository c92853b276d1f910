using System.Runtime.CompilerServices;
using Microsoft.Extensions.Hosting;

namespace CardScanner.Workers;

/// <summary>
/// Base class for implementing a long running <see cref="IHostedService"/>, Workers here would be mostly used for the
/// purpose of handling background periodic jobs.
/// </summary>
public abstract class HostedService : IHostedService, IDisposable
{
    /// <summary>
    /// Time between the start of one pass and the next; a pass still running when this elapses is
    /// counted in Skipped instead of overlapping.
    /// </summary>
    private readonly TimeSpan _interval;
    /// <summary>
    /// Zero means the first pass starts at once.
    /// </summary>
    private readonly TimeSpan _startDelay;

    private readonly CancellationTokenSource _stoppingCts =
        new();

    protected abstract Task OnWork(CancellationToken stoppingToken);
    private bool _disposedValue;
    private Task? _executingBlock;
    private Task? _executingTask;

    /// <summary>
    /// Counts ticks where a pass was still running, so no second pass was started.
    /// </summary>
    public int Skipped { get; private set; }

    public HostedService(TimeSpan periodInterval)
    {
        _interval = periodInterval;
    }

    public HostedService(TimeSpan startDelay, TimeSpan periodInterval)
    {
        _startDelay = startDelay;
        _interval = periodInterval;
    }



    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _stoppingCts.Cancel();
            }
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    protected bool IsWorking()
    {
        return _executingTask != null && !_executingTask.IsCompleted;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The stop token comes from this class, not the caller, so only StopAsync or Dispose can
        // end the loop.
        _executingBlock = ExecuteAsync(_stoppingCts.Token);

        // If the task is completed then return it, this will bubble cancellation and failure to the caller
        return _executingBlock.IsCompleted ? _executingBlock : Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Stop called without start

        if (_executingBlock == null)
        {
            return;
        }

        try
        {
            // Cancelling first ends the loop's delay and tells the running pass to stop before
            // both are awaited.
            _stoppingCts.Cancel();

            if (IsWorking())
            {
                // Waits for the current pass or the caller's token, whichever finishes first.
                _ = await Task.WhenAny(_executingTask!,
                    Task.Delay(Timeout.Infinite, cancellationToken));
            }
        }
        finally
        {
            // Wait until the task completes or the stop token triggers
            _ = await Task.WhenAny(_executingBlock,
                Task.Delay(Timeout.Infinite, cancellationToken));
        }
    }


    protected async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (_startDelay != TimeSpan.Zero)
        {
            await Task.Delay(_startDelay, stoppingToken);
        }

        while (!stoppingToken.IsCancellationRequested)
        {
            if (IsWorking())
            {
                // A slow pass is never doubled up; this tick is dropped and only counted.
                Skipped++;
            }
            else
            {
                // Runs on the thread pool so the loop keeps its fixed tick even while a pass is
                // slow.
                _executingTask = Task.Run(
                    async () =>
                    {
                        try
                        {
                            await OnWork(stoppingToken);
                        }
                        catch (Exception ex)
                        {
                            // Preventing Worker from stopping just because of an error, an error here would mean that
                            // something with the worker has gone wrong and needs to be resolved.
                            Serilog.Log.Error(ex, $"CardScanner - OnWork Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
                        }
                    },
                    stoppingToken);
            }



            // Cancellation here throws, which ends the loop and completes the task that StopAsync
            // awaits.
            await Task.Delay(_interval, stoppingToken);
        }
    }
}
