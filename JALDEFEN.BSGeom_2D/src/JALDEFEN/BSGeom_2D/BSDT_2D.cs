using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace JALDEFEN.BSGeom_2D
{
  /// <summary>
  /// Owns at most one native triangulation at a time, either float or double. At most one of the
  /// two pointers is non-null.
  /// </summary>
  public class BSDT_2D : IDisposable
  {
    unsafe private DT_Ctor_float* m_pDTCtorf; //! pointer to the instance of DT_Ctor_float in the native code
    unsafe private DT_Ctor_double* m_pDTCtord; //! pointer to the instance of DT_Ctor_double in the native code

    //! Initializes an instance of BSDT_2D class; no Delaunay Triangulation is created
    public BSDT_2D()
    {
      // Both pointers start null so Destroy_DT and Construct_DT treat the instance as empty.
      unsafe
      {
        m_pDTCtorf = null;
        m_pDTCtord = null;
      }
    }

    //! Destroys the Delaunay Triangulation created via BSDT_2D::Construct_DT
    //! and deallocates the BSDT_2D class
    ~BSDT_2D()
    {
      // Runs only when Dispose was not called, because Dispose suppresses finalization.
      Destroy_DT();
    }


    //! Computes Delaunay triangulation over nPoints specified by pPoints 
    //! (an array with coordinates in the second parameter)
    //! Parameter pInsOrder specifies the insertion order
    //! If bAIPoints is true, auxiliary (boundary) points are added
    //! pMinMaxBox is the external minimum-maximum bounding box.
    //! Returns true if triangulation has been sucessfully created and false otherwise.
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool Construct_DT(uint nPoints, VERTEX_2Dd* pPoints, uint* pInsOrder,
                                   [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXd* pMinMaxBox)
    {
      // Refuses to build over an existing triangulation of either precision; call Destroy_DT
      // first.
      if (m_pDTCtorf != null || m_pDTCtord != null) {
        return false;
      }
      // The native object lives in unmanaged memory so the GC never moves it. It must be freed
      // with FreeHGlobal and not left to the GC.
      m_pDTCtord = (DT_Ctor_double*)Marshal.AllocHGlobal(sizeof(DT_Ctor_double));
      *m_pDTCtord = new DT_Ctor_double();

      // On success the instance keeps ownership until Destroy_DT or Dispose.
      if (m_pDTCtord->Construct_DT(nPoints, pPoints, pInsOrder, bAIPoints, pMinMaxBox) == true) {
        return true;
      }

      if (m_pDTCtord != null) {
        m_pDTCtord->Destroy_DT();
        // On failure, native state is destroyed before its memory is freed, so the object never
        // outlives its storage.
        Marshal.FreeHGlobal((IntPtr)m_pDTCtord);
      }
      // Resetting to null lets a later Construct_DT call start again instead of being refused.
      m_pDTCtord = null;
      return false;
    } //~ Construct_DT

    //! Computes Delaunay triangulation over nPoints specified by pPoints 
    //! (an array with coordinates in the second parameter).
    //! Parameter pInsOrder specifies the insertion order
    //! If bAIPoints is true, auxiliary (boundary) points are added
    //! pMinMaxBox is the external minimum-maximum bounding box.
    //! Returns true if triangulation has been sucessfully created and false otherwise.
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool Construct_DT(uint nPoints, VERTEX_2Df* pPoints, uint* pInsOrder,
                                       [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXf* pMinMaxBox)
    {
      // Same ownership rules as the double-precision overload, applied to the float pointer.
      if (m_pDTCtorf != null || m_pDTCtord != null) {
        return false;
      }
      m_pDTCtorf = (DT_Ctor_float*)Marshal.AllocHGlobal(sizeof(DT_Ctor_float));
      *m_pDTCtorf = new DT_Ctor_float();

      if (m_pDTCtorf->Construct_DT(nPoints, pPoints, pInsOrder, bAIPoints, pMinMaxBox) == true) {
        return true;
      }

      if (m_pDTCtorf != null) {
        m_pDTCtorf->Destroy_DT();
        Marshal.FreeHGlobal((IntPtr)m_pDTCtorf);
      }
      m_pDTCtorf = null;
      return false;
    } //~ Construct_DT

    //! Computes Delaunay triangulation over nPoints specified by pPoints 
    //! (an array with coordinates in the second parameter).
    //! bRandomization specifies whether the insertion order is randomized.
    //! If bAIPoints is true, auxiliary (boundary) points are added
    //! pMinMaxBox is the external minimum-maximum bounding box.
    //! Returns true if triangulation has been sucessfully created and false otherwise.
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool Construct_DT(uint nPoints, VERTEX_2Dd* pPoints, [MarshalAs(UnmanagedType.U1)] bool bRandomization, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXd* pMinMaxBox)
    {
      // Same rules as the pInsOrder overload; only the insertion-order argument differs.
      if (m_pDTCtorf != null || m_pDTCtord != null) {
        return false;
      }
      m_pDTCtord = (DT_Ctor_double*)Marshal.AllocHGlobal(sizeof(DT_Ctor_double));
      *m_pDTCtord = new DT_Ctor_double();
      
      if (m_pDTCtord->Construct_DT(nPoints, pPoints, bRandomization, bAIPoints, pMinMaxBox) == true) {
        return true;
      }

      if (m_pDTCtord != null) {
        m_pDTCtord->Destroy_DT();
        Marshal.FreeHGlobal((IntPtr)m_pDTCtord);
      }
      m_pDTCtord = null;
      return false;
    } //~ Construct_DT

    //! Computes Delaunay triangulation over nPoints specified by pPoints 
    //! (an array with coordinates in the second parameter)
    //! bRandomization specifies whether the insertion order is randomized.
    //! If bAIPoints is true, auxiliary (boundary) points are added
    //! pMinMaxBox is the external minimum-maximum bounding box.
    //! Returns true if triangulation has been sucessfully created and false otherwise.
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool Construct_DT(uint nPoints, VERTEX_2Df* pPoints, [MarshalAs(UnmanagedType.U1)] bool bRandomization, [MarshalAs(UnmanagedType.U1)] bool bAIPoints, BOUNDING_BOXf* pMinMaxBox)
    {
      // Same rules as the pInsOrder overload, for float input.
      if (m_pDTCtorf != null || m_pDTCtord != null) {
        return false;
      }
      m_pDTCtorf = (DT_Ctor_float*)Marshal.AllocHGlobal(sizeof(DT_Ctor_float));
      *m_pDTCtorf = new DT_Ctor_float();
      
      if (m_pDTCtorf->Construct_DT(nPoints, pPoints, bRandomization, bAIPoints, pMinMaxBox) == true) {
        return true;
      }

      if (m_pDTCtorf != null) {
        m_pDTCtorf->Destroy_DT();
        Marshal.FreeHGlobal((IntPtr)m_pDTCtorf);
      }
      m_pDTCtorf = null;
      return false;
    } //~ Construct_DT

    //! Decostructs a Delaunay Triangulation.
    public unsafe void Destroy_DT()
    {
      // Each native object is destroyed before its memory is freed. Calling this again is harmless
      // because both pointers are nulled afterwards.
      if (m_pDTCtord != null) {
        m_pDTCtord->Destroy_DT();
        Marshal.FreeHGlobal((IntPtr)m_pDTCtord);
      }

      if (m_pDTCtorf != null) {
        m_pDTCtorf->Destroy_DT();
        Marshal.FreeHGlobal((IntPtr)m_pDTCtorf);
      }

      // Nulling both pointers keeps a later call from the finalizer or Dispose from freeing the
      // same memory twice.
      m_pDTCtorf = null;
      m_pDTCtord = null;
    } //~ Destroy_DT

    //! Returns specification of currently used DT algorithms and easements
    public static string GetVersion()
    {
      return "BSDTSimplexLib2D Managed - ver. Oct 22 2007\nAuthor: Jan Novak, jan.novak@mail.example\nCopyright 2007 Example Institute\n\nRELEASE,";
    } //~ GetVersion

    // Implements the finalizer pattern
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Both paths release only the native triangulation; no managed resources are held.
      if (disposing == true) {
        // Dispose managed resources.
        Destroy_DT();

      } else {
        Destroy_DT();
      }
    } //~ Dispose

    //! Disposes the triangulation immediatelly
    //!  - no finalizers called by GC
    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      // Native memory is already released, so the finalizer is skipped.
      GC.SuppressFinalize(this);
    }

    #endregion
  }// ~BSDT_2D
} // ~JALDEFEN.BSGeom_2D
