/*
 * Plain value structs holding min/max extents on three axes, one in single and one in double
 * precision. Each struct's ToString writes the extents as three bracketed ranges, X, Y and Z, with
 * no checks on its fields.
 */
namespace JALDEFEN.BSGeom_2D
{
  public struct BoundingBoxf
  {
    public float x_min, x_max;
    public float y_min, y_max;
    public float z_min, z_max;

    public override string ToString()
    {
      // The "0.000" format rounds to three decimals, so 1.23456 prints as 1.235, and the current
      // culture picks the decimal separator.
      return "X[" + x_min.ToString("0.000") + ", " + x_max.ToString("0.000") + "], " +
             "Y[" + y_min.ToString("0.000") + ", " + y_max.ToString("0.000") + "], " +
             "Z[" + z_min.ToString("0.000") + ", " + z_max.ToString("0.000") + "]";
    }

    //!< BoundingBox_2Df
  };

  //!< Bounding box of a triangle mesh
  public struct BoundingBoxd
  {
    public double x_min, x_max;
    public double y_min, y_max;
    public double z_min, z_max;

    public override string ToString()
    {
      return "X[" + x_min.ToString("0.000") + ", " + x_max.ToString("0.000") + "], " +
             "Y[" + y_min.ToString("0.000") + ", " + y_max.ToString("0.000") + "], " +
             "Z[" + z_min.ToString("0.000") + ", " + z_max.ToString("0.000") + "]";
    }

  }; //!< BoundingBox_2Dd
}
