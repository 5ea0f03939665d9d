/*
 * Triangle record holding its own index, three vertex indices and three pnb indices. ToString
 * prints them as "n [v0, v1, v2],  PNB[a, b, c]".
 */
namespace JALDEFEN.BSGeom_2D
{
  public struct Simplex_2D
  {
    public uint nIndex;
    public uint iv0, iv1, iv2;
    public uint pnb0, pnb1, pnb2;

    public override string ToString()
    {
      return nIndex.ToString() + " [" + iv0.ToString() + ", "
        + iv1.ToString() + ", " + iv2.ToString() + "], " + " PNB[" + pnb0.ToString()
        + ", " + pnb1.ToString() + ", " + pnb2.ToString() + "]";
    }
  };
}
