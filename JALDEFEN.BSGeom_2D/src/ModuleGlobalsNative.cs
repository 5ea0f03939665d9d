// The native half of ModuleGlobals and the native classes that it and BSDT_2D work on, declared
// the way ModuleGlobals.cs declares what it calls: opaque value types (with the size the code
// writes, where it shows one), unmanaged functions and plain static fields. No managed code
// reaches this half: BSDT_2D builds no triangulation from managed code.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ATL
{
	/// <summary>
	/// Each of these ATL structs reserves exactly the bytes its Size names and declares no fields.
	/// Managed code can hold one by value or take its address for native calls, but cannot read
	/// inside it. Size = 1 is the smallest size a struct can have.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlException { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlPlex { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CRegKey { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CAtlReleaseManagedClassFactories { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CFileTimeSpan { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CThread { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CSharedObj { }

	/// <summary>
	/// With no layout attribute and no fields, this outer struct only gives the nested
	/// SafeAllocator its name, and as an empty struct it takes one byte.
	/// </summary>
	internal struct _ATL_SAFE_ALLOCA_IMPL
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		internal struct SafeAllocator
		{
			/// <summary>
			/// Eight bytes, nested in the 4-byte SafeAllocator only by name: nesting a type adds
			/// nothing to the size of the struct around it.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlSafeAllocBufferNode { }
		}
	}
}

/// <summary>
/// The float triangulation builder is 12 bytes with no managed fields, and its methods are instance
/// methods with native bodies. They must therefore be called on the one instance whose 12 bytes the
/// native side works on; a copy of the struct is a separate 12 bytes with its own state.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct DT_Ctor_float
{
	/// <summary>
	/// Builds from nPoints vertices taken in the order that pInsOrder gives, passing bAIPoints and
	/// the bounding box pointer along. Every pointer must stay put for the whole call, so vertex or
	/// order arrays in managed memory have to be pinned with fixed. The result comes back as one
	/// byte, where zero reads as false.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe extern bool Construct_DT(uint nPoints, VERTEX_2Df* pPoints, uint* pInsOrder, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXf* pMinMaxBox);

	/// <summary>
	/// This overload takes the bool bRandomization where the other takes the order array. Both
	/// bools travel as single bytes (U1), not as 4-byte Win32 BOOLs, and the result is read the
	/// same way.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe extern bool Construct_DT(uint nPoints, VERTEX_2Df* pPoints, [MarshalAs(UnmanagedType.U1)] bool bRandomization, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXf* pMinMaxBox);

	/// <summary>
	/// Takes no arguments and returns nothing, so it works only on the instance it is called on;
	/// call it on the same instance that Construct_DT was called on.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern void Destroy_DT();
}

/// <summary>
/// Double counterpart of DT_Ctor_float, with the same 12-byte size and the same three methods,
/// using VERTEX_2Dd and BOUNDING_BOXd in place of the float structs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct DT_Ctor_double
{
	/// <summary>
	/// Same contract as the float overload with an order array: the pointers stay pinned for the
	/// call, and the bool result comes back as one byte.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe extern bool Construct_DT(uint nPoints, VERTEX_2Dd* pPoints, uint* pInsOrder, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXd* pMinMaxBox);

	/// <summary>
	/// Randomizing overload for doubles; bRandomization and bAIPoints each pass as one byte.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe extern bool Construct_DT(uint nPoints, VERTEX_2Dd* pPoints, [MarshalAs(UnmanagedType.U1)] bool bRandomization, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXd* pMinMaxBox);

	/// <summary>
	/// Like the float Destroy_DT, it acts only on the instance it is called on.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern void Destroy_DT();
}

// Construction events and status of the four triangulation builders.
internal struct ConstructorEventsEc
{
	/// <summary>
	/// Each container holds three 4-byte records. Ec, Ed, Ee and Ef declare the same names and
	/// sizes, so only the enclosing type tells ConstructorEventsEc.PointLocation apart from
	/// ConstructorEventsEd.PointLocation.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ConstructionPhase { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PointLocation { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CConstructionStatus { }
}

internal struct ConstructorEventsEd
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ConstructionPhase { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PointLocation { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CConstructionStatus { }
}

internal struct ConstructorEventsEe
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ConstructionPhase { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PointLocation { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CConstructionStatus { }
}

internal struct ConstructorEventsEf
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ConstructionPhase { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PointLocation { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CConstructionStatus { }
}

// Simplex list: head, current and cached count.
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct SimplexList { }

// Triangulations: the simplex array at 216, its head at 220 and count at 224.
[StructLayout(LayoutKind.Sequential, Size = 228)] internal struct TriangulationEh { }
/// <summary>
/// Same 228 bytes as TriangulationEh. The count at 224 takes four bytes, and 224 + 4 = 228, which
/// makes it the last field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 228)] internal struct TriangulationEj { }
[StructLayout(LayoutKind.Sequential, Size = 228)] internal struct TriangulationEl { }
[StructLayout(LayoutKind.Sequential, Size = 228)] internal struct TriangulationEn { }

// Vertex sets: the vertex array at 28 and its count at 32.
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct VertexSetFloat { }
/// <summary>
/// Same 36 bytes as VertexSetFloat; the count at 32 plus its four bytes ends exactly at 36.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct VertexSetDouble { }

// Facet checkers and their facet records.
internal struct FacetCheckerEp { [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct FACET_CHECK { } }
/// <summary>
/// Each checker has no fields of its own and so takes one byte; only its nested 8-byte FACET_CHECK
/// carries a size.
/// </summary>
internal struct FacetCheckerEq { [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct FACET_CHECK { } }
internal struct FacetCheckerEr { [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct FACET_CHECK { } }
internal struct FacetCheckerEs { [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct FACET_CHECK { } }

// Arrays: data, count, capacity and grow step.
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ArrayEt { }
/// <summary>
/// Sixteen bytes hold the four fields named above at four bytes each (4 × 4 = 16). ArrayEu to
/// ArrayEw and the four FacetArray structs share that size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ArrayEu { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ArrayEv { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ArrayEw { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct FacetArrayFa { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct FacetArrayFb { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct FacetArrayFc { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct FacetArrayFd { }

// Node lists with a block size at 20; a node holds its next link at 0 and its data at 8.
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct NodeListEx { }

/// <summary>
/// 24 bytes like NodeListEx, with a nested 12-byte CNode that adds nothing to the outer size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NodeList
{
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CNode { }
}

/// <summary>
/// One byte, the smallest size a struct may declare, carrying no data.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct NodeItem { }

// A 3x3 matrix of doubles.
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct Matrix3x3 { }

// Temporary and conversion buffers with 128 bytes of inline storage at 4.
[StructLayout(LayoutKind.Sequential, Size = 132)] internal struct TempBuffer { }
/// <summary>
/// Same 132 bytes as TempBuffer: 4 bytes before the inline storage plus 128 bytes of storage.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 132)] internal struct ConvertBuffer { }

// Strings, GC handles and the module root.
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct StringAg { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct StringDv { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct GcHandleSlot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ModuleRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { }
/// <summary>
/// Sixteen bytes, the struct whose address CloneStringData takes and returns.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringData { }

// A triangle: index, three vertices, three neighbours at 12 and the next link at 28.
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct SIMPLEX_2D { }

/// <summary>
/// One byte; ago takes a pointer to it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CBaseConstructorEvents { }

/// <summary>
/// A plain container for the nested enum, with no fields.
/// </summary>
internal struct Progress
{
	/// <summary>
	/// Default numbering gives Uninitialized 0, Started 1 and Completed 2, so a zeroed field of
	/// this type reads Uninitialized.
	/// </summary>
	internal enum State { Uninitialized, Started, Completed }
}

/// <summary>
/// __uninitialized is 0, so __native_startup_state, a static field with no initializer, starts
/// there; __initializing is 1 and __initialized is 2.
/// </summary>
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

/// <summary>
/// An empty reference type with no members.
/// </summary>
internal class ThisModule { }

// Win32 and COM types.
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
/// <summary>
/// 16 bytes, like tagVARIANT.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _variant_t { }
/// <summary>
/// _bstr_t takes 4 bytes; its nested 12-byte Data_t does not count toward that size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _bstr_t { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Data_t { } }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HKEY__ { }
/// <summary>
/// 24 bytes, the same size as ATL's CComCriticalSection above.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct __POSITION { }

internal unsafe partial class ModuleGlobals
{
	/// <summary>
	/// qo, qp and qq start false, as static bools with no initializer do.
	/// </summary>
	internal static bool qo;
	internal static bool qp;
	internal static bool qq;
	/// <summary>
	/// Starts at 0, like any static int without an initializer.
	/// </summary>
	internal static int loadedModuleCount;
	internal static bool nativeStarted;
	/// <summary>
	/// __exit_list_size starts at 0. __onexitbegin_m and __onexitend_m, pointers to entries that
	/// hold managed function pointers, start null.
	/// </summary>
	internal static uint __exit_list_size;
	internal static delegate*<void>* __onexitend_m;
	internal static delegate*<void>* __onexitbegin_m;
	internal static uint versionGuard;
	internal static bool isWin9x;
	/// <summary>
	/// Both reason fields start at uint.MaxValue, 4294967295, rather than 0, so a field that was
	/// never set is told apart from a reason of 0.
	/// </summary>
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// adb and adc return a bool marshalled as one byte; zero reads as false.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool adb();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool adc();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adg();

	/// <summary>
	/// adu receives the address of a 4-byte LanguageSupport.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adu(LanguageSupport* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void UninitializeProcess();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void PrepareAtExit();

	/// <summary>
	/// Returns a one-byte bool, read the same way as adb.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool IsAtExitReady();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void aen();

	/// <summary>
	/// Takes a native ModuleRoot pointer together with a managed object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void SetModuleRootValue(ModuleRoot* p0, object p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern CStringData* CloneStringData(CStringData* p0);

	/// <summary>
	/// The HRESULT arrives as a signed int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowHResult(int p0);

	/// <summary>
	/// afy takes the address of a float builder, and afz below takes that of a double builder.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void afy(DT_Ctor_float* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void afz(DT_Ctor_double* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ago(CBaseConstructorEvents* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void akr(NodeList* p0);

	/// <summary>
	/// Takes the addresses of four float vertices and returns one float.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern float InCircleDeterminantFloat(VERTEX_2Df* p0, VERTEX_2Df* p1, VERTEX_2Df* p2, VERTEX_2Df* p3);

	/// <summary>
	/// Double-vertex counterpart, taking the addresses of four VERTEX_2Dd.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern float InCircleDeterminantDouble(VERTEX_2Dd* p0, VERTEX_2Dd* p1, VERTEX_2Dd* p2, VERTEX_2Dd* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ReleaseFactoriesAtExit();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _app_exit_callback();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _exit_callback();

	/// <summary>
	/// _atexit_m and _atexit_m_appdomain each take a managed function pointer
	/// (delegate*&lt;void&gt;) with no arguments and no result, and return an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int _atexit_m(delegate*<void> p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int _atexit_m_appdomain(delegate*<void> p0);
}
