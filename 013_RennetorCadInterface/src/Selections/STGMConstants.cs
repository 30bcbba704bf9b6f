/*
 * Holds the COM structured-storage access, sharing and creation flags and the commit flags as
 * unsigned constants, which are combined with bitwise OR when opening or committing storage.
 */
namespace Rennetor.CadInterface.Selections
{
    internal struct STGMConstants
    {
        /// <summary>
        /// Access modes occupy the lowest bits, and READ is zero, so a flag set with neither WRITE
        /// nor READWRITE means read-only access.
        /// </summary>
        internal const uint STGM_READ = 0x00000000;
        internal const uint STGM_WRITE = 0x00000001;
        internal const uint STGM_READWRITE = 0x00000002;
        internal const uint STGM_SHARE_DENY_NONE = 0x00000040;
        internal const uint STGM_SHARE_DENY_READ = 0x00000030;
        internal const uint STGM_SHARE_DENY_WRITE = 0x00000020;
        internal const uint STGM_SHARE_EXCLUSIVE = 0x00000010;
        internal const uint STGM_PRIORITY = 0x00040000;
        internal const uint STGM_CREATE = 0x00001000;
        internal const uint STGM_CONVERT = 0x00020000;
        /// <summary>
        /// FAILIFTHERE and DIRECT are also zero, so they are the defaults whenever CREATE or
        /// TRANSACTED is absent, and a bitwise test cannot detect them.
        /// </summary>
        internal const uint STGM_FAILIFTHERE = 0x00000000;
        internal const uint STGM_DIRECT = 0x00000000;
        internal const uint STGM_TRANSACTED = 0x00010000;
        internal const uint STGM_NOSCRATCH = 0x00100000;
        internal const uint STGM_NOSNAPSHOT = 0x00200000;
        internal const uint STGM_SIMPLE = 0x08000000;
        internal const uint STGM_DIRECT_SWMR = 0x00400000;
        internal const uint STGM_DELETEONRELEASE = 0x04000000;
    }

    internal struct tagSTGC
    {
        internal const uint STGC_DEFAULT = 0x00000000;
        internal const uint STGC_OVERWRITE = 0x00000001;
        internal const uint STGC_ONLYIFCURRENT = 0x00000002;
        internal const uint STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE = 0x00000004;
        internal const uint STGC_CONSOLIDATE = 0x00000008;
    }
}
