// The names under which BSDT_2D.cs and ModuleGlobals.cs know the folder's own structs.
global using VERTEX_2Df = JALDEFEN.BSGeom_2D.Vertex_2Df;
global using VERTEX_2Dd = JALDEFEN.BSGeom_2D.Vertex_2Dd;
global using BOUNDING_BOXf = JALDEFEN.BSGeom_2D.BoundingBoxf;
global using BOUNDING_BOXd = JALDEFEN.BSGeom_2D.BoundingBoxd;
