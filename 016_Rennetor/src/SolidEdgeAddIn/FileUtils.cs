/*
 * Mirrors the Windows COM structured-storage flags. The STGM values pick access, sharing, creation
 * and transaction modes when a storage is opened, and the STGC values pick how a transacted commit
 * behaves. Flags from different groups are combined with bitwise OR.
 */
using SolidEdgeConstants;
using System;

namespace Rennetor.SolidEdgeAddIn
{
    internal struct STGMConstants
    {
        internal const UInt32 STGM_READ = 0x00000000;
        internal const UInt32 STGM_WRITE = 0x00000001;
        internal const UInt32 STGM_READWRITE = 0x00000002;
        internal const UInt32 STGM_SHARE_DENY_NONE = 0x00000040;
        /// <summary>
        /// DENY_READ 0x30 contains the bits of DENY_WRITE 0x20 and EXCLUSIVE 0x10, so choose one
        /// share value rather than OR-ing them.
        /// </summary>
        internal const UInt32 STGM_SHARE_DENY_READ = 0x00000030;
        internal const UInt32 STGM_SHARE_DENY_WRITE = 0x00000020;
        internal const UInt32 STGM_SHARE_EXCLUSIVE = 0x00000010;
        internal const UInt32 STGM_PRIORITY = 0x00040000;
        internal const UInt32 STGM_CREATE = 0x00001000;
        internal const UInt32 STGM_CONVERT = 0x00020000;
        /// <summary>
        /// READ, FAILIFTHERE and DIRECT are 0, so they apply by default and a mask test cannot
        /// detect them.
        /// </summary>
        internal const UInt32 STGM_FAILIFTHERE = 0x00000000;
        internal const UInt32 STGM_DIRECT = 0x00000000;
        internal const UInt32 STGM_TRANSACTED = 0x00010000;
        internal const UInt32 STGM_NOSCRATCH = 0x00100000;
        internal const UInt32 STGM_NOSNAPSHOT = 0x00200000;
        internal const UInt32 STGM_SIMPLE = 0x08000000;
        internal const UInt32 STGM_DIRECT_SWMR = 0x00400000;
        internal const UInt32 STGM_DELETEONRELEASE = 0x04000000;
    }

    internal struct tagSTGC
    {
        internal const UInt32 STGC_DEFAULT = 0;
        internal const UInt32 STGC_OVERWRITE = 1;
        internal const UInt32 STGC_ONLYIFCURRENT = 2;
        internal const UInt32 STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE = 4;
        internal const UInt32 STGC_CONSOLIDATE = 8;
    }
}
