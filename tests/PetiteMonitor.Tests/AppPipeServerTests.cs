/*
 * Checks AppPipeServer end to end over the named pipe. Subscribing the same command twice throws,
 * and a three-byte message that is not a valid command frame is ignored. SendCommand delivers
 * RestoreFromTray to its handler, and after Dispose sending fails and the Exit handler never runs.
 */
using System.IO.Pipes;
using CyneRex.PetiteMonitor;

namespace PetiteMonitor.Tests;

public class AppPipeServerTests
{
    [Fact]
    public void CommandReachesItsSubscriberAndAWrongMessageIsDropped()
    {
        var server = new AppPipeServer();
        using var restored = new ManualResetEventSlim();
        var exited = false;
        Action onRestore = () => restored.Set();
        server.SubscribeCommand(AppCommand.RestoreFromTray, onRestore);
        server.SubscribeCommand(AppCommand.Exit, () => exited = true);
        Assert.Throws<InvalidOperationException>(() => server.SubscribeCommand(AppCommand.RestoreFromTray, onRestore));
        server.Start();

        using (var client = new NamedPipeClientStream(".", "PetiteMonitor", PipeDirection.Out))
        {
            client.Connect(1000);
            client.Write([1, 2, (byte)AppCommand.Exit], 0, 3);
        }
        // Mono's pipe is a socket that accepts until the server has reopened it.
        Thread.Sleep(500);
        AppPipeServer.SendCommand(AppCommand.RestoreFromTray);

        // The handler is signalled through an event, so the test waits up to five seconds for it
        // instead of checking at once.
        Assert.True(restored.Wait(5000));
        Assert.False(exited);

        server.Dispose();
        Assert.ThrowsAny<Exception>(() => AppPipeServer.SendCommand(AppCommand.Exit));
        Assert.False(exited);
    }
}
