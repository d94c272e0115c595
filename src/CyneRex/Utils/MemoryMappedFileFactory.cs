using System.IO;
using System.IO.MemoryMappedFiles;

namespace CyneRex.Utils
{
    public static class MemoryMappedFileFactory
    {
        /// <summary>
        /// net48 creates a named map with its security in one call.
        /// </summary>
        public static MemoryMappedFile CreateNew(string mapName, long capacity, MemoryMappedFileAccess access, MemoryMappedFileOptions options, MemoryMappedFileSecurity memoryMappedFileSecurity, HandleInheritability inheritability)
            => MemoryMappedFile.CreateNew(mapName, capacity, access, options, memoryMappedFileSecurity, inheritability);
    }
}
