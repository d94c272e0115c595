/*
 * Receives commands from other local processes over a named pipe and runs the actions registered
 * for each command. Start opens an inbound server pipe and begins an asynchronous wait for one
 * client. That client's three-byte message, a two-byte prefix then a command byte, is checked and
 * dispatched to the subscribers of that command. Afterwards the pipe instance is closed and Start
 * runs again unless the cancellation source is cancelled, so one connection is served at a time in
 * a loop. The static SendCommand methods are the client side, writing the same layout to the same
 * pipe name, and Dispose ends the loop.
 */
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Security.AccessControl;

namespace CyneRex.PetiteMonitor;

public class AppPipeServer : IDisposable
{
    /// <summary>
    /// Every message must start with this prefix; both SendCommand and the receive path use it, so
    /// its length fixes the message layout.
    /// </summary>
    private static readonly byte[] MagicNumber = { 80, 77 };
    private bool disposed = false;
    /// <summary>
    /// Current server instance, null while not listening; Start sets it, and both Dispose and the
    /// finally block of AwaitPipeConnectionAsync clear it.
    /// </summary>
    private NamedPipeServerStream? pipe;
    /// <summary>
    /// Only Dispose cancels it; its token aborts the pending wait and reads, and its cancelled
    /// state is what ends the restart loop.
    /// </summary>
    private readonly CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>
    /// Actions per command in registration order; a list exists only for commands subscribed at
    /// least once, and removing the last action leaves an empty list.
    /// </summary>
    private readonly Dictionary<AppCommand, List<Action>> subscribers=new Dictionary<AppCommand, List<Action>>();
    private readonly object lockSubscribers = new object();

    public AppPipeServer()
    {
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Cancelling before closing the pipe means the woken wait's finally block sees
                // cancellation and does not call Start again.
                cts.Cancel();
                // Closing wakes the pending wait, whose finally block may clear the field at once.
                var p = pipe;
                pipe = null;
                p?.Close();
                p?.Dispose();
                cts.Dispose();
            }
            disposed = true;
        }
    }

    public void Dispose()
    {
        // 不要變更此程式碼。請將清除程式碼放入上方的 'Dispose(bool disposing)'。
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #region Subscriber Management
    /// <summary>
    /// Calling this twice with the same command and an equal delegate throws on the second call,
    /// because Contains compares delegates by method and target.
    /// </summary>
    public void SubscribeCommand(AppCommand command, Action subscriber)
    {
        if (!Enum.IsDefined(command))
            throw new ArgumentException($"Invalid command: {command}");
        ArgumentNullException.ThrowIfNull(subscriber);

        lock (lockSubscribers)
        {
            // lock 內初始化 Dictionary

            if (!subscribers.ContainsKey(command))
            {
                subscribers[command] = new List<Action>();
            }
            
            if (subscribers[command].Contains(subscriber))
            {
                throw new InvalidOperationException("Subscriber already registered. "
                    + $"{command} => {subscriber.Method.Name}");
            }

            subscribers[command].Add(subscriber);
        }
    }

    /// <summary>
    /// Throws InvalidOperationException when the command has no list or the action was not in it.
    /// </summary>
    public void UnsubscribeCommand(AppCommand command, Action subscriber)
    {
        lock (lockSubscribers)
        {
            bool success = false;

            // lock 內進行，取消訂閱 Dictionary

            if (subscribers.ContainsKey(command))
            {
                if (subscribers[command].Remove(subscriber))
                {
                    success = true;
                }
            }

            if (!success)
            {
                throw new InvalidOperationException("No such subscriber registered. "
                    + $"{command} => {subscriber.Method.Name}");
            }
        }
    }

    /// <summary>
    /// Runs each action synchronously on the thread that finished the read, while holding the lock;
    /// an action that throws stops the remaining ones, and the catch in AwaitPipeConnectionAsync
    /// drops the exception.
    /// </summary>
    private void NotifySubscribers(AppCommand command)
    {
        lock (lockSubscribers)
        {
            if (subscribers.ContainsKey(command))
            {
                foreach (var subscriber in subscribers[command])
                {
                    subscriber();
                }
            }
        }
    }
    #endregion

    #region Receive Commands
    /// <summary>
    /// Throws while a pipe instance is open. Everyone may read and write the pipe, not change it.
    /// </summary>
    public void Start()
    {
        // One pipe instance per server object; the finally block clears the field before it calls
        // Start again.
        if (pipe != null)
            throw new InvalidOperationException("AppPipeServer is already opened");

        var pipeSecurity = new PipeSecurity();
        pipeSecurity.AddAccessRule(
            new PipeAccessRule(
                "Everyone",
                PipeAccessRights.ReadWrite,
                AccessControlType.Allow)
        );

        // Inbound only, byte mode, asynchronous so the wait and reads can be cancelled, 1024-byte
        // buffers, and as many instances of the name as the system allows.
        pipe = NamedPipeServerStreamAcl.Create(
            "PetiteMonitor",
            PipeDirection.In,
            NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Byte,
            PipeOptions.Asynchronous,
            1024,
            1024,
            pipeSecurity);

        // Not awaited: Start returns once the pipe exists, and the wait continues in the
        // background.
        AwaitPipeConnectionAsync();
    }

    private async Task AwaitPipeConnectionAsync()
    {
        // Dispose may already have cleared the field before this runs.
        if(pipe==null) return;

        try
        {
            // Completes when a client connects, or throws OperationCanceledException once Dispose
            // cancels the token.
            await pipe.WaitForConnectionAsync(cts.Token);

            // With the two-byte prefix the command sits at offset 2 and the whole message is 3
            // bytes.
            int offsetMagicNumber = 0;
            int offsetCommand = offsetMagicNumber + MagicNumber.Length;
            int messageLength = offsetCommand + 1;

            Memory<byte> buffer = new byte[messageLength];
            await ReceiveFromPipeAsync(buffer);

            if(!buffer.Slice(offsetMagicNumber,MagicNumber.Length).Span.SequenceEqual(MagicNumber))
                throw new InvalidOperationException("Invalid magic number");

            // Any byte value casts to the enum, so IsDefined is what rejects values without a
            // named member.
            AppCommand command = (AppCommand)buffer.Span[offsetCommand];
            if(Enum.IsDefined(command)==false)
                throw new InvalidOperationException($"Invalid pipe server command: {command}");

            NotifySubscribers(command);
        }
        catch(OperationCanceledException)
        {
            // Recevied cancel signal from cts.
            return;
        }
        catch (Exception)
        {
            // A bad prefix, unknown command, timeout or early close is dropped silently; the
            // finally block still closes the pipe and restarts.
            return;
        }
        finally
        {
            // Clean up
            // A local, as Dispose may clear the field at the same time.
            var p = pipe;
            if (p != null)
            {
                p.Close();
                p.Dispose();
                pipe = null;
            }

            // Retry if cts is not cancelled; the source itself, as Dispose may have disposed it.
            if (!cts.IsCancellationRequested)
                Start();
        }
    }

    /// <summary>
    /// Loops because one ReadAsync may return fewer bytes than asked for; the whole buffer must
    /// arrive within 5 seconds, or the linked token cancels the read, and Dispose cancels it too.
    /// </summary>
    private async Task ReceiveFromPipeAsync(Memory<byte> buffer)
    {
        if (pipe == null) throw new InvalidOperationException("Pipe is not opened");

        using (var ctsTimeout = CancellationTokenSource.CreateLinkedTokenSource(cts.Token))
        {
            ctsTimeout.CancelAfter(TimeSpan.FromSeconds(5));
            int pos = 0;
            while (pos < buffer.Length)
            {
                int len = buffer.Length - pos;
                int read = await pipe.ReadAsync(buffer.Slice(pos, len), ctsTimeout.Token);
                // Zero bytes means the client closed its end before sending the full message.
                if (read == 0)
                    throw new EndOfStreamException("Pipe closed before the message was complete");
                pos += read;
            }
        }
    }
    #endregion

    #region Send Commands
    public static void SendCommand_RestoreFromTray()
    {
        SendCommand((byte)AppCommand.RestoreFromTray);
    }

    /// <summary>
    /// Connects on the local machine, waiting up to 1000 ms; if no server is listening, Connect
    /// throws TimeoutException to the caller. The byte is sent unchecked, and the server drops
    /// values it doesn't know.
    /// </summary>
    public static void SendCommand(byte command)
    {
        using (var pipeClient = new NamedPipeClientStream(".", "PetiteMonitor", PipeDirection.Out))
        {
            pipeClient.Connect(1000);

            pipeClient.Write(MagicNumber, 0, MagicNumber.Length);
            pipeClient.WriteByte(command);
            
            pipeClient.Close();
        }
    }

    public static void SendCommand(AppCommand command)
    {
        SendCommand((byte)command);
    }
    #endregion
}
