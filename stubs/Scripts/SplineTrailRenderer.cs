// Replacement for the third-party SplineTrailRenderer script, written from its callers: builds
// a flat ribbon mesh along a Catmull-Rom curve through the added knots, one quad per segment of
// equal arc length.
using UnityEngine;
using System.Collections.Generic;

public class SplineTrailRenderer : MonoBehaviour
{
    public Mesh mesh;
    /// <summary>
    /// Four per segment: start-left, start-right, end-left, end-right.
    /// </summary>
    public List<Vector3> vertices = new List<Vector3>();
    public float width = 18f;
    public float segmentLength = 12f;
    public int samplesPerSpan = 16;

    List<Vector3> knots = new List<Vector3>();

    public void Init()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        knots = new List<Vector3>();
        vertices = new List<Vector3>();
    }

    public void AddPoint(Vector3 p)
    {
        knots.Add(p);
        Rebuild();
    }

    // Uniform Catmull-Rom between p1 and p2, t in 0..1.
    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    void Rebuild()
    {
        // New lists rather than Clear(): Main may have swapped its own list into vertices.
        vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();

        if (knots.Count >= 4 && segmentLength > 0f)
        {
            Vector3 prev = knots[1];
            Vector3 cutPoint = prev;
            Vector3 cutDirection = Vector3.zero;
            bool haveCut = false;
            float sinceCut = 0f;
            int segment = 0;
            for (int k = 1; k < knots.Count - 2; k++)
            {
                for (int j = 1; j <= samplesPerSpan; j++)
                {
                    Vector3 cur = CatmullRom(knots[k - 1], knots[k], knots[k + 1], knots[k + 2], (float)j / samplesPerSpan);
                    Vector3 step = cur - prev;
                    float stepLength = step.magnitude;
                    if (stepLength <= 0f) { continue; }
                    Vector3 direction = step / stepLength;
                    if (!haveCut)
                    {
                        // The first cut sits at the curve's start, oriented along the first step.
                        cutDirection = direction;
                        haveCut = true;
                    }
                    float used = 0f;
                    while (sinceCut + (stepLength - used) >= segmentLength)
                    {
                        used += segmentLength - sinceCut;
                        Vector3 next = prev + direction * used;
                        AddQuad(cutPoint, cutDirection, next, direction, segment, uvs, triangles);
                        segment++;
                        cutPoint = next;
                        cutDirection = direction;
                        sinceCut = 0f;
                    }
                    sinceCut += stepLength - used;
                    prev = cur;
                }
            }
        }

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = triangles.ToArray();
    }

    void AddQuad(Vector3 start, Vector3 startDir, Vector3 end, Vector3 endDir, int segment, List<Vector2> uvs, List<int> triangles)
    {
        int b = vertices.Count;
        float half = width * 0.5f;
        // Right of a direction in x-z: +z gives +x.
        Vector3 startRight = new Vector3(startDir.z, 0f, -startDir.x).normalized * half;
        Vector3 endRight = new Vector3(endDir.z, 0f, -endDir.x).normalized * half;
        vertices.Add(start - startRight);
        vertices.Add(start + startRight);
        vertices.Add(end - endRight);
        vertices.Add(end + endRight);
        uvs.Add(new Vector2(0f, segment));
        uvs.Add(new Vector2(1f, segment));
        uvs.Add(new Vector2(0f, segment + 1));
        uvs.Add(new Vector2(1f, segment + 1));
        // Clockwise seen from above, so the quad faces up.
        triangles.Add(b); triangles.Add(b + 2); triangles.Add(b + 1);
        triangles.Add(b + 2); triangles.Add(b + 3); triangles.Add(b + 1);
    }
}
