/*
 * Supports a mixed native and managed module in three ways: it tracks module load and unload
 * through shared static state, it declares imports from the C runtime, kernel32, user32 and
 * oleaut32, and it works on native structures by reading and writing 32-bit words at fixed byte
 * offsets. The triangulation helpers cover simplex lists, facet arrays that grow with calloc,
 * vertex sets, random insertion orders, bounding boxes and orientation and in-circle signs. The
 * container helpers cover strings, BSTRs, variants, handles and temporary buffers. A
 * language-support slot must get its GC handle from ConstructLanguageSupport before LoadModule
 * stores failure messages in it. Facet arrays change size through SetFacetCount, which calls Grow
 * and then MoveFacets.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;

internal unsafe partial class ModuleGlobals
{
	/// <summary>
	/// Kept at a fixed address, as are the other FixedAddressValueType fields here, so a pointer
	/// taken to it stays valid when the garbage collector compacts the heap. ResetPerProcessState
	/// returns it to default(Progress.State).
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perProcessState;

	/// <summary>
	/// Set to 1 by the Interlocked.Exchange in UninitializeModule, so only the first unload
	/// callback gets past the guard. ResetUninitializeStarted writes 0 back, which lets the next
	/// callback through again.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitializeStarted;

	/// <summary>
	/// ResetVtablesState returns this to default(Progress.State); like the other state fields it
	/// changes only through a plain write.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State vtablesState;

	/// <summary>
	/// ResetPerAppDomainState returns this to default(Progress.State).
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perAppDomainState;

	/// <summary>
	/// Start of the app-domain exit list, a block of function pointers that _initatexit_app_domain
	/// allocates with Marshal.AllocHGlobal.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Exit-list end marker. _initatexit_app_domain sets it equal to the start, which leaves the
	/// list with no entries.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// ResetNativeState returns this to default(Progress.State).
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State nativeState;

	/// <summary>
	/// UninitializeModule does nothing while this is 0. ResetUninitializeEnabled writes 0, which
	/// turns later unload callbacks into no-ops.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitializeEnabled;

	/// <summary>
	/// ResetInitializedFlag writes false here with a plain store.
	/// </summary>
	[FixedAddressValueType]
	internal static bool initializedFlag;

	/// <summary>
	/// Capacity of the app-domain exit list counted in entries, not bytes. _initatexit_app_domain
	/// sets it to 32.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Static module root, kept at a fixed address like the other state fields.
	/// </summary>
	[FixedAddressValueType]
	internal static ModuleRoot moduleRoot;

	/// <summary>
	/// This declaration, like __security_init_cookie, NativeIntCall and _com_issue_error below, has
	/// no DllImport attribute and so names no library. The other externs all name one.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _getFiberPtrId();

	/// <summary>
	/// Each import below sets SetLastError. msvcrt entries use Cdecl except _CxxThrowException,
	/// which is StdCall. kernel32, user32 and oleaut32 entries are StdCall. ThrowLastError reads
	/// the error through the imported GetLastError and not through Marshal.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	/// <summary>
	/// YieldThread passes 0, which gives up the rest of the calling thread's time slice.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int NativeIntCall(int* p0, int p1);

	/// <summary>
	/// EntryPoint names the exported symbol because the managed method name differs from it. The
	/// random-order helpers take their index arrays from this import, and DeleteArray releases the
	/// simplex arrays in the Clear methods.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??_U@YAPAXI@Z", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* NewArray(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetCurrentThreadId();

	/// <summary>
	/// calloc returns zeroed memory. Facet slots that a Grow method adds therefore start as zero
	/// bytes, because the ConstructFacetChecks methods write nothing.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* calloc(uint p0, uint p1);

	/// <summary>
	/// Releases every heap block in this file that came from malloc, calloc or _recalloc: facet and
	/// array buffers, plex blocks and temporary buffers.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void free(void* p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??_V@YAXPAX@Z", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteArray(void* p0);

	/// <summary>
	/// The @ prefix lets the keyword serve as a method name. The CreateSimplexList methods get
	/// their 12-byte list blocks here, and delete releases them and anything freed through the
	/// Delete methods with bit 0 of the flags set.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??2@YAPAXI@Z", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* @new(uint p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void delete(void* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetLastError();

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetVersion();

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CloseHandle(void* p0);

	/// <summary>
	/// SafeCopyString calls this with a destination capacity counted in characters, as wcscpy_s
	/// expects.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CompareStringA(uint p0, uint p1, sbyte* p2, int p3, sbyte* p4, int p5);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int lstrcmpiW(char* p0, char* p1);

	[DllImport("oleaut32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint SysStringByteLen(char* p0);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* CharUpperA(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _com_issue_error(int p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int lstrcmpiA(sbyte* p0, sbyte* p1);

	/// <summary>
	/// InterlockedExchangePointer and SelectThunk both call this. Passing int* means only 32-bit
	/// pointer values can be swapped.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedExchange(int* p0, int p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0, Exception p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AbortModuleLoad();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

	/// <summary>
	/// InitializeUninitializer passes UninitializeModule as the handler, so the unload event
	/// reaches it.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUninitializer(EventHandler p0);

	/// <summary>
	/// Only UninitializeNative calls this, and only while nativeStarted is set.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedDecrement(int* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedIncrement(int* p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double fabs(double p0);

	/// <summary>
	/// The random-order helpers divide by 32767, the top of the range this C runtime's rand
	/// returns.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int rand();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* LocalFree(void* p0);

	/// <summary>
	/// ConvertWideToMultiByte calls this up to three times: a first conversion, a size query with a
	/// null output, and a retry.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	[DllImport("oleaut32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void VariantInit(tagVARIANT* p0);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe char* CharUpperW(char* p0);

	/// <summary>
	/// AssignBstr and CopyBstr copy a BSTR with this call, passing the source's byte length from
	/// SysStringByteLen.
	/// </summary>
	[DllImport("oleaut32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int _resetstkoflw();

	/// <summary>
	/// AssignVariant, CopyVariant, InternalCopyVariant and AssignVariantT copy variants through
	/// this import.
	/// </summary>
	[DllImport("oleaut32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* malloc(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int lstrlenW(char* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int lstrlenA(sbyte* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CompareStringW(uint p0, uint p1, char* p2, int p3, char* p4, int p5);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetEnvironmentVariableA(sbyte* p0, sbyte* p1, uint p2);

	/// <summary>
	/// ReallocConvertBuffer resizes heap buffers with this call. It keeps the old contents up to
	/// the smaller size and zeroes any added bytes.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetStringTypeExW(uint p0, uint p1, char* p2, int p3, ushort* p4);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetStringTypeExA(uint p0, uint p1, sbyte* p2, int p3, ushort* p4);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe char* CharLowerW(char* p0);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* CharLowerA(sbyte* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetEnvironmentVariableW(char* p0, char* p1, uint p2);

	/// <summary>
	/// Returns true for every reason value, including the 0 and 1 that the next two methods test.
	/// The int intermediate only carries the answer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInDllMain()
	{
		int reason;
		// uint.MaxValue means no DllMain reason is being handled.
		if (__native_dllmain_reason == uint.MaxValue)
		{
			reason = 0;
		}
		else
		{
			reason = 1;
		}
		return reason != 0;
	}

	/// <summary>
	/// This and IsInProcessDetach compare the same shared field, so at most one of them is true at
	/// a time.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInProcessAttach()
	{
		return __native_dllmain_reason == 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInProcessDetach()
	{
		return __native_dllmain_reason == 0;
	}

	/// <summary>
	/// Same shape as IsInDllMain, but tests __native_vcclrit_reason.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInVcclrit()
	{
		int reason;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			reason = 0;
		}
		else
		{
			reason = 1;
		}
		return reason != 0;
	}

	/// <summary>
	/// Managed code may run outside DllMain, or inside it when vcclrit is active, or during DllMain
	/// for reasons other than process attach (1) and detach (0).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSafeForManagedCode()
	{
		int reason;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			reason = 0;
		}
		else
		{
			reason = 1;
		}
		// Outside DllMain the answer is true at once, and the vcclrit reason is not read at all.
		if (reason == 0)
		{
			return true;
		}
		int reason2;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			reason2 = 0;
		}
		else
		{
			reason2 = 1;
		}
		if (reason2 != 0)
		{
			return true;
		}
		int result;
		// Trace: with the DllMain reason 1 and the vcclrit reason uint.MaxValue, both earlier
		// tests fall through, IsInProcessAttach is true, and the method returns false. With reason
		// 2 it returns true.
		if (IsInProcessAttach() || IsInProcessDetach())
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// Has the int(void*) shape of UninitializeNative and returns 0 whatever cookie is passed.
	/// </summary>
	internal unsafe static int DoNothing(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True in two cases: adb() holds while qo is false, or adc() holds while qq is false and the
	/// native startup state is __uninitialized. UninitializeNative leaves qo and qq false, so after
	/// it runs only adb, adc and the startup state decide.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsUninitializationRequired()
	{
		int result;
		if ((adb() && !qo) || (adc() && !qq && __native_startup_state == __enative_startup_state.__uninitialized))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsModuleFlagSet()
	{
		return qp;
	}

	/// <summary>
	/// Each Reset method writes one static back to zero, false or default with a plain store. The
	/// guard in UninitializeModule instead uses Interlocked operations on uninitializeStarted.
	/// </summary>
	internal static void ResetUninitializeEnabled()
	{
		uninitializeEnabled = 0;
	}

	internal static void ResetUninitializeStarted()
	{
		uninitializeStarted = 0;
	}

	internal static void ResetInitializedFlag()
	{
		initializedFlag = false;
	}

	internal static void ResetVtablesState()
	{
		vtablesState = default(Progress.State);
	}

	internal static void ResetNativeState()
	{
		nativeState = default(Progress.State);
	}

	internal static void ResetPerAppDomainState()
	{
		perAppDomainState = default(Progress.State);
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = default(Progress.State);
	}

	/// <summary>
	/// The failure text goes into the slot before adg() runs, so a failure reported afterwards
	/// through GetGcHandleMessage names this step. The slot must already hold a handle from
	/// ConstructLanguageSupport.
	/// </summary>
	internal unsafe static void InitializeDefaultDomain(LanguageSupport* ptdNativeDllInit)
	{
		SetGcHandleMessage((GcHandleSlot*)ptdNativeDllInit, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		adg();
	}

	/// <summary>
	/// Same order: the message is stored first, then UninitializeModule is registered for the
	/// unload events.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(LanguageSupport* ptdNativeDllInit)
	{
		SetGcHandleMessage((GcHandleSlot*)ptdNativeDllInit, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(UninitializeModule);
	}

	/// <summary>
	/// UninitializeAfterLoadFailure goes through this wrapper, while UninitializeModule calls
	/// _app_exit_callback directly.
	/// </summary>
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// _exit_callback runs and qo is cleared before the native state is touched, and qq is cleared
	/// last, so both flags end false whether or not nativeStarted was set. Every cookie gives 0.
	/// </summary>
	internal unsafe static int UninitializeNative(void* cookie)
	{
		_exit_callback();
		qo = false;
		// _cexit runs only when the native startup flag is set, and the state goes back to
		// uninitialized so a later load starts over.
		if (nativeStarted)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			nativeStarted = false;
		}
		qq = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void UninitializeModule(object source, EventArgs arguments)
	{
		// Runs at most once: the exchange lets only the first caller through, and only while
		// uninitialization is enabled.
		if (uninitializeEnabled == 0 || Interlocked.Exchange(ref uninitializeStarted, 1) != 0)
		{
			return;
		}
		// Only the unload that takes the count to zero runs the process-wide teardown.
		bool finalModuleUnload = Interlocked.Decrement(ref loadedModuleCount) == 0;
		// The exit callback runs on every unload that passes the guard; UninitializeProcess
		// follows only on the final one. Example: with loadedModuleCount 2, the first unload drops
		// the count to 1, runs the callback and skips UninitializeProcess.
		_app_exit_callback();
		if (finalModuleUnload)
		{
			UninitializeProcess();
		}
	}

	/// <summary>
	/// Reverses the increment LoadModule made. It uses the same final-unload rule as
	/// UninitializeModule but skips the uninitializeEnabled and uninitializeStarted checks. An
	/// error raised during teardown is joined with the original load failure instead of replacing
	/// it.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void UninitializeAfterLoadFailure(LanguageSupport* ptdNativeDllInit, Exception innerException)
	{
		try
		{
			bool finalModuleUnload = Interlocked.Decrement(ref loadedModuleCount) == 0;
			RunAppExitCallback();
			if (finalModuleUnload)
			{
				UninitializeProcess();
			}
		}
		catch (Exception value)
		{
			ThrowNestedModuleLoadException(innerException, value);
		}
		catch
		{
			// Anything thrown that is not an Exception lands here and is reported with a null
			// second exception.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LoadModule(LanguageSupport* ptdNativeDllInit)
	{
		bool incremented = false;
		// The increment sits in a finally so a thread abort cannot land between it and setting the
		// flag; the failure path then undoes exactly what was counted.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetGcHandleMessage((GcHandleSlot*)ptdNativeDllInit, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref loadedModuleCount);
				incremented = true;
			}
			adu(ptdNativeDllInit);
		}
		catch (Exception innerException)
		{
			if (incremented)
			{
				UninitializeAfterLoadFailure(ptdNativeDllInit, innerException);
			}
			// The message shown is whatever the current stage last put into the GC handle, so it
			// names the step that failed.
			ThrowModuleLoadException(GetGcHandleMessage((GcHandleSlot*)ptdNativeDllInit), innerException);
		}
		catch
		{
			// A throw that is not an Exception takes the same undo path, with a null inner
			// exception.
			if (incremented)
			{
				UninitializeAfterLoadFailure(ptdNativeDllInit, null);
			}
			ThrowModuleLoadException(GetGcHandleMessage((GcHandleSlot*)ptdNativeDllInit), null);
		}
	}

	/// <summary>
	/// Must run before any Set or Get of the message on this slot, because those read the handle
	/// stored here. DestructLanguageSupport releases it.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* ptdNativeDllInit)
	{
		AllocGcHandle((GcHandleSlot*)ptdNativeDllInit);
		return ptdNativeDllInit;
	}

	internal unsafe static void DestructLanguageSupport(LanguageSupport* ptdNativeDllInit)
	{
		FreeGcHandle((GcHandleSlot*)ptdNativeDllInit);
	}

	/// <summary>
	/// GCHandle.Alloc(null) gives a Normal handle with no target; SetGcHandleMessage fills the
	/// target later.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GcHandleSlot* AllocGcHandle(GcHandleSlot* ptdGcHandle)
	{
		// Stores the handle in a 32-bit slot, so this layout assumes 32-bit pointers.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)ptdGcHandle = (int)intPtr.ToPointer();
		return ptdGcHandle;
	}

	/// <summary>
	/// After freeing, the slot is zeroed so no stale handle value stays in it.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeGcHandle(GcHandleSlot* ptdGcHandle)
	{
		IntPtr value = new IntPtr(*(int*)ptdGcHandle);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)ptdGcHandle = 0;
	}

	/// <summary>
	/// Replaces the target. The Normal handle keeps the string alive until the next replacement or
	/// FreeGcHandle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GcHandleSlot* SetGcHandleMessage(GcHandleSlot* ptdGcHandle, string value)
	{
		IntPtr value2 = new IntPtr(*(int*)ptdGcHandle);
		GCHandle gCHandle = (GCHandle)value2;
		gCHandle.Target = value;
		return ptdGcHandle;
	}

	/// <summary>
	/// Casts the target to string. It returns the last stored message, or null if none was stored
	/// since AllocGcHandle.
	/// </summary>
	internal unsafe static string GetGcHandleMessage(GcHandleSlot* ptdGcHandle)
	{
		IntPtr value = new IntPtr(*(int*)ptdGcHandle);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	internal unsafe static void RegisterAppDomainExit()
	{
		_atexit_m_appdomain(&aen);
	}

	/// <summary>
	/// PrepareAtExit runs only when IsAtExitReady is false, and the readiness is checked again
	/// afterwards. The result reports whether preparation took effect instead of assuming it did.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureAtExitReady()
	{
		if (!IsAtExitReady())
		{
			PrepareAtExit();
		}
		return IsAtExitReady();
	}

	/// <summary>
	/// Returns 1 only when the list was set up; the app-domain variant below returns 1 either way.
	/// Begin and end start equal, which marks the list empty. Marshal.AllocHGlobal raises
	/// OutOfMemoryException on failure instead of returning zero, so no null check follows.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool dynamicInitialization = EnsureAtExitReady();
		int result = 0;
		if (dynamicInitialization == true)
		{
			// 128 bytes hold 32 four-byte function pointers, the starting size recorded here.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)intPtr.ToPointer();
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup as _initatexit_m, stored in the app-domain fields.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool dynamicInitialization = EnsureAtExitReady();
		if (dynamicInitialization == true)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)intPtr.ToPointer();
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// The handle word is zeroed first so SetModuleRootValue starts from an empty slot.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void ConstructModuleRoot(ModuleRoot* thiz, object value)
	{
		*(int*)thiz = 0;
		SetModuleRootValue(thiz, value);
	}

	/// <summary>
	/// A zero word means no value and gives null; a nonzero word is turned back into a GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetModuleRootValue(ModuleRoot* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			IntPtr value = new IntPtr(num);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Takes the module that defines ThisModule, which is where ResolveMethodPointer looks up its
	/// tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the incoming pointer value as a metadata method token, not as an address. The token
	/// is resolved in this module, and RuntimeMethodHandle.GetFunctionPointer supplies the entry
	/// point that is returned.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	internal unsafe static CStringData* GetStringData(StringDv* thiz)
	{
		// A string handle points 16 bytes past its header, right at the characters; the header is
		// always reached by stepping back 16 bytes.
		return (CStringData*)(*(int*)thiz - 16);
	}

	/// <summary>
	/// Inverse of GetStringData: it stores the header address plus 16, so GetStringData then
	/// returns pData unchanged.
	/// </summary>
	internal unsafe static void AttachStringData(StringDv* thiz, CStringData* pData)
	{
		*(int*)thiz = (int)pData + 16;
	}

	/// <summary>
	/// Same 16-byte step as AttachStringData: the characters start right after the header.
	/// </summary>
	internal unsafe static void* GetStringBuffer(CStringData* thiz)
	{
		return (void*)((int)thiz + 16);
	}

	/// <summary>
	/// Finds the source header with the same 16-byte step back, clones it through CloneStringData,
	/// and points this string at the clone's characters.
	/// </summary>
	[SpecialName]
	internal unsafe static StringAg* AssignStringAg(StringAg* thiz, StringAg* strSrc)
	{
		CStringData* cStringData = (CStringData*)(*(int*)strSrc - 16);
		CStringData* value = CloneStringData(cStringData);
		*(int*)thiz = (int)value + 16;
		return thiz;
	}

	/// <summary>
	/// Same clone-and-attach steps as AssignStringAg, for the other string type.
	/// </summary>
	[SpecialName]
	internal unsafe static StringDv* AssignStringDv(StringDv* thiz, StringDv* strSrc)
	{
		CStringData* pData = (CStringData*)(*(int*)strSrc - 16);
		CStringData* cStringData = CloneStringData(pData);
		*(int*)thiz = (int)cStringData + 16;
		return thiz;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsStringLocked(CStringData* thiz)
	{
		// A negative reference count at header offset 12 marks the buffer as locked.
		return *(int*)((int)thiz + 12) < 0;
	}

	/// <summary>
	/// The increment is atomic, so threads that share one data block do not lose counts.
	/// </summary>
	internal unsafe static void AddStringRef(CStringData* thiz)
	{
		InterlockedIncrement((int*)((int)thiz + 12));
	}

	/// <summary>
	/// Passes ThrowHResult the same code that AllocateTempHeap and ReallocConvertBuffer use when an
	/// allocation returns null.
	/// </summary>
	internal static void ThrowOutOfMemory()
	{
		ThrowHResult(-2147024882);
	}

	/// <summary>
	/// Both lengths are byte counts because the pointers are sbyte; nDestLen is the destination
	/// capacity and nChars the amount copied.
	/// </summary>
	internal unsafe static void CopyChars(sbyte* pchDest, uint nDestLen, sbyte* pchSrc, int nChars)
	{
		memcpy_s(pchDest, nDestLen, pchSrc, (uint)nChars);
	}

	/// <summary>
	/// The exception object is one word holding the HRESULT.
	/// </summary>
	internal unsafe static CAtlException* ConstructAtlException(CAtlException* thiz, int hr)
	{
		*(int*)thiz = hr;
		return thiz;
	}

	/// <summary>
	/// afz runs first. The memory is released with delete only when bit 0 of __flags is set, and
	/// the pointer is returned either way, so after a call with bit 0 set it must not be used.
	/// </summary>
	internal unsafe static void* DeleteTriangulatorDouble(DT_Ctor_double* thiz, uint __flags)
	{
		afz(thiz);
		if ((__flags & 1) != 0)
		{
			delete(thiz);
		}
		return thiz;
	}

	/// <summary>
	/// Float counterpart of DeleteTriangulatorDouble, with afy as the cleanup step.
	/// </summary>
	internal unsafe static void* DeleteTriangulatorFloat(DT_Ctor_float* thiz, uint __flags)
	{
		afy(thiz);
		if ((__flags & 1) != 0)
		{
			delete(thiz);
		}
		return thiz;
	}

	/// <summary>
	/// Zeroes only the first three words; any bytes past offset 12 keep whatever the storage held.
	/// </summary>
	internal unsafe static DT_Ctor_float* ConstructTriangulatorFloat(DT_Ctor_float* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		return thiz;
	}

	/// <summary>
	/// Same cleanup as DeleteTriangulatorFloat, without releasing the memory.
	/// </summary>
	internal unsafe static void DestructTriangulatorFloat(DT_Ctor_float* thiz)
	{
		afy(thiz);
	}

	/// <summary>
	/// Double counterpart of ConstructTriangulatorFloat; it also zeroes only three words.
	/// </summary>
	internal unsafe static DT_Ctor_double* ConstructTriangulatorDouble(DT_Ctor_double* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		return thiz;
	}

	internal unsafe static void DestructTriangulatorDouble(DT_Ctor_double* thiz)
	{
		afz(thiz);
	}

	/// <summary>
	/// Layout: head at 0, current at 4, cached count at 8. Copying the head into current makes
	/// GetCurrentSimplex return the first simplex again.
	/// </summary>
	internal unsafe static void ResetSimplexIterator(SimplexList* thiz)
	{
		*(int*)((int)thiz + 4) = *(int*)thiz;
	}

	internal unsafe static int GetSimplexCount(SimplexList* thiz)
	{
		// A negative count means not yet counted; the list is walked once through the next link at
		// offset 28 and the result is cached.
		if (*(int*)((int)thiz + 8) < 0)
		{
			int num = 0;
			// Example: with A linking to B, B to C and C to null, and a count of -1, the loop
			// visits three simplices and stores 3. Later calls return 3 without walking, so the
			// chain is not counted again.
			for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)(*(int*)thiz); ptr != null; ptr = (SIMPLEX_2D*)(*(int*)((int)ptr + 28)))
			{
				num++;
			}
			*(int*)((int)thiz + 8) = num;
		}
		return *(int*)((int)thiz + 8);
	}

	/// <summary>
	/// Reads the current word without advancing it.
	/// </summary>
	internal unsafe static SIMPLEX_2D* GetCurrentSimplex(SimplexList* thiz)
	{
		return (SIMPLEX_2D*)(*(int*)((int)thiz + 4));
	}

	/// <summary>
	/// Moves the pointer 4 bytes to the embedded base part before calling ago. A null pointer stays
	/// null instead of becoming address 4. The three methods below repeat this for their own types.
	/// </summary>
	internal unsafe static void ReleaseConstructorEventsEc(ConstructorEventsEc* thiz)
	{
		ConstructorEventsEc* thiz2 = ((thiz == null) ? null : ((ConstructorEventsEc*)((int)thiz + 4)));
		ago((CBaseConstructorEvents*)thiz2);
	}

	internal unsafe static void ReleaseConstructorEventsEd(ConstructorEventsEd* thiz)
	{
		ConstructorEventsEd* thiz2 = ((thiz == null) ? null : ((ConstructorEventsEd*)((int)thiz + 4)));
		ago((CBaseConstructorEvents*)thiz2);
	}

	internal unsafe static void ReleaseConstructorEventsEf(ConstructorEventsEf* thiz)
	{
		ConstructorEventsEf* thiz2 = ((thiz == null) ? null : ((ConstructorEventsEf*)((int)thiz + 4)));
		ago((CBaseConstructorEvents*)thiz2);
	}

	internal unsafe static void ReleaseConstructorEventsEe(ConstructorEventsEe* thiz)
	{
		ConstructorEventsEe* thiz2 = ((thiz == null) ? null : ((ConstructorEventsEe*)((int)thiz + 4)));
		ago((CBaseConstructorEvents*)thiz2);
	}

	/// <summary>
	/// Frees the buffer but leaves the fields as they were, unlike RemoveAllEt, so the array must
	/// not be used afterwards. The next three methods do the same for their types.
	/// </summary>
	internal unsafe static void DestructArrayEt(ArrayEt* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructArrayEu(ArrayEu* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructArrayEv(ArrayEv* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructArrayEw(ArrayEw* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	/// <summary>
	/// The list's first word is its head node, and that node pointer serves as the starting
	/// position.
	/// </summary>
	internal unsafe static __POSITION* GetHeadPosition(NodeList* thiz)
	{
		return (__POSITION*)(*(int*)thiz);
	}

	/// <summary>
	/// Example: for nodes N1 then N2, a position at N1 returns N1+8, the node's data, and moves the
	/// position to N2 by reading N1's first word. A null position goes to ThrowHResult.
	/// </summary>
	internal unsafe static NodeItem** GetNextNode(NodeList* thiz, __POSITION** pos)
	{
		NodeList.CNode* result = (NodeList.CNode*)(*(int*)pos);
		if (result == null)
		{
			ThrowHResult(-2147467259);
		}
		*(int*)pos = *(int*)result;
		return (NodeItem**)((int)result + 8);
	}

	internal unsafe static void RemoveAllNodes(NodeList* thiz)
	{
		akr(thiz);
	}

	internal unsafe static SimplexList* CreateSimplexListEh(TriangulationEh* thiz)
	{
		// Returns null when there is no simplex array at offset 216; otherwise the list starts at
		// the head at 220 with the cached count at 224.
		if (*(int*)((int)thiz + 216) == 0)
		{
			return null;
		}
		// The 12 bytes hold the head, current and count words. Current starts at the head, so a
		// new list iterates from the first simplex.
		SimplexList* ptr = (SimplexList*)@new(12u);
		bool flag = false;
		SimplexList* result;
		try
		{
			if (ptr == null)
			{
				// When @new returns null, the result is null and the flag is set, so the finally
				// block does not delete a null pointer.
				result = null;
				flag = true;
			}
			else
			{
				int num = *(int*)((int)thiz + 224);
				*(int*)ptr = *(int*)((int)thiz + 220);
				*(int*)((int)ptr + 8) = num;
				*(int*)((int)ptr + 4) = *(int*)ptr;
				result = ptr;
				flag = true;
			}
		}
		finally
		{
			// The flag is set on every normal path, so the block is deleted only if an exception
			// leaves the try early.
			if (!flag)
			{
				delete(ptr);
			}
		}
		return result;
	}

	/// <summary>
	/// Frees the block at offset 196 and zeroes the two words after it, the same pattern
	/// RemoveAllEt applies to an array.
	/// </summary>
	internal unsafe static void ClearEh(TriangulationEh* thiz)
	{
		uint num = (uint)(*(int*)((int)thiz + 196));
		if (num != 0)
		{
			free((void*)num);
			*(int*)((int)thiz + 196) = 0;
		}
		*(int*)((int)thiz + 196 + 4) = 0;
		*(int*)((int)thiz + 196 + 8) = 0;
		// Deletes the simplex array and zeroes head and storage pointer so a later
		// CreateSimplexList sees no array.
		DeleteArray((void*)(*(int*)((int)thiz + 216)));
		*(int*)((int)thiz + 220) = 0;
		*(int*)((int)thiz + 216) = 0;
	}

	/// <summary>
	/// Walks the chain on every call and never reads or writes the cached count at offset 8. An
	/// empty head gives 0.
	/// </summary>
	internal unsafe static int CountSimplices(SimplexList* thiz)
	{
		int num = 0;
		for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)(*(int*)thiz); ptr != null; ptr = (SIMPLEX_2D*)(*(int*)((int)ptr + 28)))
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Same steps and offsets as CreateSimplexListEh, for this triangulation type.
	/// </summary>
	internal unsafe static SimplexList* CreateSimplexListEj(TriangulationEj* thiz)
	{
		if (*(int*)((int)thiz + 216) == 0)
		{
			return null;
		}
		SimplexList* ptr = (SimplexList*)@new(12u);
		bool flag = false;
		SimplexList* result;
		try
		{
			if (ptr == null)
			{
				result = null;
				flag = true;
			}
			else
			{
				int num = *(int*)((int)thiz + 224);
				*(int*)ptr = *(int*)((int)thiz + 220);
				*(int*)((int)ptr + 8) = num;
				*(int*)((int)ptr + 4) = *(int*)ptr;
				result = ptr;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(ptr);
			}
		}
		return result;
	}

	/// <summary>
	/// Same clearing steps and offsets as ClearEh.
	/// </summary>
	internal unsafe static void ClearEj(TriangulationEj* thiz)
	{
		uint num = (uint)(*(int*)((int)thiz + 196));
		if (num != 0)
		{
			free((void*)num);
			*(int*)((int)thiz + 196) = 0;
		}
		*(int*)((int)thiz + 196 + 4) = 0;
		*(int*)((int)thiz + 196 + 8) = 0;
		DeleteArray((void*)(*(int*)((int)thiz + 216)));
		*(int*)((int)thiz + 220) = 0;
		*(int*)((int)thiz + 216) = 0;
	}

	/// <summary>
	/// Same steps and offsets as CreateSimplexListEh.
	/// </summary>
	internal unsafe static SimplexList* CreateSimplexListEn(TriangulationEn* thiz)
	{
		if (*(int*)((int)thiz + 216) == 0)
		{
			return null;
		}
		SimplexList* ptr = (SimplexList*)@new(12u);
		bool flag = false;
		SimplexList* result;
		try
		{
			if (ptr == null)
			{
				result = null;
				flag = true;
			}
			else
			{
				int num = *(int*)((int)thiz + 224);
				*(int*)ptr = *(int*)((int)thiz + 220);
				*(int*)((int)ptr + 8) = num;
				*(int*)((int)ptr + 4) = *(int*)ptr;
				result = ptr;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(ptr);
			}
		}
		return result;
	}

	/// <summary>
	/// Same clearing steps as ClearEh.
	/// </summary>
	internal unsafe static void ClearEn(TriangulationEn* thiz)
	{
		uint num = (uint)(*(int*)((int)thiz + 196));
		if (num != 0)
		{
			free((void*)num);
			*(int*)((int)thiz + 196) = 0;
		}
		*(int*)((int)thiz + 196 + 4) = 0;
		*(int*)((int)thiz + 196 + 8) = 0;
		DeleteArray((void*)(*(int*)((int)thiz + 216)));
		*(int*)((int)thiz + 220) = 0;
		*(int*)((int)thiz + 216) = 0;
	}

	/// <summary>
	/// Same steps and offsets as CreateSimplexListEh.
	/// </summary>
	internal unsafe static SimplexList* CreateSimplexListEl(TriangulationEl* thiz)
	{
		if (*(int*)((int)thiz + 216) == 0)
		{
			return null;
		}
		SimplexList* ptr = (SimplexList*)@new(12u);
		bool flag = false;
		SimplexList* result;
		try
		{
			if (ptr == null)
			{
				result = null;
				flag = true;
			}
			else
			{
				int num = *(int*)((int)thiz + 224);
				*(int*)ptr = *(int*)((int)thiz + 220);
				*(int*)((int)ptr + 8) = num;
				*(int*)((int)ptr + 4) = *(int*)ptr;
				result = ptr;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(ptr);
			}
		}
		return result;
	}

	/// <summary>
	/// Same clearing steps as ClearEh.
	/// </summary>
	internal unsafe static void ClearEl(TriangulationEl* thiz)
	{
		uint num = (uint)(*(int*)((int)thiz + 196));
		if (num != 0)
		{
			free((void*)num);
			*(int*)((int)thiz + 196) = 0;
		}
		*(int*)((int)thiz + 196 + 4) = 0;
		*(int*)((int)thiz + 196 + 8) = 0;
		DeleteArray((void*)(*(int*)((int)thiz + 216)));
		*(int*)((int)thiz + 220) = 0;
		*(int*)((int)thiz + 216) = 0;
	}

	/// <summary>
	/// Releases only the buffer and leaves the count and capacity as they were; the three methods
	/// below do the same for their types.
	/// </summary>
	internal unsafe static void DestructFacetArrayFa(FacetArrayFa* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructFacetArrayFb(FacetArrayFb* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructFacetArrayFc(FacetArrayFc* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	internal unsafe static void DestructFacetArrayFd(FacetArrayFd* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
		}
	}

	/// <summary>
	/// nCount may be negative. GetSimplexCount reads a negative count as not yet counted and
	/// replaces it by walking the chain.
	/// </summary>
	internal unsafe static SimplexList* ConstructSimplexList(SimplexList* thiz, SIMPLEX_2D* pSimplices, int nCount)
	{
		*(int*)thiz = (int)pSimplices;
		*(int*)((int)thiz + 8) = nCount;
		*(int*)((int)thiz + 4) = (int)pSimplices;
		return thiz;
	}

	/// <summary>
	/// Each construction phase and point location is a single int word, so the Assign and Construct
	/// methods for them just store nValue.
	/// </summary>
	internal unsafe static ConstructorEventsEc.ConstructionPhase* AssignConstructionPhaseEc(ConstructorEventsEc.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	/// <summary>
	/// Frees the buffer and zeroes it together with the count at 4 and the capacity at 8. The
	/// fourth word at 12 is left alone. The three methods below do the same.
	/// </summary>
	internal unsafe static void RemoveAllEt(ArrayEt* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static ConstructorEventsEd.ConstructionPhase* AssignConstructionPhaseEd(ConstructorEventsEd.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static void RemoveAllEu(ArrayEu* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static ConstructorEventsEf.ConstructionPhase* AssignConstructionPhaseEf(ConstructorEventsEf.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static void RemoveAllEv(ArrayEv* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static ConstructorEventsEe.ConstructionPhase* AssignConstructionPhaseEe(ConstructorEventsEe.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static void RemoveAllEw(ArrayEw* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	/// <summary>
	/// Both vertex-set types keep the count at offset 32 and the array base at offset 28.
	/// </summary>
	internal unsafe static uint GetVertexCountFloat(VertexSetFloat* thiz)
	{
		return (uint)(*(int*)((int)thiz + 32));
	}

	internal unsafe static VERTEX_2Df* GetVertexFloat(VertexSetFloat* thiz, uint nIndex)
	{
		// Vertices are 12 bytes for float and 24 for double, so entry 3 is 36 or 72 bytes past the
		// array base held at offset 28.
		return (VERTEX_2Df*)((int)(nIndex * 12) + *(int*)((int)thiz + 28));
	}

	internal unsafe static ConstructorEventsEc.PointLocation* AssignPointLocationEc(ConstructorEventsEc.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	/// <summary>
	/// A point location is one int, so its own address is the address of its value.
	/// </summary>
	internal unsafe static int* GetPointLocationEc(ConstructorEventsEc.PointLocation* thiz)
	{
		return (int*)thiz;
	}

	internal unsafe static uint GetVertexCountDouble(VertexSetDouble* thiz)
	{
		return (uint)(*(int*)((int)thiz + 32));
	}

	internal unsafe static VERTEX_2Dd* GetVertexDouble(VertexSetDouble* thiz, uint nIndex)
	{
		return (VERTEX_2Dd*)((int)(nIndex * 24) + *(int*)((int)thiz + 28));
	}

	internal unsafe static ConstructorEventsEd.PointLocation* AssignPointLocationEd(ConstructorEventsEd.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static int* GetPointLocationEd(ConstructorEventsEd.PointLocation* thiz)
	{
		return (int*)thiz;
	}

	internal unsafe static ConstructorEventsEe.PointLocation* AssignPointLocationEe(ConstructorEventsEe.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static int* GetPointLocationEe(ConstructorEventsEe.PointLocation* thiz)
	{
		return (int*)thiz;
	}

	internal unsafe static ConstructorEventsEf.PointLocation* AssignPointLocationEf(ConstructorEventsEf.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static int* GetPointLocationEf(ConstructorEventsEf.PointLocation* thiz)
	{
		return (int*)thiz;
	}

	/// <summary>
	/// Four zero words: buffer, count, capacity and the word at 12. IsEmptyEt reads the count at 4.
	/// The other three array types use the same layout.
	/// </summary>
	internal unsafe static ArrayEt* ConstructArrayEt(ArrayEt* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static ArrayEu* ConstructArrayEu(ArrayEu* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static ArrayEv* ConstructArrayEv(ArrayEv* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static ArrayEw* ConstructArrayEw(ArrayEw* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	/// <summary>
	/// A construction status is one word, cleared to 0 here and by the three methods below.
	/// </summary>
	internal unsafe static ConstructorEventsEc.CConstructionStatus* ConstructStatusEc(ConstructorEventsEc.CConstructionStatus* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	internal unsafe static ConstructorEventsEd.CConstructionStatus* ConstructStatusEd(ConstructorEventsEd.CConstructionStatus* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	internal unsafe static ConstructorEventsEf.CConstructionStatus* ConstructStatusEf(ConstructorEventsEf.CConstructionStatus* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	internal unsafe static ConstructorEventsEe.CConstructionStatus* ConstructStatusEe(ConstructorEventsEe.CConstructionStatus* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	/// <summary>
	/// Same layout as the node list with the block size fixed at 10.
	/// </summary>
	internal unsafe static NodeListEx* ConstructListEx(NodeListEx* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		*(int*)((int)thiz + 16) = 0;
		*(int*)((int)thiz + 20) = 10;
		return thiz;
	}

	internal unsafe static ConstructorEventsEc.ConstructionPhase* ConstructConstructionPhaseEc(ConstructorEventsEc.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEd.ConstructionPhase* ConstructConstructionPhaseEd(ConstructorEventsEd.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEf.ConstructionPhase* ConstructConstructionPhaseEf(ConstructorEventsEf.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEe.ConstructionPhase* ConstructConstructionPhaseEe(ConstructorEventsEe.ConstructionPhase* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	/// <summary>
	/// Six words: the first five are zero and the block size sits at 20. FreeNode later treats the
	/// word at 16 as the free-list head and the word at 8 as the live-node count.
	/// </summary>
	internal unsafe static NodeList* ConstructNodeList(NodeList* thiz, uint nBlockSize)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		*(int*)((int)thiz + 16) = 0;
		*(int*)((int)thiz + 20) = (int)nBlockSize;
		return thiz;
	}

	internal unsafe static void ReplaceNeighborEp(FacetCheckerEp* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pOld, SIMPLEX_2D* pNew)
	{
		// Example: with pOld in slot 1 at offset 16, the loop stops with num 1 and pNew goes to
		// offset 16. If pOld sits in two slots, only the first is replaced.
		int num = 0;
		// Scans the three neighbour slots that start at offset 12 for pOld; when it is not found
		// after three steps the triangle is left unchanged.
		for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)((int)pSimplex + 12); *(int*)ptr != (int)pOld; ptr = (SIMPLEX_2D*)((int)ptr + 4))
		{
			num++;
			if (num >= 3)
			{
				return;
			}
		}
		*(int*)(num * 4 + (int)pSimplex + 12) = (int)pNew;
	}

	internal unsafe static void ComputeBoundingBoxFloat(DT_Ctor_float* thiz, uint nPoints, VERTEX_2Df* pPoints, BOUNDING_BOXf* pMinMaxBox, BOUNDING_BOXf* ssMinMax)
	{
		// A given box is copied as is and the points are not scanned.
		if (pMinMaxBox != null)
		{
			*(float*)ssMinMax = *(float*)pMinMaxBox;
			*(float*)((int)ssMinMax + 8) = *(float*)((int)pMinMaxBox + 8);
			*(float*)((int)ssMinMax + 16) = *(float*)((int)pMinMaxBox + 16);
			*(float*)((int)ssMinMax + 4) = *(float*)((int)pMinMaxBox + 4);
			*(float*)((int)ssMinMax + 12) = *(float*)((int)pMinMaxBox + 12);
			*(float*)((int)ssMinMax + 20) = *(float*)((int)pMinMaxBox + 20);
			return;
		}
		*(float*)ssMinMax = float.MaxValue;
		*(float*)((int)ssMinMax + 8) = float.MaxValue;
		*(float*)((int)ssMinMax + 16) = float.MaxValue;
		*(float*)((int)ssMinMax + 4) = float.MinValue;
		*(float*)((int)ssMinMax + 12) = float.MinValue;
		*(float*)((int)ssMinMax + 20) = float.MinValue;
		// Points at y so x is read 4 bytes back; each vertex is 12 bytes: a 4-byte index, then x,
		// then y.
		VERTEX_2Df* ptr = (VERTEX_2Df*)((int)pPoints + 8);
		// Offsets: min x at 0, max x at 4, min y at 8, max y at 12. Points (2,5) and (-1,3) give
		// min x -1, max x 2, min y 3, max y 5. The words at 16 and 20 keep their starting
		// extremes. With nPoints 0 every minimum stays above its maximum.
		for (uint num = nPoints; num > 0; num--)
		{
			if (*(float*)((int)ptr - 4) < *(float*)ssMinMax)
			{
				*(float*)ssMinMax = *(float*)((int)ptr - 4);
			}
			if (*(float*)ptr < *(float*)((int)ssMinMax + 8))
			{
				*(float*)((int)ssMinMax + 8) = *(float*)ptr;
			}
			if (*(float*)((int)ptr - 4) > *(float*)((int)ssMinMax + 4))
			{
				*(float*)((int)ssMinMax + 4) = *(float*)((int)ptr - 4);
			}
			if (*(float*)ptr > *(float*)((int)ssMinMax + 12))
			{
				*(float*)((int)ssMinMax + 12) = *(float*)ptr;
			}
			ptr = (VERTEX_2Df*)((int)ptr + 12);
		}
	}

	internal unsafe static uint* CreateRandomOrderFloat(DT_Ctor_float* thiz, uint nCount)
	{
		uint num;
		// Caps the byte count at uint.MaxValue when nCount*4 would overflow; 1073741823 is the
		// largest count whose size fits, so a larger count asks for an impossible size instead of
		// a wrapped, too-small one.
		if (nCount <= 1073741823u)
		{
			num = nCount << 2;
		}
		else
		{
			num = uint.MaxValue;
		}
		// With nCount 0 the size is 0 and both loops below are skipped, so the block is returned
		// without being written.
		uint* ptr = (uint*)NewArray(num);
		uint num2 = 0u;
		// Fills the array with the identity order first so the swaps below always keep every index
		// exactly once.
		if (0u < nCount)
		{
			do
			{
				*(int*)((int)num2 * 4 + (int)ptr) = (int)num2;
				num2++;
			}
			while (num2 < nCount);
		}
		// Swaps each slot with a random slot taken from the whole range instead of from the
		// unvisited tail, so the result is a permutation of 0..nCount-1 but not a uniform one.
		uint num3 = 0u;
		if (0u < nCount)
		{
			uint num4 = nCount - 1;
			do
			{
				// Maps rand() in 0..32767 onto 0..nCount-1 with 64-bit math so the product cannot
				// wrap; with nCount 1000, rand() 16384 gives 16384*999/32767 = 499. The top index
				// is hit only when rand() returns exactly 32767.
				uint num5 = (uint)((ulong)rand() * num4 / 32767u);
				uint num6 = (uint)(*(int*)((int)num3 * 4 + (int)ptr));
				*(int*)((int)num3 * 4 + (int)ptr) = *(int*)((int)num5 * 4 + (int)ptr);
				*(int*)((int)num5 * 4 + (int)ptr) = (int)num6;
				num3++;
			}
			while (num3 < nCount);
		}
		return ptr;
	}

	internal unsafe static void ComputeBoundingBoxDouble(DT_Ctor_double* thiz, uint nPoints, VERTEX_2Dd* pPoints, BOUNDING_BOXd* pMinMaxBox, BOUNDING_BOXf* ssMinMax)
	{
		// A given double box is narrowed field by field: source offsets 0 through 40 in steps of 8
		// map to destination offsets 0 through 20 in steps of 4, keeping the min and max order.
		if (pMinMaxBox != null)
		{
			*(float*)ssMinMax = (float)(*(double*)pMinMaxBox);
			*(float*)((int)ssMinMax + 8) = (float)(*(double*)((int)pMinMaxBox + 16));
			*(float*)((int)ssMinMax + 16) = (float)(*(double*)((int)pMinMaxBox + 32));
			*(float*)((int)ssMinMax + 4) = (float)(*(double*)((int)pMinMaxBox + 8));
			*(float*)((int)ssMinMax + 12) = (float)(*(double*)((int)pMinMaxBox + 24));
			*(float*)((int)ssMinMax + 20) = (float)(*(double*)((int)pMinMaxBox + 40));
			return;
		}
		*(float*)ssMinMax = float.MaxValue;
		*(float*)((int)ssMinMax + 8) = float.MaxValue;
		*(float*)((int)ssMinMax + 16) = float.MaxValue;
		*(float*)((int)ssMinMax + 4) = float.MinValue;
		*(float*)((int)ssMinMax + 12) = float.MinValue;
		*(float*)((int)ssMinMax + 20) = float.MinValue;
		// Same scan for 24-byte double vertices, x at offset 8 and y at offset 16; bounds are
		// stored as float, so each comparison is against the already narrowed value.
		VERTEX_2Dd* ptr = (VERTEX_2Dd*)((int)pPoints + 16);
		for (uint num = nPoints; num > 0; num--)
		{
			if (*(double*)((int)ptr - 8) < *(float*)ssMinMax)
			{
				*(float*)ssMinMax = (float)(*(double*)((int)ptr - 8));
			}
			if (*(double*)ptr < *(float*)((int)ssMinMax + 8))
			{
				*(float*)((int)ssMinMax + 8) = (float)(*(double*)ptr);
			}
			if (*(double*)((int)ptr - 8) > *(float*)((int)ssMinMax + 4))
			{
				*(float*)((int)ssMinMax + 4) = (float)(*(double*)((int)ptr - 8));
			}
			if (*(double*)ptr > *(float*)((int)ssMinMax + 12))
			{
				*(float*)((int)ssMinMax + 12) = (float)(*(double*)ptr);
			}
			ptr = (VERTEX_2Dd*)((int)ptr + 24);
		}
	}

	/// <summary>
	/// Same steps as CreateRandomOrderFloat; neither version reads thiz.
	/// </summary>
	internal unsafe static uint* CreateRandomOrderDouble(DT_Ctor_double* thiz, uint nCount)
	{
		uint num;
		if (nCount <= 1073741823u)
		{
			num = nCount << 2;
		}
		else
		{
			num = uint.MaxValue;
		}
		uint* ptr = (uint*)NewArray(num);
		uint num2 = 0u;
		if (0u < nCount)
		{
			do
			{
				*(int*)((int)num2 * 4 + (int)ptr) = (int)num2;
				num2++;
			}
			while (num2 < nCount);
		}
		uint num3 = 0u;
		if (0u < nCount)
		{
			uint num4 = nCount - 1;
			do
			{
				uint num5 = (uint)((ulong)rand() * num4 / 32767u);
				uint num6 = (uint)(*(int*)((int)num3 * 4 + (int)ptr));
				*(int*)((int)num3 * 4 + (int)ptr) = *(int*)((int)num5 * 4 + (int)ptr);
				*(int*)((int)num5 * 4 + (int)ptr) = (int)num6;
				num3++;
			}
			while (num3 < nCount);
		}
		return ptr;
	}

	/// <summary>
	/// Same slot scan and replacement as ReplaceNeighborEp; the next two methods match it too.
	/// </summary>
	internal unsafe static void ReplaceNeighborEq(FacetCheckerEq* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pOld, SIMPLEX_2D* pNew)
	{
		int num = 0;
		for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)((int)pSimplex + 12); *(int*)ptr != (int)pOld; ptr = (SIMPLEX_2D*)((int)ptr + 4))
		{
			num++;
			if (num >= 3)
			{
				return;
			}
		}
		*(int*)(num * 4 + (int)pSimplex + 12) = (int)pNew;
	}

	internal unsafe static void ReplaceNeighborEs(FacetCheckerEs* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pOld, SIMPLEX_2D* pNew)
	{
		int num = 0;
		for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)((int)pSimplex + 12); *(int*)ptr != (int)pOld; ptr = (SIMPLEX_2D*)((int)ptr + 4))
		{
			num++;
			if (num >= 3)
			{
				return;
			}
		}
		*(int*)(num * 4 + (int)pSimplex + 12) = (int)pNew;
	}

	internal unsafe static void ReplaceNeighborEr(FacetCheckerEr* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pOld, SIMPLEX_2D* pNew)
	{
		int num = 0;
		for (SIMPLEX_2D* ptr = (SIMPLEX_2D*)((int)pSimplex + 12); *(int*)ptr != (int)pOld; ptr = (SIMPLEX_2D*)((int)ptr + 4))
		{
			num++;
			if (num >= 3)
			{
				return;
			}
		}
		*(int*)(num * 4 + (int)pSimplex + 12) = (int)pNew;
	}

	/// <summary>
	/// Layout: buffer at 0, count at 4, capacity at 8, grow step at 12. With the step at 0, the
	/// first growth allocates exactly the requested size.
	/// </summary>
	internal unsafe static FacetArrayFa* ConstructFacetArrayFa(FacetArrayFa* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	/// <summary>
	/// Like RemoveAllEt, it keeps the grow step at 12, so later growth still uses the configured
	/// step.
	/// </summary>
	internal unsafe static void RemoveAllFacetsFa(FacetArrayFa* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	/// <summary>
	/// The empty body means new elements keep whatever their memory held: zero after calloc,
	/// earlier contents when a shrink is followed by regrowth within the capacity. The Eq, Er and
	/// Es versions are also empty.
	/// </summary>
	internal unsafe static void ConstructFacetChecksEp(FacetCheckerEp.FACET_CHECK* pElements, uint nElements)
	{
	}

	internal unsafe static FacetArrayFb* ConstructFacetArrayFb(FacetArrayFb* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static void RemoveAllFacetsFb(FacetArrayFb* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static void ConstructFacetChecksEq(FacetCheckerEq.FACET_CHECK* pElements, uint nElements)
	{
	}

	internal unsafe static FacetArrayFc* ConstructFacetArrayFc(FacetArrayFc* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static void RemoveAllFacetsFc(FacetArrayFc* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static void ConstructFacetChecksEr(FacetCheckerEr.FACET_CHECK* pElements, uint nElements)
	{
	}

	internal unsafe static FacetArrayFd* ConstructFacetArrayFd(FacetArrayFd* thiz)
	{
		*(int*)thiz = 0;
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
		*(int*)((int)thiz + 12) = 0;
		return thiz;
	}

	internal unsafe static void RemoveAllFacetsFd(FacetArrayFd* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			free((void*)num);
			*(int*)thiz = 0;
		}
		*(int*)((int)thiz + 4) = 0;
		*(int*)((int)thiz + 8) = 0;
	}

	internal unsafe static void ConstructFacetChecksEs(FacetCheckerEs.FACET_CHECK* pElements, uint nElements)
	{
	}

	/// <summary>
	/// A float vertex is 12 bytes: the index word at 0, x at 4 and y at 8.
	/// </summary>
	internal unsafe static void SetVertexFloat(VERTEX_2Df* vert, uint nIndex, float x, float y)
	{
		*(int*)vert = (int)nIndex;
		*(float*)((int)vert + 4) = x;
		*(float*)((int)vert + 8) = y;
	}

	/// <summary>
	/// Takes the sign of CrossProductFloat; the example at CrossProductFloat gives -1 here.
	/// </summary>
	internal unsafe static int OrientationFloat(VERTEX_2Df* v1, VERTEX_2Df* v2, VERTEX_2Df* v3)
	{
		float num = CrossProductFloat(v1, v2, v3);
		int result;
		// Anything neither above 0 nor below -0 maps to 0, so both signed zeros and NaN count as
		// collinear.
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Tests the count word at 4, so an array with a buffer but count 0 counts as empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEmptyEt(ArrayEt* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEmptyEu(ArrayEu* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	/// <summary>
	/// A double vertex is 24 bytes: the index at 0, x at 8 and y at 16. The four bytes after the
	/// index are not written.
	/// </summary>
	internal unsafe static void SetVertexDouble(VERTEX_2Dd* vert, uint nIndex, double x, double y)
	{
		*(int*)vert = (int)nIndex;
		*(double*)((int)vert + 8) = x;
		*(double*)((int)vert + 16) = y;
	}

	/// <summary>
	/// Delegates to TurnDouble, so it narrows to float before taking the sign in the same way.
	/// </summary>
	internal unsafe static int OrientationDouble(VERTEX_2Dd* v1, VERTEX_2Dd* v2, VERTEX_2Dd* v3)
	{
		return TurnDouble(v1, v2, v3);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEmptyEv(ArrayEv* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEmptyEw(ArrayEw* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	internal unsafe static ConstructorEventsEc.PointLocation* ConstructPointLocationEc(ConstructorEventsEc.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEd.PointLocation* ConstructPointLocationEd(ConstructorEventsEd.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEe.PointLocation* ConstructPointLocationEe(ConstructorEventsEe.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	internal unsafe static ConstructorEventsEf.PointLocation* ConstructPointLocationEf(ConstructorEventsEf.PointLocation* thiz, int nValue)
	{
		*(int*)thiz = nValue;
		return thiz;
	}

	/// <summary>
	/// Pushes the node onto the free list: its first word takes the old head at 16, and 16 then
	/// points to the node. The live count at 8 drops by one. Example: from count 1 it reaches 0 and
	/// akr is called.
	/// </summary>
	internal unsafe static void FreeNode(NodeList* thiz, NodeList.CNode* pNode)
	{
		*(int*)pNode = *(int*)((int)thiz + 16);
		*(int*)((int)thiz + 16) = (int)pNode;
		*(int*)((int)thiz + 8) = *(int*)((int)thiz + 8) - 1;
		if (*(int*)((int)thiz + 8) == 0)
		{
			akr(thiz);
		}
	}

	internal unsafe static int GetOppositeEdgeEp(FacetCheckerEp* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pSimplexAdj, int nEdge)
	{
		// Tells edges apart by the sum of their two vertex words, so the shared edge is found
		// whichever way round each triangle stores it; the edge facing vertex k has the other two
		// vertex words as its key.
		uint num = (uint)(*(int*)((nEdge + 2) % 3 * 4 + (int)pSimplex) + *(int*)((nEdge + 1) % 3 * 4 + (int)pSimplex));
		// Example: pSimplex words (10,20,30) with nEdge 0 give the key 30+20 = 50. A neighbour
		// holding (20,40,30) gives 20+40 = 60 first, then 20+30 = 50, so the result is 1.
		uint num2 = (uint)(*(int*)pSimplexAdj);
		// Returns 2 when the neighbour's words 0 and 1 match, 1 for words 0 and 2, and otherwise
		// 0, so the neighbour's edge formed by words 1 and 2 is never compared and any mismatch
		// also comes back as 0.
		if (*(int*)((int)pSimplexAdj + 4) + (int)num2 == (int)num)
		{
			return 2;
		}
		return (*(int*)((int)pSimplexAdj + 8) + (int)num2 == (int)num) ? 1 : 0;
	}

	/// <summary>
	/// Same key and comparison as GetOppositeEdgeEp; the next two methods match it as well.
	/// </summary>
	internal unsafe static int GetOppositeEdgeEq(FacetCheckerEq* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pSimplexAdj, int nEdge)
	{
		uint num = (uint)(*(int*)((nEdge + 2) % 3 * 4 + (int)pSimplex) + *(int*)((nEdge + 1) % 3 * 4 + (int)pSimplex));
		uint num2 = (uint)(*(int*)pSimplexAdj);
		if (*(int*)((int)pSimplexAdj + 4) + (int)num2 == (int)num)
		{
			return 2;
		}
		return (*(int*)((int)pSimplexAdj + 8) + (int)num2 == (int)num) ? 1 : 0;
	}

	internal unsafe static int GetOppositeEdgeEs(FacetCheckerEs* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pSimplexAdj, int nEdge)
	{
		uint num = (uint)(*(int*)((nEdge + 2) % 3 * 4 + (int)pSimplex) + *(int*)((nEdge + 1) % 3 * 4 + (int)pSimplex));
		uint num2 = (uint)(*(int*)pSimplexAdj);
		if (*(int*)((int)pSimplexAdj + 4) + (int)num2 == (int)num)
		{
			return 2;
		}
		return (*(int*)((int)pSimplexAdj + 8) + (int)num2 == (int)num) ? 1 : 0;
	}

	internal unsafe static int GetOppositeEdgeEr(FacetCheckerEr* thiz, SIMPLEX_2D* pSimplex, SIMPLEX_2D* pSimplexAdj, int nEdge)
	{
		uint num = (uint)(*(int*)((nEdge + 2) % 3 * 4 + (int)pSimplex) + *(int*)((nEdge + 1) % 3 * 4 + (int)pSimplex));
		uint num2 = (uint)(*(int*)pSimplexAdj);
		if (*(int*)((int)pSimplexAdj + 4) + (int)num2 == (int)num)
		{
			return 2;
		}
		return (*(int*)((int)pSimplexAdj + 8) + (int)num2 == (int)num) ? 1 : 0;
	}

	/// <summary>
	/// Returns the count at 4, not the capacity.
	/// </summary>
	internal unsafe static uint GetFacetCountFa(FacetArrayFa* thiz)
	{
		return (uint)(*(int*)((int)thiz + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFacetArrayEmptyFa(FacetArrayFa* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetFacetCountFa(FacetArrayFa* thiz, uint nNewSize, int nGrowBy)
	{
		// nGrowBy -1 keeps the stored step. Any other value, 0 included, replaces it, and 0 makes
		// GrowFacetArrayFa work out its own step.
		if (nGrowBy != -1)
		{
			*(int*)((int)thiz + 12) = nGrowBy;
		}
		// A size of zero releases the buffer and zeroes both count and capacity, unlike shrinking
		// to a nonzero size.
		if (nNewSize == 0)
		{
			uint num = (uint)(*(int*)thiz);
			if (num != 0)
			{
				free((void*)num);
				*(int*)thiz = 0;
			}
			*(int*)((int)thiz + 4) = 0;
			*(int*)((int)thiz + 8) = 0;
		}
		else if (nNewSize <= (uint)(*(int*)((int)thiz + 8)))
		{
			// Capacity already suffices: only the newly exposed elements between the old and new
			// count are initialized, and shrinking frees nothing.
			uint num = (uint)(*(int*)((int)thiz + 4));
			// Example: with count 5 and capacity 8, a new size of 6 stays in the buffer, element 5
			// goes through ConstructFacetChecksEp, and the count becomes 6.
			if (nNewSize > num)
			{
				ConstructFacetChecksEp((FacetCheckerEp.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			}
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		else
		{
			// The count is raised only after a successful grow, so when false is returned the
			// array keeps its old count.
			if (!GrowFacetArrayFa(thiz, nNewSize))
			{
				return false;
			}
			uint num = (uint)(*(int*)((int)thiz + 4));
			ConstructFacetChecksEp((FacetCheckerEp.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		return true;
	}

	/// <summary>
	/// The index is checked against the count at 4, not the capacity, so slots between count and
	/// capacity are rejected. Elements are 8 bytes apart.
	/// </summary>
	internal unsafe static FacetCheckerEp.FACET_CHECK* GetFacetFa(FacetArrayFa* thiz, uint iElement)
	{
		if (iElement >= (uint)(*(int*)((int)thiz + 4)))
		{
			ThrowHResult(-2147024809);
		}
		return (FacetCheckerEp.FACET_CHECK*)((int)(iElement * 8) + *(int*)thiz);
	}

	internal unsafe static void RemoveFacetsFa(FacetArrayFa* thiz, uint iElement, uint nCount)
	{
		// Rejects a range whose end wraps past uint.MaxValue or runs past the count; then it
		// shifts the tail down and lowers the count by nCount.
		uint num = iElement + nCount;
		// Example: count 10, iElement 2, nCount 3 give end 5. The 5 elements from index 5 move to
		// index 2 and the count becomes 7. With iElement 8 the end is 11, past 10, so the range
		// goes to ThrowHResult.
		if (num >= iElement && num >= nCount)
		{
			uint num2 = (uint)(*(int*)((int)thiz + 4));
			if (num <= num2)
			{
				uint num3 = num2 - num;
				if (num3 > 0)
				{
					int num4 = *(int*)thiz;
					MoveFacetsEp((FacetCheckerEp.FACET_CHECK*)((int)(iElement * 8) + num4), (FacetCheckerEp.FACET_CHECK*)((int)(num * 8) + num4), num3);
				}
				*(int*)((int)thiz + 4) = *(int*)((int)thiz + 4) - (int)nCount;
				return;
			}
		}
		ThrowHResult(-2147024809);
	}

	/// <summary>
	/// The Fb, Fc and Fd methods below repeat the Fa versions step for step; only their element
	/// types and their MoveFacets and Grow helpers differ.
	/// </summary>
	internal unsafe static uint GetFacetCountFb(FacetArrayFb* thiz)
	{
		return (uint)(*(int*)((int)thiz + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFacetArrayEmptyFb(FacetArrayFb* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	/// <summary>
	/// Same size rules as SetFacetCountFa.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetFacetCountFb(FacetArrayFb* thiz, uint nNewSize, int nGrowBy)
	{
		if (nGrowBy != -1)
		{
			*(int*)((int)thiz + 12) = nGrowBy;
		}
		if (nNewSize == 0)
		{
			uint num = (uint)(*(int*)thiz);
			if (num != 0)
			{
				free((void*)num);
				*(int*)thiz = 0;
			}
			*(int*)((int)thiz + 4) = 0;
			*(int*)((int)thiz + 8) = 0;
		}
		else if (nNewSize <= (uint)(*(int*)((int)thiz + 8)))
		{
			uint num = (uint)(*(int*)((int)thiz + 4));
			if (nNewSize > num)
			{
				ConstructFacetChecksEq((FacetCheckerEq.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			}
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		else
		{
			if (!GrowFacetArrayFb(thiz, nNewSize))
			{
				return false;
			}
			uint num = (uint)(*(int*)((int)thiz + 4));
			ConstructFacetChecksEq((FacetCheckerEq.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		return true;
	}

	internal unsafe static FacetCheckerEq.FACET_CHECK* GetFacetFb(FacetArrayFb* thiz, uint iElement)
	{
		if (iElement >= (uint)(*(int*)((int)thiz + 4)))
		{
			ThrowHResult(-2147024809);
		}
		return (FacetCheckerEq.FACET_CHECK*)((int)(iElement * 8) + *(int*)thiz);
	}

	internal unsafe static void RemoveFacetsFb(FacetArrayFb* thiz, uint iElement, uint nCount)
	{
		uint num = iElement + nCount;
		if (num >= iElement && num >= nCount)
		{
			uint num2 = (uint)(*(int*)((int)thiz + 4));
			if (num <= num2)
			{
				uint num3 = num2 - num;
				if (num3 > 0)
				{
					int num4 = *(int*)thiz;
					MoveFacetsEq((FacetCheckerEq.FACET_CHECK*)((int)(iElement * 8) + num4), (FacetCheckerEq.FACET_CHECK*)((int)(num * 8) + num4), num3);
				}
				*(int*)((int)thiz + 4) = *(int*)((int)thiz + 4) - (int)nCount;
				return;
			}
		}
		ThrowHResult(-2147024809);
	}

	/// <summary>
	/// Same as GetFacetCountFa, for this array type.
	/// </summary>
	internal unsafe static uint GetFacetCountFc(FacetArrayFc* thiz)
	{
		return (uint)(*(int*)((int)thiz + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFacetArrayEmptyFc(FacetArrayFc* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetFacetCountFc(FacetArrayFc* thiz, uint nNewSize, int nGrowBy)
	{
		if (nGrowBy != -1)
		{
			*(int*)((int)thiz + 12) = nGrowBy;
		}
		if (nNewSize == 0)
		{
			uint num = (uint)(*(int*)thiz);
			if (num != 0)
			{
				free((void*)num);
				*(int*)thiz = 0;
			}
			*(int*)((int)thiz + 4) = 0;
			*(int*)((int)thiz + 8) = 0;
		}
		else if (nNewSize <= (uint)(*(int*)((int)thiz + 8)))
		{
			uint num = (uint)(*(int*)((int)thiz + 4));
			if (nNewSize > num)
			{
				ConstructFacetChecksEr((FacetCheckerEr.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			}
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		else
		{
			if (!GrowFacetArrayFc(thiz, nNewSize))
			{
				return false;
			}
			uint num = (uint)(*(int*)((int)thiz + 4));
			ConstructFacetChecksEr((FacetCheckerEr.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		return true;
	}

	internal unsafe static FacetCheckerEr.FACET_CHECK* GetFacetFc(FacetArrayFc* thiz, uint iElement)
	{
		if (iElement >= (uint)(*(int*)((int)thiz + 4)))
		{
			ThrowHResult(-2147024809);
		}
		return (FacetCheckerEr.FACET_CHECK*)((int)(iElement * 8) + *(int*)thiz);
	}

	internal unsafe static void RemoveFacetsFc(FacetArrayFc* thiz, uint iElement, uint nCount)
	{
		uint num = iElement + nCount;
		if (num >= iElement && num >= nCount)
		{
			uint num2 = (uint)(*(int*)((int)thiz + 4));
			if (num <= num2)
			{
				uint num3 = num2 - num;
				if (num3 > 0)
				{
					int num4 = *(int*)thiz;
					MoveFacetsEr((FacetCheckerEr.FACET_CHECK*)((int)(iElement * 8) + num4), (FacetCheckerEr.FACET_CHECK*)((int)(num * 8) + num4), num3);
				}
				*(int*)((int)thiz + 4) = *(int*)((int)thiz + 4) - (int)nCount;
				return;
			}
		}
		ThrowHResult(-2147024809);
	}

	/// <summary>
	/// Same as GetFacetCountFa, for this array type.
	/// </summary>
	internal unsafe static uint GetFacetCountFd(FacetArrayFd* thiz)
	{
		return (uint)(*(int*)((int)thiz + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFacetArrayEmptyFd(FacetArrayFd* thiz)
	{
		return *(int*)((int)thiz + 4) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetFacetCountFd(FacetArrayFd* thiz, uint nNewSize, int nGrowBy)
	{
		if (nGrowBy != -1)
		{
			*(int*)((int)thiz + 12) = nGrowBy;
		}
		if (nNewSize == 0)
		{
			uint num = (uint)(*(int*)thiz);
			if (num != 0)
			{
				free((void*)num);
				*(int*)thiz = 0;
			}
			*(int*)((int)thiz + 4) = 0;
			*(int*)((int)thiz + 8) = 0;
		}
		else if (nNewSize <= (uint)(*(int*)((int)thiz + 8)))
		{
			uint num = (uint)(*(int*)((int)thiz + 4));
			if (nNewSize > num)
			{
				ConstructFacetChecksEs((FacetCheckerEs.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			}
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		else
		{
			if (!GrowFacetArrayFd(thiz, nNewSize))
			{
				return false;
			}
			uint num = (uint)(*(int*)((int)thiz + 4));
			ConstructFacetChecksEs((FacetCheckerEs.FACET_CHECK*)((int)(num * 8) + *(int*)thiz), nNewSize - num);
			*(int*)((int)thiz + 4) = (int)nNewSize;
		}
		return true;
	}

	internal unsafe static FacetCheckerEs.FACET_CHECK* GetFacetFd(FacetArrayFd* thiz, uint iElement)
	{
		if (iElement >= (uint)(*(int*)((int)thiz + 4)))
		{
			ThrowHResult(-2147024809);
		}
		return (FacetCheckerEs.FACET_CHECK*)((int)(iElement * 8) + *(int*)thiz);
	}

	internal unsafe static void RemoveFacetsFd(FacetArrayFd* thiz, uint iElement, uint nCount)
	{
		uint num = iElement + nCount;
		if (num >= iElement && num >= nCount)
		{
			uint num2 = (uint)(*(int*)((int)thiz + 4));
			if (num <= num2)
			{
				uint num3 = num2 - num;
				if (num3 > 0)
				{
					int num4 = *(int*)thiz;
					MoveFacetsEs((FacetCheckerEs.FACET_CHECK*)((int)(iElement * 8) + num4), (FacetCheckerEs.FACET_CHECK*)((int)(num * 8) + num4), num3);
				}
				*(int*)((int)thiz + 4) = *(int*)((int)thiz + 4) - (int)nCount;
				return;
			}
		}
		ThrowHResult(-2147024809);
	}

	/// <summary>
	/// Same sign rule and cross product as OrientationFloat.
	/// </summary>
	internal unsafe static int TurnFloat(VERTEX_2Df* p1, VERTEX_2Df* p2, VERTEX_2Df* p3)
	{
		float num = CrossProductFloat(p1, p2, p3);
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static int TurnDouble(VERTEX_2Dd* p1, VERTEX_2Dd* p2, VERTEX_2Dd* p3)
	{
		// The double difference is narrowed to float before the sign is taken, so a tiny nonzero
		// result can round to 0 and report collinear; CrossProductFloat does its sum in double
		// before narrowing.
		float num = (float)((*(double*)((int)p2 + 16) - *(double*)((int)p1 + 16)) * (*(double*)((int)p3 + 8) - *(double*)((int)p2 + 8)) - (*(double*)((int)p2 + 8) - *(double*)((int)p1 + 8)) * (*(double*)((int)p3 + 16) - *(double*)((int)p2 + 16)));
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Frees the node only when bit 0 of __flags is set; DestructNode itself does nothing.
	/// </summary>
	internal unsafe static void* DeleteNode(NodeList.CNode* thiz, uint __flags)
	{
		if ((__flags & 1) != 0)
		{
			delete(thiz);
		}
		return thiz;
	}

	/// <summary>
	/// Turns the determinant into 1, -1 or 0 with the same zero and NaN rule as OrientationFloat.
	/// </summary>
	internal unsafe static int CircleTestFloat(VERTEX_2Df* v1, VERTEX_2Df* v2, VERTEX_2Df* v3, VERTEX_2Df* v4)
	{
		float num = InCircleDeterminantFloat(v1, v2, v3, v4);
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static void MoveFacetsEp(FacetCheckerEp.FACET_CHECK* pDest, FacetCheckerEp.FACET_CHECK* pSrc, uint nElements)
	{
		// The byte count is also passed as the destination size, so memmove_s has nothing extra to
		// check; the count is nElements*8 in 32-bit math.
		uint num = nElements * 8;
		// memmove_s handles overlapping ranges, which RemoveFacetsFa needs because it shifts the
		// tail down inside a single buffer.
		switch (memmove_s(pDest, num, pSrc, num))
		{
		// Error 80 is treated as success together with 0; ENOMEM raises out-of-memory, EINVAL and
		// ERANGE raise invalid-argument, and any other code raises a general failure.
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	internal unsafe static void MoveFacetsEq(FacetCheckerEq.FACET_CHECK* pDest, FacetCheckerEq.FACET_CHECK* pSrc, uint nElements)
	{
		uint num = nElements * 8;
		switch (memmove_s(pDest, num, pSrc, num))
		{
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	/// <summary>
	/// The determinant arrives as float, so the sign is taken after narrowing, as in TurnDouble.
	/// </summary>
	internal unsafe static int CircleTestDouble(VERTEX_2Dd* v1, VERTEX_2Dd* v2, VERTEX_2Dd* v3, VERTEX_2Dd* v4)
	{
		float num = InCircleDeterminantDouble(v1, v2, v3, v4);
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static void MoveFacetsEr(FacetCheckerEr.FACET_CHECK* pDest, FacetCheckerEr.FACET_CHECK* pSrc, uint nElements)
	{
		uint num = nElements * 8;
		switch (memmove_s(pDest, num, pSrc, num))
		{
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	internal unsafe static void MoveFacetsEs(FacetCheckerEs.FACET_CHECK* pDest, FacetCheckerEs.FACET_CHECK* pSrc, uint nElements)
	{
		uint num = nElements * 8;
		switch (memmove_s(pDest, num, pSrc, num))
		{
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	/// <summary>
	/// Nodes need no cleanup of their own; DeleteNode only releases memory.
	/// </summary>
	internal unsafe static void DestructNode(NodeList.CNode* thiz)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GrowFacetArrayFa(FacetArrayFa* thiz, uint nNewSize)
	{
		uint num = (uint)(*(int*)((int)thiz + 8));
		// When nNewSize already fits the capacity, nothing changes and true is returned.
		if (nNewSize > num)
		{
			if (*(int*)thiz == 0)
			{
				uint num2 = (uint)(*(int*)((int)thiz + 12));
				uint num3;
				// The first allocation takes the larger of the grow step and nNewSize. Step 16
				// with a request of 5 allocates 16 slots; step 0 with a request of 5 allocates 5.
				if (num2 > nNewSize)
				{
					num3 = num2;
				}
				else
				{
					num3 = nNewSize;
				}
				// Stores the calloc result before the null check, so a failed first allocation
				// leaves the array with no buffer and capacity still 0.
				void* ptr = calloc(num3, 8u);
				*(int*)thiz = (int)ptr;
				if (ptr == null)
				{
					return false;
				}
				*(int*)((int)thiz + 8) = (int)num3;
			}
			else
			{
				uint num4 = (uint)(*(int*)((int)thiz + 12));
				if (num4 == 0)
				{
					// With no grow step set, grows by an eighth of the current count, kept between
					// 4 and 1024 elements; at 100 elements 100>>>3 = 12, so the new capacity is
					// the old capacity plus 12, or nNewSize if that is larger.
					uint num5 = (uint)(*(int*)((int)thiz + 4) >>> 3);
					uint num6 = ((num5 >= 4) ? ((num5 <= 1024) ? num5 : 1024u) : 4u);
					num4 = num6;
				}
				// Example: capacity 100, count 100 and step 0 give a step of 12 from the rule
				// above. A request of 101 allocates 112 slots; a request of 200 allocates 200.
				uint num7 = num4 + num;
				uint num8;
				if (nNewSize < num7)
				{
					num8 = num7;
				}
				else
				{
					num8 = nNewSize;
				}
				// Allocates the new block before the old one is freed, so on failure the array
				// keeps its old buffer, count and capacity and only false is returned.
				FacetCheckerEp.FACET_CHECK* ptr2 = (FacetCheckerEp.FACET_CHECK*)calloc(num8, 8u);
				if (ptr2 == null)
				{
					return false;
				}
				// Only the count elements are copied, not the whole old capacity; the rest of the
				// new block stays zero from calloc.
				MoveFacetsEp(ptr2, (FacetCheckerEp.FACET_CHECK*)(*(int*)thiz), (uint)(*(int*)((int)thiz + 4)));
				free((void*)(*(int*)thiz));
				*(int*)thiz = (int)ptr2;
				*(int*)((int)thiz + 8) = (int)num8;
			}
		}
		return true;
	}

	/// <summary>
	/// Same growth rules as GrowFacetArrayFa.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GrowFacetArrayFb(FacetArrayFb* thiz, uint nNewSize)
	{
		uint num = (uint)(*(int*)((int)thiz + 8));
		if (nNewSize > num)
		{
			if (*(int*)thiz == 0)
			{
				uint num2 = (uint)(*(int*)((int)thiz + 12));
				uint num3;
				if (num2 > nNewSize)
				{
					num3 = num2;
				}
				else
				{
					num3 = nNewSize;
				}
				void* ptr = calloc(num3, 8u);
				*(int*)thiz = (int)ptr;
				if (ptr == null)
				{
					return false;
				}
				*(int*)((int)thiz + 8) = (int)num3;
			}
			else
			{
				uint num4 = (uint)(*(int*)((int)thiz + 12));
				if (num4 == 0)
				{
					uint num5 = (uint)(*(int*)((int)thiz + 4) >>> 3);
					uint num6 = ((num5 >= 4) ? ((num5 <= 1024) ? num5 : 1024u) : 4u);
					num4 = num6;
				}
				uint num7 = num4 + num;
				uint num8;
				if (nNewSize < num7)
				{
					num8 = num7;
				}
				else
				{
					num8 = nNewSize;
				}
				FacetCheckerEq.FACET_CHECK* ptr2 = (FacetCheckerEq.FACET_CHECK*)calloc(num8, 8u);
				if (ptr2 == null)
				{
					return false;
				}
				MoveFacetsEq(ptr2, (FacetCheckerEq.FACET_CHECK*)(*(int*)thiz), (uint)(*(int*)((int)thiz + 4)));
				free((void*)(*(int*)thiz));
				*(int*)thiz = (int)ptr2;
				*(int*)((int)thiz + 8) = (int)num8;
			}
		}
		return true;
	}

	/// <summary>
	/// Same growth rules as GrowFacetArrayFa.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GrowFacetArrayFc(FacetArrayFc* thiz, uint nNewSize)
	{
		uint num = (uint)(*(int*)((int)thiz + 8));
		if (nNewSize > num)
		{
			if (*(int*)thiz == 0)
			{
				uint num2 = (uint)(*(int*)((int)thiz + 12));
				uint num3;
				if (num2 > nNewSize)
				{
					num3 = num2;
				}
				else
				{
					num3 = nNewSize;
				}
				void* ptr = calloc(num3, 8u);
				*(int*)thiz = (int)ptr;
				if (ptr == null)
				{
					return false;
				}
				*(int*)((int)thiz + 8) = (int)num3;
			}
			else
			{
				uint num4 = (uint)(*(int*)((int)thiz + 12));
				if (num4 == 0)
				{
					uint num5 = (uint)(*(int*)((int)thiz + 4) >>> 3);
					uint num6 = ((num5 >= 4) ? ((num5 <= 1024) ? num5 : 1024u) : 4u);
					num4 = num6;
				}
				uint num7 = num4 + num;
				uint num8;
				if (nNewSize < num7)
				{
					num8 = num7;
				}
				else
				{
					num8 = nNewSize;
				}
				FacetCheckerEr.FACET_CHECK* ptr2 = (FacetCheckerEr.FACET_CHECK*)calloc(num8, 8u);
				if (ptr2 == null)
				{
					return false;
				}
				MoveFacetsEr(ptr2, (FacetCheckerEr.FACET_CHECK*)(*(int*)thiz), (uint)(*(int*)((int)thiz + 4)));
				free((void*)(*(int*)thiz));
				*(int*)thiz = (int)ptr2;
				*(int*)((int)thiz + 8) = (int)num8;
			}
		}
		return true;
	}

	/// <summary>
	/// Same growth rules as GrowFacetArrayFa.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GrowFacetArrayFd(FacetArrayFd* thiz, uint nNewSize)
	{
		uint num = (uint)(*(int*)((int)thiz + 8));
		if (nNewSize > num)
		{
			if (*(int*)thiz == 0)
			{
				uint num2 = (uint)(*(int*)((int)thiz + 12));
				uint num3;
				if (num2 > nNewSize)
				{
					num3 = num2;
				}
				else
				{
					num3 = nNewSize;
				}
				void* ptr = calloc(num3, 8u);
				*(int*)thiz = (int)ptr;
				if (ptr == null)
				{
					return false;
				}
				*(int*)((int)thiz + 8) = (int)num3;
			}
			else
			{
				uint num4 = (uint)(*(int*)((int)thiz + 12));
				if (num4 == 0)
				{
					uint num5 = (uint)(*(int*)((int)thiz + 4) >>> 3);
					uint num6 = ((num5 >= 4) ? ((num5 <= 1024) ? num5 : 1024u) : 4u);
					num4 = num6;
				}
				uint num7 = num4 + num;
				uint num8;
				if (nNewSize < num7)
				{
					num8 = num7;
				}
				else
				{
					num8 = nNewSize;
				}
				FacetCheckerEs.FACET_CHECK* ptr2 = (FacetCheckerEs.FACET_CHECK*)calloc(num8, 8u);
				if (ptr2 == null)
				{
					return false;
				}
				MoveFacetsEs(ptr2, (FacetCheckerEs.FACET_CHECK*)(*(int*)thiz), (uint)(*(int*)((int)thiz + 4)));
				free((void*)(*(int*)thiz));
				*(int*)thiz = (int)ptr2;
				*(int*)((int)thiz + 8) = (int)num8;
			}
		}
		return true;
	}

	internal unsafe static float CrossProductFloat(VERTEX_2Df* p1, VERTEX_2Df* p2, VERTEX_2Df* p3)
	{
		// Computes (y2-y1)(x3-x2) - (x2-x1)(y3-y2) in double with x at offset 4 and y at offset 8;
		// points (0,0),(1,0),(1,1) give 0*0 - 1*1 = -1.
		return (float)(((double)*(float*)((int)p2 + 8) - (double)*(float*)((int)p1 + 8)) * ((double)*(float*)((int)p3 + 4) - (double)*(float*)((int)p2 + 4)) - ((double)*(float*)((int)p2 + 4) - (double)*(float*)((int)p1 + 4)) * ((double)*(float*)((int)p3 + 8) - (double)*(float*)((int)p2 + 8)));
	}

	/// <summary>
	/// Gives the same result as CircleTestFloat for the same four points.
	/// </summary>
	internal unsafe static int InCircleFloat(VERTEX_2Df* p1, VERTEX_2Df* p2, VERTEX_2Df* p3, VERTEX_2Df* p4)
	{
		float num = InCircleDeterminantFloat(p1, p2, p3, p4);
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same formula as TurnDouble with x at 8 and y at 16, done in double and narrowed to float
	/// once at the end.
	/// </summary>
	internal unsafe static float CrossProductDouble(VERTEX_2Dd* p1, VERTEX_2Dd* p2, VERTEX_2Dd* p3)
	{
		return (float)((*(double*)((int)p2 + 16) - *(double*)((int)p1 + 16)) * (*(double*)((int)p3 + 8) - *(double*)((int)p2 + 8)) - (*(double*)((int)p2 + 8) - *(double*)((int)p1 + 8)) * (*(double*)((int)p3 + 16) - *(double*)((int)p2 + 16)));
	}

	internal unsafe static int InCircleDouble(VERTEX_2Dd* p1, VERTEX_2Dd* p2, VERTEX_2Dd* p3, VERTEX_2Dd* p4)
	{
		float num = InCircleDeterminantDouble(p1, p2, p3, p4);
		int result;
		if (num > 0f)
		{
			result = 1;
		}
		else if (num < -0f)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Example: for the identity matrix, with 1 at offsets 0, 32 and 64, only the middle term
	/// remains: (1*1 - 0*0)*1 = 1.
	/// </summary>
	internal unsafe static double Determinant3(Matrix3x3* thiz)
	{
		// Expands a 3x3 determinant from nine doubles kept row by row at offsets 0..64 in steps of
		// 8.
		return (*(double*)((int)thiz + 40) * *(double*)((int)thiz + 48) - *(double*)((int)thiz + 64) * *(double*)((int)thiz + 24)) * *(double*)((int)thiz + 8) + (*(double*)((int)thiz + 64) * *(double*)((int)thiz + 32) - *(double*)((int)thiz + 40) * *(double*)((int)thiz + 56)) * *(double*)thiz + (*(double*)((int)thiz + 56) * *(double*)((int)thiz + 24) - *(double*)((int)thiz + 48) * *(double*)((int)thiz + 32)) * *(double*)((int)thiz + 16);
	}

	/// <summary>
	/// Unlike the MoveFacets methods, the caller gives the destination capacity separately, so
	/// memmove_s checks _N against _S1max. The error mapping is the same.
	/// </summary>
	internal unsafe static void SafeMemMove(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (memmove_s(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	/// <summary>
	/// Maps C runtime codes the same way as SafeMemMove; 0 and 80 come back unchanged.
	/// </summary>
	internal static int CheckCrtError(int nError)
	{
		switch (nError)
		{
		case 0:
		case 80:
			return nError;
		case 12:
			ThrowHResult(-2147024882);
			return nError;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return nError;
		}
		ThrowHResult(-2147467259);
		return 0;
	}

	/// <summary>
	/// Same three-way rule as the Turn and CircleTest methods: NaN and both signed zeros give 0.
	/// </summary>
	internal static int Sign(float fValue)
	{
		if (fValue > 0f)
		{
			return 1;
		}
		if (fValue < -0f)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Widens to double, takes Math.Abs and narrows back. The round trip is exact for every float
	/// value.
	/// </summary>
	internal static float fabs(float _X)
	{
		return (float)Math.Abs((double)_X);
	}

	internal static float fabsf(float _X)
	{
		return (float)Math.Abs((double)_X);
	}

	internal unsafe static void FreePlexBlocks(CAtlPlex* pBlocks)
	{
		CAtlPlex* ptr = pBlocks;
		// A null list frees nothing.
		if (pBlocks != null)
		{
			CAtlPlex* next;
			do
			{
				// Reads the next link before freeing the block, because the link lives inside it.
				next = (CAtlPlex*)(*(int*)ptr);
				free(ptr);
				ptr = next;
			}
			while (next != null);
		}
	}

	/// <summary>
	/// Placement form: it allocates nothing and returns _Where, so construction happens in storage
	/// the caller already holds.
	/// </summary>
	internal unsafe static void* @new(uint __unnamed000, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Sleep(0) gives up the time slice without a fixed wait.
	/// </summary>
	internal static void YieldThread()
	{
		Sleep(0u);
	}

	internal unsafe static int MultiplyInt(int* piResult, int iLeft, int iRight)
	{
		long num = (long)iLeft * (long)iRight;
		// Adding 2^31 shifts the valid int range onto 0..2^32-1, so one unsigned compare tests
		// both bounds; 65536*32768 = 2^31 fails and returns E_INVALIDARG.
		if ((ulong)(num + 2147483648L) <= 4294967295uL)
		{
			*(int*)piResult = (int)num;
			return 0;
		}
		// On failure *piResult is not written. Example: -65536*32768 = -2^31 passes, since -2^31 +
		// 2^31 = 0.
		return -2147024809;
	}

	/// <summary>
	/// Example: 65536*65536 = 2^32 is above uint.MaxValue, so nothing is stored and the error code
	/// is returned.
	/// </summary>
	internal unsafe static int MultiplyUInt(uint* piResult, uint iLeft, uint iRight)
	{
		ulong num = (ulong)iLeft * (ulong)iRight;
		if (num > 4294967295uL)
		{
			return -2147024809;
		}
		*(int*)piResult = (int)num;
		return 0;
	}

	/// <summary>
	/// A null from malloc goes straight back to the caller.
	/// </summary>
	internal unsafe static void* AllocateBytes(uint nBytes)
	{
		return malloc(nBytes);
	}

	internal unsafe static void FreeBytes(void* p)
	{
		free(p);
	}

	/// <summary>
	/// Swaps a pointer-sized value as a 32-bit int and returns the previous value as a pointer.
	/// </summary>
	internal unsafe static void* InterlockedExchangePointer(void** pp, void* pNew)
	{
		return (void*)InterlockedExchange((int*)pp, (int)pNew);
	}

	internal static void ThrowLastError()
	{
		uint lastError = GetLastError();
		uint result;
		if ((int)lastError > 0)
		{
			// A positive Win32 code becomes an HRESULT in the 0x8007xxxx range; 0 and codes that
			// already look negative pass through unchanged.
			result = (lastError & 0xFFFFu) | 0x80070000u;
		}
		else
		{
			// Example of the mapping above: Win32 error 5 becomes 0x80070005.
			result = lastError;
		}
		ThrowHResult((int)result);
	}

	/// <summary>
	/// Passes wcscpy_s's return code through the same mapping as SafeMemMove.
	/// </summary>
	internal unsafe static void SafeCopyString(char* _S1, uint _S1max, char* _S2)
	{
		switch (wcscpy_s(_S1, _S1max, _S2))
		{
		case 0:
		case 80:
			return;
		case 12:
			ThrowHResult(-2147024882);
			return;
		case 22:
		case 34:
			ThrowHResult(-2147024809);
			return;
		}
		ThrowHResult(-2147467259);
	}

	/// <summary>
	/// Treats the start of the object as the critical section and always returns 0.
	/// </summary>
	internal unsafe static int TermCriticalSection(CComCriticalSection* thiz)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)thiz);
		return 0;
	}

	[SpecialName]
	internal unsafe static CComBSTR* AssignBstr(CComBSTR* thiz, CComBSTR* src)
	{
		char* result;
		uint num = (uint)(*(int*)src);
		if (num == 0)
		{
			result = null;
		}
		else
		{
			// Copies by byte length, so embedded nulls and odd byte counts are kept.
			result = SysAllocStringByteLen((sbyte*)(*(int*)src), SysStringByteLen((char*)num));
		}
		*(int*)thiz = (int)result;
		// Throws only when a non-null source failed to copy; copying a null string gives null and
		// is not an error.
		if ((*(int*)src != 0) && (result == null))
		{
			ThrowHResult(-2147024882);
		}
		return thiz;
	}

	/// <summary>
	/// Makes the same copy as AssignBstr but returns it. Failure shows only as null, which is also
	/// the result for a null source.
	/// </summary>
	internal unsafe static char* CopyBstr(CComBSTR* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num == 0)
		{
			return null;
		}
		return SysAllocStringByteLen((sbyte*)(*(int*)thiz), SysStringByteLen((char*)num));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBstrEmpty(CComBSTR* thiz)
	{
		return *(int*)thiz == 0;
	}

	[SpecialName]
	internal unsafe static CComVariant* AssignVariant(CComVariant* thiz, CComVariant* varSrc)
	{
		*(short*)thiz = 0;
		// The type word is cleared first so VariantCopy does not release leftover contents; on
		// failure the variant becomes an error variant holding the HRESULT before it throws.
		int num = VariantCopy((tagVARIANT*)thiz, (tagVARIANT*)varSrc);
		if (num < 0)
		{
			*(short*)thiz = 10;
			*(int*)((int)thiz + 8) = num;
			ThrowHResult(num);
		}
		return thiz;
	}

	/// <summary>
	/// Unlike AssignVariant, the type word is not cleared and the HRESULT is returned instead of
	/// being acted on.
	/// </summary>
	internal unsafe static int CopyVariant(CComVariant* thiz, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)thiz, pSrc);
	}

	/// <summary>
	/// Same failure handling as AssignVariant, but the type word is not cleared first, so
	/// VariantCopy sees the existing contents.
	/// </summary>
	internal unsafe static void InternalCopyVariant(CComVariant* thiz, tagVARIANT* pSrc)
	{
		int num = VariantCopy((tagVARIANT*)thiz, pSrc);
		if (num < 0)
		{
			*(short*)thiz = 10;
			*(int*)((int)thiz + 8) = num;
			ThrowHResult(num);
		}
	}

	[SpecialName]
	internal unsafe static CHandle* AssignHandle(CHandle* thiz, CHandle* h)
	{
		// Ownership moves: the source is zeroed so only one wrapper closes the handle.
		void* value = (void*)(*(int*)h);
		*(int*)h = 0;
		*(int*)thiz = (int)value;
		return thiz;
	}

	/// <summary>
	/// Overwrites the stored handle without closing one that is already held.
	/// </summary>
	internal unsafe static void AttachHandle(CHandle* thiz, void* h)
	{
		*(int*)thiz = (int)h;
	}

	/// <summary>
	/// The caller takes ownership, and the wrapper is left holding 0.
	/// </summary>
	internal unsafe static void* DetachHandle(CHandle* thiz)
	{
		int num = *(int*)thiz;
		*(int*)thiz = 0;
		return (void*)num;
	}

	/// <summary>
	/// Nothing to initialize; the object is returned as given.
	/// </summary>
	internal unsafe static CAtlReleaseManagedClassFactories* ConstructReleaseFactories(CAtlReleaseManagedClassFactories* thiz)
	{
		return thiz;
	}

	internal unsafe static void RegisterReleaseFactories()
	{
		_atexit_m(&ReleaseFactoriesAtExit);
	}

	/// <summary>
	/// Same ownership move as AssignHandle: the source key is zeroed.
	/// </summary>
	[SpecialName]
	internal unsafe static CRegKey* AssignRegKey(CRegKey* thiz, CRegKey* key)
	{
		HKEY__* value = (HKEY__*)(*(int*)key);
		*(int*)key = 0;
		*(int*)thiz = (int)value;
		return thiz;
	}

	/// <summary>
	/// The caller takes the key, and the wrapper is left holding 0.
	/// </summary>
	internal unsafe static HKEY__* DetachRegKey(CRegKey* thiz)
	{
		int num = *(int*)thiz;
		*(int*)thiz = 0;
		return (HKEY__*)num;
	}

	/// <summary>
	/// Overwrites the stored key without closing one that is already held.
	/// </summary>
	internal unsafe static void AttachRegKey(CRegKey* thiz, HKEY__* hKey)
	{
		*(int*)thiz = (int)hKey;
	}

	internal unsafe static void SelectThunk(void** ppThunk, void* pfnWin9x, void* pfnNT)
	{
		// Bit 0 of versionGuard marks that the version was read; it is cleared again if the read
		// throws, so the next call tries once more.
		if ((versionGuard & 1) == 0)
		{
			versionGuard |= 1u;
			try
			{
				// Takes the top bit of GetVersion to pick the entry point, then stores it with an
				// interlocked exchange.
				isWin9x = (GetVersion() >> 31) != 0;
			}
			catch
			{
				versionGuard &= 4294967294u;
				throw;
			}
		}
		// Once isWin9x is known, every later call skips the version read and only picks between
		// the two pointers.
		void* value;
		if (isWin9x)
		{
			value = pfnWin9x;
		}
		else
		{
			value = pfnNT;
		}
		InterlockedExchange((int*)ppThunk, (int)value);
	}

	/// <summary>
	/// The span is one 64-bit value, copied in a single step.
	/// </summary>
	[SpecialName]
	internal unsafe static CFileTimeSpan* AssignFileTimeSpan(CFileTimeSpan* thiz, CFileTimeSpan* span)
	{
		*(long*)thiz = *(long*)span;
		return thiz;
	}

	/// <summary>
	/// Only negative HRESULTs are passed on; 0 and positive success codes return quietly.
	/// </summary>
	internal static void CheckComError(int hr)
	{
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
	}

	[SpecialName]
	internal unsafe static _bstr_t* AssignBstrT(_bstr_t* thiz, _bstr_t* s)
	{
		int num = *(int*)s;
		*(int*)thiz = num;
		if (num != 0)
		{
			// The reference count sits 8 bytes into the shared data; null data is left alone.
			InterlockedIncrement((int*)(num + 8));
		}
		return thiz;
	}

	/// <summary>
	/// Same atomic increment as AssignBstrT, with no pointer copy.
	/// </summary>
	internal unsafe static void AddBstrTRef(_bstr_t* thiz)
	{
		uint num = (uint)(*(int*)thiz);
		if (num != 0)
		{
			InterlockedIncrement((int*)(num + 8));
		}
	}

	/// <summary>
	/// Returns the count read back after the increment.
	/// </summary>
	internal unsafe static uint AddDataRef(_bstr_t.Data_t* thiz)
	{
		_bstr_t.Data_t* ptr = (_bstr_t.Data_t*)((int)thiz + 8);
		InterlockedIncrement((int*)ptr);
		return (uint)(*(int*)ptr);
	}

	/// <summary>
	/// VariantInit leaves the destination empty before the copy. A failure goes to
	/// _com_issue_error, while AssignVariant uses ThrowHResult.
	/// </summary>
	[SpecialName]
	internal unsafe static _variant_t* AssignVariantT(_variant_t* thiz, _variant_t* varSrc)
	{
		VariantInit((tagVARIANT*)thiz);
		int num = VariantCopy((tagVARIANT*)thiz, (tagVARIANT*)varSrc);
		if (num < 0)
		{
			_com_issue_error(num);
		}
		return thiz;
	}

	/// <summary>
	/// The shared object has nothing to release.
	/// </summary>
	internal unsafe static void DestructSharedObj(CSharedObj* thiz)
	{
	}

	/// <summary>
	/// Frees the object only when bit 0 of __flags is set.
	/// </summary>
	internal unsafe static void* DeleteSharedObj(CSharedObj* thiz, uint __flags)
	{
		if ((__flags & 1) != 0)
		{
			delete(thiz);
		}
		return thiz;
	}

	/// <summary>
	/// Always returns 0.
	/// </summary>
	internal unsafe static int GetThreadResult(CThread* thiz)
	{
		return 0;
	}

	/// <summary>
	/// A zero head means an empty list of allocated nodes.
	/// </summary>
	internal unsafe static _ATL_SAFE_ALLOCA_IMPL.SafeAllocator* ConstructSafeAllocator(_ATL_SAFE_ALLOCA_IMPL.SafeAllocator* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	internal unsafe static void* SafeAllocate(_ATL_SAFE_ALLOCA_IMPL.SafeAllocator* thiz, uint nRequestedSize)
	{
		uint num = 0u;
		// Checks that adding the 8-byte node header cannot wrap; the caller gets the memory after
		// the header, with the node linked at the head of the list.
		if (uint.MaxValue - nRequestedSize >= 8)
		{
			// Example: a request of 100 allocates 108 bytes and returns the block address plus 8.
			// A request of uint.MaxValue-3 would wrap and goes to ThrowHResult.
			num = nRequestedSize + 8;
		}
		else
		{
			ThrowHResult(-2147024809);
		}
		_ATL_SAFE_ALLOCA_IMPL.SafeAllocator.CAtlSafeAllocBufferNode* ptr = (_ATL_SAFE_ALLOCA_IMPL.SafeAllocator.CAtlSafeAllocBufferNode*)malloc(num);
		// A null from malloc returns null before linking, so the list stays unchanged.
		if (ptr == null)
		{
			return null;
		}
		*(int*)ptr = *(int*)thiz;
		*(int*)thiz = (int)ptr;
		return (void*)((int)ptr + 8);
	}

	/// <summary>
	/// A zero pointer means no buffer has been chosen yet.
	/// </summary>
	internal unsafe static TempBuffer* ConstructTempBuffer(TempBuffer* thiz)
	{
		*(int*)thiz = 0;
		return thiz;
	}

	internal unsafe static void DestructTempBuffer(TempBuffer* thiz)
	{
		// The buffer is on the heap only when its pointer differs from the inline storage at
		// offset 4.
		if (*(int*)thiz != (int)thiz + 4)
		{
			// If no buffer was ever chosen the pointer is 0, which is not the inline address, so
			// FreeTempHeap receives 0; free does nothing with a null pointer.
			FreeTempHeap(thiz);
		}
	}

	/// <summary>
	/// Returns either the inline area or the heap block, whichever was chosen last.
	/// </summary>
	internal unsafe static sbyte* GetTempBuffer(TempBuffer* thiz)
	{
		return (sbyte*)(*(int*)thiz);
	}

	/// <summary>
	/// The ulong round trip cannot fail for a uint, so the size check always passes.
	/// </summary>
	internal unsafe static sbyte* AllocateTempElements(TempBuffer* thiz, uint nElements)
	{
		uint num = default(uint);
		ulong num2 = nElements;
		if (num2 <= 4294967295u)
		{
			num = (uint)num2;
		}
		else
		{
			ThrowHResult(-2147024809);
		}
		// Requests of up to 128 bytes use the inline storage; larger ones go to malloc and throw
		// out-of-memory on failure.
		if (num > 128)
		{
			// The element count is compared and allocated as a byte count. Example: 100 elements
			// use the inline area, 200 go to the heap.
			AllocateTempHeap(thiz, num);
		}
		else
		{
			*(int*)thiz = (int)thiz + 4;
		}
		return (sbyte*)(*(int*)thiz);
	}

	/// <summary>
	/// Same inline test as DestructTempBuffer, with the heap block freed directly.
	/// </summary>
	internal unsafe static void DestructConvertBuffer(ConvertBuffer* thiz)
	{
		sbyte* val = (sbyte*)(*(int*)thiz);
		if ((int)val != (int)thiz + 4)
		{
			free(val);
		}
	}

	internal unsafe static sbyte* GetConvertBuffer(ConvertBuffer* thiz)
	{
		return (sbyte*)(*(int*)thiz);
	}

	/// <summary>
	/// Same choice as AllocateTempElements, without the range check.
	/// </summary>
	internal unsafe static sbyte* AllocateTempBytes(TempBuffer* thiz, uint nBytes)
	{
		if (nBytes > 128)
		{
			AllocateTempHeap(thiz, nBytes);
		}
		else
		{
			*(int*)thiz = (int)thiz + 4;
		}
		return (sbyte*)(*(int*)thiz);
	}

	/// <summary>
	/// Frees whatever the pointer holds; callers must first check that it is not the inline area.
	/// </summary>
	internal unsafe static void FreeTempHeap(TempBuffer* thiz)
	{
		free((void*)(*(int*)thiz));
	}

	internal unsafe static void ConvertWideToMultiByte(ConvertBuffer* thiz, char* psz, uint nConvertCodePage)
	{
		// A null input leaves the pointer at 0, so GetConvertBuffer then returns null.
		if (psz == null)
		{
			*(int*)thiz = 0;
			return;
		}
		// Example: for "abc", num is 4 counting the terminator, and the first buffer is 16 bytes,
		// which ReallocConvertBuffer serves from the inline area when the buffer points there.
		int num = lstrlenW(psz) + 1;
		// Starts with four output bytes per wide character including the terminator; if the call
		// fails with ERROR_INSUFFICIENT_BUFFER (122) the needed size is queried and the conversion
		// retried once.
		int num2 = num * 4;
		ReallocConvertBuffer((sbyte**)thiz, num2, (sbyte*)((int)thiz + 4), 128);
		if (0 == WideCharToMultiByte(nConvertCodePage, 0u, psz, num, (sbyte*)(*(int*)thiz), num2, null, null))
		{
			if (GetLastError() == 122)
			{
				num2 = WideCharToMultiByte(nConvertCodePage, 0u, psz, num, null, 0, null, null);
				ReallocConvertBuffer((sbyte**)thiz, num2, (sbyte*)((int)thiz + 4), 128);
				if (0 != WideCharToMultiByte(nConvertCodePage, 0u, psz, num, (sbyte*)(*(int*)thiz), num2, null, null))
				{
					return;
				}
			}
			// Any other failure, or a failed retry, raises the last error as an HRESULT.
			ThrowLastError();
		}
	}

	/// <summary>
	/// Same 8-byte step past the node header that SafeAllocate returns.
	/// </summary>
	internal unsafe static void* GetNodeData(_ATL_SAFE_ALLOCA_IMPL.SafeAllocator.CAtlSafeAllocBufferNode* thiz)
	{
		return (void*)((int)thiz + 8);
	}

	/// <summary>
	/// The pointer is stored only after the null check, so a failed allocation does not replace it.
	/// </summary>
	internal unsafe static void AllocateTempHeap(TempBuffer* thiz, uint nBytes)
	{
		void* ptr = malloc(nBytes);
		if (ptr == null)
		{
			ThrowHResult(-2147024882);
		}
		*(int*)thiz = (int)ptr;
	}

	/// <summary>
	/// Example: uint.MaxValue plus 1 fails and *ptResult is not written.
	/// </summary>
	internal unsafe static int TryAdd(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024809;
		}
		*(int*)ptResult = (int)(tLeft + tRight);
		return 0;
	}

	/// <summary>
	/// Same overflow test as TryAdd, but a failure goes to ThrowHResult instead of being returned.
	/// </summary>
	internal static uint AddChecked(uint tLeft, uint tRight)
	{
		uint result;
		if (uint.MaxValue - tLeft >= tRight)
		{
			result = tLeft + tRight;
		}
		else
		{
			ThrowHResult(-2147024809);
			result = default(uint);
		}
		return result;
	}

	/// <summary>
	/// Example: 65536*65535 = 4294901760 fits; 65536*65536 does not.
	/// </summary>
	internal static uint MultiplyChecked(uint tLeft, uint tRight)
	{
		ulong num = (ulong)tLeft * (ulong)tRight;
		uint result;
		if (num <= 4294967295u)
		{
			result = (uint)num;
		}
		else
		{
			ThrowHResult(-2147024809);
			result = default(uint);
		}
		return result;
	}

	/// <summary>
	/// Only a pointer that differs from the fixed buffer is freed.
	/// </summary>
	internal unsafe static void FreeConvertBuffer(sbyte* pBuff, sbyte* pszFixedBuffer, int nFixedBufferLength)
	{
		if (pBuff != pszFixedBuffer)
		{
			free(pBuff);
		}
	}

	internal unsafe static void ReallocConvertBuffer(sbyte** ppBuff, int nLength, sbyte* pszFixedBuffer, int nFixedBufferLength)
	{
		// Each precondition is checked before the buffer is touched.
		if (ppBuff == null)
		{
			ThrowHResult(-2147024809);
		}
		if (nLength < 0)
		{
			ThrowHResult(-2147024809);
		}
		if (pszFixedBuffer == null)
		{
			ThrowHResult(-2147024809);
		}
		uint num = (uint)(*(int*)ppBuff);
		// Going from the inline buffer to a larger size must calloc rather than realloc, as the
		// inline storage is not a heap block; shrinking back to 128 or less frees the heap block
		// and returns to inline storage.
		if ((int)num == (int)pszFixedBuffer)
		{
			// Example: from the inline buffer, a length of 300 gets a fresh 300-byte calloc block;
			// a length of 64 stays inline.
			if (nLength > nFixedBufferLength)
			{
				*(int*)ppBuff = (int)calloc((uint)nLength, 1u);
			}
			else
			{
				*(int*)ppBuff = (int)pszFixedBuffer;
			}
		}
		else if (nLength > nFixedBufferLength)
		{
			// On failure the old pointer is not overwritten before ThrowHResult. Example: a heap
			// buffer resized to 64 takes the free branch below and returns to inline storage.
			sbyte* value = (sbyte*)_recalloc((void*)num, (uint)nLength, 1u);
			if (value == null)
			{
				ThrowHResult(-2147024882);
			}
			*(int*)ppBuff = (int)value;
		}
		else
		{
			free((void*)num);
			*(int*)ppBuff = (int)pszFixedBuffer;
		}
		// Catches the failed calloc in the first branch, which stores null without its own check.
		if (*(int*)ppBuff == 0)
		{
			ThrowHResult(-2147024882);
		}
	}
}
