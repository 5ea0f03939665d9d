/*
 * Prints the version string of BSDT_2D, then prints one float and one double vertex, one float and
 * one double bounding box, and one simplex, each built with an object initializer and shown
 * through its ToString. Last it creates a BSDT_2D, empties it with Destroy_DT and lets the using
 * block dispose it.
 */
using System;

using JALDEFEN.BSGeom_2D;

namespace BSGeom2DExample
{
    /// <summary>
    /// Prints the library's version, a few vertices, boxes and a simplex, and creates and
    /// disposes a triangulation holder.
    /// </summary>
    class Program
    {
        static void Main()
        {
            Console.WriteLine(BSDT_2D.GetVersion());
            Console.WriteLine();

            Vertex_2Df vf = new Vertex_2Df { nIndex = 0, x = 1.5f, y = -2.25f };
            Vertex_2Dd vd = new Vertex_2Dd { nIndex = 1, x = 3.125, y = 4 };
            Console.WriteLine("Vertex_2Df:   " + vf);
            Console.WriteLine("Vertex_2Dd:   " + vd);

            BoundingBoxf bf = new BoundingBoxf { x_min = 0, x_max = 1.5f, y_min = -2.25f, y_max = 0 };
            BoundingBoxd bd = new BoundingBoxd { x_min = 1, x_max = 3.125, y_min = 0, y_max = 4 };
            Console.WriteLine("BoundingBoxf: " + bf);
            Console.WriteLine("BoundingBoxd: " + bd);

            Simplex_2D s = new Simplex_2D { nIndex = 7, iv0 = 0, iv1 = 1, iv2 = 2, pnb0 = 3, pnb1 = 4, pnb2 = 5 };
            Console.WriteLine("Simplex_2D:   " + s);

            // Destroy_DT runs inside the using block, so Dispose then releases a holder that is
            // already emptied; the tests show that both calls may be repeated on one instance.
            using (BSDT_2D dt = new BSDT_2D())
            {
                dt.Destroy_DT();
                Console.WriteLine("BSDT_2D created, emptied and disposed.");
            }
        }
    }
}
