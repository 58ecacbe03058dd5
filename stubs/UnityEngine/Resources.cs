// A plain stand-in for the Unity 4 engine, with no renderer, sound or physics engine:
// Resources.Load reads the files under Assets/Resources. Loaded assets are not in the scene.
//
// Prefabs (.prefab) are this stand-in's own plain text: one GameObject a line, two spaces of
// indent a level, its name, then optionally ':' and its component types, comma-separated
// (engine types or the game's scripts). A MeshFilter starts with an empty mesh. '#' starts a
// comment line. Models (.obj) are Wavefront text: v, vt and f are read as Unity's importer
// reads them (x negated, each face's vertex order reversed), as one MeshFilter and MeshRenderer
// on the root. Materials (.mat) and sounds (.wav) give an object named after the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            if (Cache.TryGetValue(path, out o)) return o;
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string name = Path.GetFileName(path);
            Engine.Loading = true;
            try
            {
                if (File.Exists(file + ".png")) o = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
                else if (File.Exists(file + ".mat")) o = new Material((Shader)null);
                else if (File.Exists(file + ".wav")) o = new AudioClip();
                else if (File.Exists(file + ".obj")) o = LoadObj(File.ReadAllLines(file + ".obj"), name);
                else if (File.Exists(file + ".prefab")) o = LoadPrefab(File.ReadAllLines(file + ".prefab"));
                else return null;
            }
            finally
            {
                Engine.Loading = false;
            }
            o.name = name;
            Cache[path] = o;
            return o;
        }

        static GameObject LoadObj(string[] lines, string name)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> vt = new List<Vector2>();
            List<int> faces = new List<int>(), faceUv = new List<int>();
            foreach (string line in lines)
            {
                string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                if (p[0] == "v") v.Add(new Vector3(-F(p[1]), F(p[2]), F(p[3])));
                else if (p[0] == "vt") vt.Add(new Vector2(F(p[1]), F(p[2])));
                else if (p[0] == "f")
                {
                    // A polygon is fanned into triangles, each in reversed order.
                    for (int i = 2; i + 1 < p.Length; i++)
                    {
                        foreach (string corner in new[] { p[i + 1], p[i], p[1] })
                        {
                            string[] idx = corner.Split('/');
                            faces.Add(int.Parse(idx[0], CultureInfo.InvariantCulture) - 1);
                            faceUv.Add(idx.Length > 1 && idx[1] != "" ? int.Parse(idx[1], CultureInfo.InvariantCulture) - 1 : -1);
                        }
                    }
                }
            }
            Vector2[] uv = new Vector2[v.Count];
            for (int i = 0; i < faces.Count; i++) if (faceUv[i] >= 0 && faceUv[i] < vt.Count) uv[faces[i]] = vt[faceUv[i]];
            Mesh mesh = new Mesh { name = name };
            mesh.vertices = v.ToArray();
            mesh.uv = uv;
            mesh.triangles = faces.ToArray();
            mesh.RecalculateNormals();
            GameObject go = new GameObject(name);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static GameObject LoadPrefab(string[] lines)
        {
            GameObject root = null;
            List<Transform> levels = new List<Transform>();
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                string[] parts = line.Trim().Split(':');
                GameObject go = new GameObject(parts[0].Trim());
                if (parts.Length > 1)
                {
                    foreach (string type in parts[1].Split(','))
                    {
                        Component c = (Component)Activator.CreateInstance(FindType(type.Trim()));
                        if (c is MeshFilter) ((MeshFilter)c).sharedMesh = new Mesh { name = go.name };
                        go.AddInternal(c);
                    }
                }
                if (depth == 0) root = go;
                else go.transform.SetParentLocal(levels[depth - 1]);
                if (levels.Count > depth) levels.RemoveRange(depth, levels.Count - depth);
                levels.Add(go.transform);
            }
            return root;
        }

        static Type FindType(string name)
        {
            Type t = typeof(GameObject).Assembly.GetType("UnityEngine." + name);
            if (t != null) return t;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            throw new InvalidOperationException("Unknown component type in prefab: " + name);
        }
    }
}
