using System;

namespace SQLite
{
	/// <summary>
	/// Flags combine with bitwise OR; the Protection values are not single bits, e.g.
	/// ProtectionCompleteUntilFirstUserAuthentication equals Complete | CompleteUnlessOpen.
	/// </summary>
	[Flags]
	public
	enum SQLiteOpenFlags {
		ReadOnly = 0x00000001,  /* Ok for sqlite3_open_v2() */
		ReadWrite = 0x00000002,  /* Ok for sqlite3_open_v2() */
		Create = 0x00000004,  /* Ok for sqlite3_open_v2() */
		NoMutex = 0x00008000,  /* Ok for sqlite3_open_v2() */
		FullMutex = 0x00010000,  /* Ok for sqlite3_open_v2() */
		SharedCache = 0x00020000,  /* Ok for sqlite3_open_v2() */
		PrivateCache = 0x00040000,  /* Ok for sqlite3_open_v2() */
		ProtectionComplete = 0x00100000,  /* VFS only */
		ProtectionCompleteUnlessOpen = 0x00200000,  /* VFS only */
		ProtectionCompleteUntilFirstUserAuthentication = 0x00300000, /* VFS only */
		ProtectionNone = 0x00400000  /* VFS only */
	}
}
