/*
 * Creates and reads a small named shared memory block that other processes can open by name.
 * Initialize must run before any read: it creates the block once, with an allow rule for the world
 * SID, zero-fills it and writes the signature. The layout is a uint signature at offset 0, four
 * single bytes at 4–7 and four 32-bit color words at 8–23; the rest of the 128 bytes stay zero.
 * Each read opens its own view accessor and disposes it afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Security.AccessControl;
using System.Security.Principal;
using CyneRex.Utils;

namespace CyneRex.PetiteMonitor
{
    public class UserExtensionSharedMemory : IDisposable
    {
        /// <summary>
        /// Shared memory
        /// </summary>
        private MemoryMappedFile? shm;

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposedValue;  // To detect redundant calls

        // SHM size for user extension
        public const string UserExtensionSharedMemoryName = "PetiteMonitorUserExtension";
        /// <summary>
        /// 128 bytes, of which the layout uses the first 24.
        /// </summary>
        public const int UserExtensionSharedMemorySize = 128;
        public const uint UserExtensionSharedMemorySignature = 0x2141594E; // "NYA!" = signature

        public const int NumByteData = 4;
        public const int NumRGBData = 4;

        /// <summary>
        /// The offsets must stay consistent with NumByteData and NumRGBData. Four bytes from offset
        /// 4 end exactly where the color words begin at 8.
        /// </summary>
        private const int offsetSignature = 0;  // uint (32bit)
        private const int offsetByteData = 4;  // byte * 4
        private const int offsetRGBData = 8;  // uint (32bit) * 4


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserExtensionSharedMemory()
        {
            // nothing to do
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call releases the mapping; later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // デストラクタ
                    if (shm != null)
                    {
                        // After this, IsAvailable turns false and the reads throw
                        // InvalidOperationException.
                        shm.Dispose();
                        shm = null;
                    }
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // ファイナライザで2度解放しないようにする
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Calling Initialize again does nothing, so the block and its contents are never
            // re-created or cleared a second time.
            if (shm != null)
            {
                return;
            }

            // デフォルトのセキュリティだとほかのユーザーからの操作ができないので、権限を与える
            FileSecurity security = new FileSecurity();
            // The rule is built as a file ACL for the world SID. Its binary security descriptor is
            // then copied into the mapping's security at 896.
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.CreateFiles | FileSystemRights.AppendData | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes |
                FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadPermissions | FileSystemRights.ListDirectory,
                AccessControlType.Allow));
            MemoryMappedFileSecurity mmfsecurity = new MemoryMappedFileSecurity();
            mmfsecurity.SetSecurityDescriptorBinaryForm(security.GetSecurityDescriptorBinaryForm());
            // 共有メモリを作成
            shm = MemoryMappedFileFactory.CreateNew(UserExtensionSharedMemoryName, UserExtensionSharedMemorySize, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, mmfsecurity, HandleInheritability.None);
            using var view = shm.CreateViewAccessor();
            // 共有メモリクリア
            byte[] data = new byte[UserExtensionSharedMemorySize];
            // All 128 bytes are zeroed before the signature is written, so readers see zeros in
            // every data slot until something writes to them.
            view.WriteArray<byte>(0, data, 0, UserExtensionSharedMemorySize);
            view.Write(offsetSignature, UserExtensionSharedMemorySignature);
        }

        /// <summary>
        /// 共有メモリが初期化されているかどうかを返す
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return shm != null;
            }
        }

        /// <summary>
        /// バイトデータをReadする
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>byteデータ</returns>
        public byte ReadByteData(int index)
        {
            if (shm == null)
            {
                throw new InvalidOperationException("Shared memory is not initialized.");
            }
            if (index < 0 || index >= NumByteData)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Each byte has its own slot. Example: index 2 reads offset 6.
            int offset = offsetByteData + index;
            using var view = shm.CreateViewAccessor();
            return view.ReadByte(offset);
        }

        /// <summary>
        /// RGBデータをReadする
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>Colorオブジェクト</returns>
        public Color ReadRGBData(int index)
        {
            if (shm == null)
            {
                throw new InvalidOperationException("Shared memory is not initialized.");
            }
            if (index < 0 || index >= NumRGBData)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Example: index 3 gives 8+12=20. Because offsetRGBData is 8, every valid index gives
            // a multiple of 4, so the check below passes.
            int offset = offsetRGBData + index * 4;
            if (offset % 4 != 0)
            {
                throw new ArgumentException("Invalid offset.");
            }

            using var view = shm.CreateViewAccessor();
            uint v = ReadUInt32Atomically(view, offset);
            // The word is read as 0x00RRGGBB; the top byte is ignored and the color is fully
            // opaque. Example: 0x00FF8000 gives R 255, G 128, B 0.
            byte r = (byte)((v >> 16) & 0xFF);
            byte g = (byte)((v >> 8) & 0xFF);
            byte b = (byte)(v & 0xFF);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// uint値をアトミックにReadする
        /// </summary>
        /// <param name="view">view</param>
        /// <param name="offset">Offset</param>
        /// <returns>uint値</returns>
        private static uint ReadUInt32Atomically(MemoryMappedViewAccessor view, long offset)
        {
            // Reads the word twice, 10 ms apart, and returns only when both reads match. Each call
            // therefore blocks for at least 10 ms, and it keeps looping for as long as the value
            // keeps changing.
            while (true)
            {
                uint temp = view.ReadUInt32(offset);
                System.Threading.Thread.Sleep(10);
                uint data = view.ReadUInt32(offset);
                if (temp == data)
                {
                    return temp;  // データが一致したら返す
                }
            }
        }
    }
}
