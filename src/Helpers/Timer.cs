namespace TcIoTCommunicator.Helpers;

/// <summary>
/// One-shot delayed callback: runs the callback with its state once dueTime milliseconds have
/// passed, unless Cancel is called first. Cancel after the callback has run does nothing.
/// </summary>
public class Timer
{
    private readonly CancellationTokenSource cancellation = new();

    public Timer(Action<object> callback, object state, int dueTime)
    {
        Task.Delay(dueTime, cancellation.Token).ContinueWith(_ => callback(state), cancellation.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
    }

    public void Cancel() => cancellation.Cancel();
}
