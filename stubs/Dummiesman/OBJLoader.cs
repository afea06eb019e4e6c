// Stand-in for Dummiesman's OBJ loader: reads a Wavefront .obj file's vertices and faces into a mesh, held
// by the first child of the returned object (MeshFilter and MeshRenderer), as the library builds it.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Dummiesman
{
    public class OBJLoader
    {
        public GameObject Load(string ruta)
        {
            var vertices = new List<Vector3>();
            var triangulos = new List<int>();
            foreach (string linea in File.ReadAllLines(ruta))
            {
                string[] p = linea.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                if (p.Length >= 4 && p[0] == "v")
                    vertices.Add(new Vector3(-float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture)));
                else if (p.Length >= 4 && p[0] == "f")
                    for (int i = 2; i + 1 < p.Length; i++)
                        foreach (string v in new[] { p[1], p[i + 1], p[i] })
                        {
                            int k = int.Parse(v.Split('/')[0]);
                            triangulos.Add(k > 0 ? k - 1 : vertices.Count + k);
                        }
            }
            var raiz = new GameObject(Path.GetFileNameWithoutExtension(ruta));
            var hijo = new GameObject("default");
            hijo.transform.SetParent(raiz.transform);
            hijo.AddComponent<MeshFilter>().mesh = new Mesh { name = hijo.name, vertices = vertices.ToArray(), triangles = triangulos.ToArray() };
            hijo.AddComponent<MeshRenderer>();
            return raiz;
        }
    }
}
