/*
 * Point structs in single and double precision that pair an index with x and y coordinates.
 * ToString prints, for example, "3 [1.500, 2.000]".
 */
namespace JALDEFEN.BSGeom_2D
{
  // Vertex
  public struct Vertex_2Df
  {
    public uint nIndex;
    public float x, y;

    public override string ToString()
    {
      return nIndex.ToString() + " [" + x.ToString("0.000") + ", " + y.ToString("0.000") + "]";
    }

  }; // ~Vertex_2Df
  public struct Vertex_2Dd
  {
    public uint nIndex;
    public double x, y;
    public override string ToString()
    {
      return nIndex.ToString() + " [" + x.ToString("0.000") + ", " + y.ToString("0.000") + "]";
    }
  }; //~ Vertex_2Dd
}
