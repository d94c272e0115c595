// Stands in for NamedPipeServerStreamAcl (.NET 5+, Windows), which net48 lacks. Mono's pipes are
// Unix sockets with no ACL, so the PipeSecurity is not applied.
namespace System.IO.Pipes
{
    public static class NamedPipeServerStreamAcl
    {
        public static NamedPipeServerStream Create(string pipeName, PipeDirection direction, int maxNumberOfServerInstances,
            PipeTransmissionMode transmissionMode, PipeOptions options, int inBufferSize, int outBufferSize,
            PipeSecurity? pipeSecurity)
        {
            return new NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, transmissionMode, options,
                inBufferSize, outBufferSize);
        }
    }
}
