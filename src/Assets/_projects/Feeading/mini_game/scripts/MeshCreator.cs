using UnityEngine;

public static class MeshCreator
{
    public struct UVMap
    {
        public Vector2 LeftDown;
        public Vector2 LeftUp;
        public Vector2 RightUp;
        public Vector2 RightDown;
    }

    public static Mesh Quad(Vector3 origin, Vector3 width, Vector3 length, UVMap uv)
    {
        var mesh = new Mesh();
        mesh.vertices = new[] { origin, origin + length, origin + width + length, origin + width };
        mesh.uv = new[] { uv.LeftDown, uv.LeftUp, uv.RightUp, uv.RightDown };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
