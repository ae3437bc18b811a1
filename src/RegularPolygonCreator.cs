/*
 * Builds a flat regular polygon mesh as a triangle fan around a centre vertex and wraps it in a
 * new GameObject with the given material and colour. The constructor fills the vertices, then the
 * triangles, then the normals, and builds the mesh only after all three arrays are complete. size
 * is the distance from the centre to each corner.
 */
using UnityEngine;

public class RegularPolygonCreator
{
    private string _name;
    private int _numSides;
    private float _size;
    private Material _material;
    private Color _colour;

    public Vector3[] vertices;
    public int[] triangles;
    public Vector3[] normals;
    public GameObject gameObject;

    public RegularPolygonCreator(string name, int numSides, float size, Material material, Color colour)
    {
        // With fewer than three sides it logs an error and leaves gameObject and the arrays null.
        if (numSides < 3)
        {
            Debug.LogError("FAILED TO CREATE REGULAR POLYGON! NEEDS numSides TO BE 3 OR GREATER!");
            return;
        }

        _name = name;
        _numSides = numSides;
        _size = size;
        _material = material;
        _colour = colour;

        vertices = new Vector3[numSides + 1];
        triangles = new int[numSides * 3];
        normals = new Vector3[numSides + 1];
        gameObject = new GameObject(_name);

        createVertices();
        createTriangles();
        createNormals();

        createGameObject();
    }

    void createVertices()
    {
        float ANGLE_PER_SIDE = 360f / _numSides;
        // Rotates by half a side so a flat edge sits at the top; with 6 sides the corners sit at
        // -30, 30, 90 degrees and so on.
        float OFFSET = 180f /-_numSides;

        vertices[0] = Vector3.zero;
        for (int i = 0; i < _numSides; i ++)
        {
            // Vertex 0 is the centre; corner i sits at i*360/n plus the offset, measured clockwise
            // from +y, since x uses sin and y uses cos.
            vertices[i + 1] = new Vector3(Mathf.Sin((i * ANGLE_PER_SIDE + OFFSET) * Mathf.Deg2Rad) * _size, Mathf.Cos((i * ANGLE_PER_SIDE + OFFSET) * Mathf.Deg2Rad) * _size, 0f);
        }
    }

    void createTriangles()
    {
        for (int i = 0; i < _numSides; i ++)
        {
            // Triangle i joins the centre to corners i+1 and i+2, and the last triangle wraps back
            // to corner 1 to close the fan.
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            if (i < _numSides - 1)
            {
                triangles[i * 3 + 2] = i + 2;
            }
            else
            {
                triangles[i * 3 + 2] = 1;
            }
                
        }
    }

    void createNormals()
    {
        // All normals point along -z, the side that faces a viewer looking down +z.
        normals[0] = -Vector3.forward;
        for (int i = 0; i < _numSides; i ++)
        {
            normals[i + 1] = -Vector3.forward;
        }
    }

    void createGameObject()
    {
        MeshFilter mf = gameObject.AddComponent<MeshFilter>();
        MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
        Mesh mesh = new Mesh();
        mf.mesh = mesh;
        mr.material = _material;
        // Setting the colour through mr.material gives this object its own material instance, so
        // shapes built from one material asset can differ in colour.
        mr.material.color = _colour;

        // Vertices go in before triangles because the mesh rejects triangle indices beyond its
        // current vertex count.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.normals = normals;
    }
}
