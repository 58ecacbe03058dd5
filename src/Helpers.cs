using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

public class Helpers : MonoBehaviour {
		
		public enum Orientation {
				Horizontal,
				Vertical
		}
		
		
		// Small helpers methods
		public static int SlowlySetBase(int c, int n, int step) {
				if (c != n) {
						// Moves a whole step only while more than one step away. Otherwise it
						// snaps to n, so the value never overshoots the target.
						if (c > n + step)
								c -= step;
						else if (c < n - step)
								c += step;
						else
								c = n;
				}
				return c;
		}
	
		public static float SlowlySetBase(float c, float n, float step) {
				if (c != n) {
						if (c > n + step)
								c -= step;
						else if (c < n - step)
								c += step;
						else
								c = n;
				}
				return c;
		}
		public static float SlowlySetTimedBase(float current, float from, float to, float periodTime) {
				if (current != to) {
						// Spreads |to-from| over periodTime seconds at the current frame rate.
						// Example: from 0 to 1 over 0.5 s at deltaTime 0.02 steps 0.04 per frame,
						// so it takes 25 frames.
						float lstep = Mathf.Abs(to - from) / (periodTime / Time.deltaTime);
						current = SlowlySetBase(current, to, lstep);
				}
				return current;
		}
		public static Color SlowlySet(Color c, Color n, float step) {
				c.r = SlowlySetBase(c.r, n.r, step);
				c.g = SlowlySetBase(c.g, n.g, step);
				c.b = SlowlySetBase(c.b, n.b, step);
				return c;
		}
	
		public static void SlowlySet(ref Vector3 c, Vector3 n, Vector3 step) {
				c.x = SlowlySetBase(c.x, n.x, step.x);
				c.y = SlowlySetBase(c.y, n.y, step.y);
				c.z = SlowlySetBase(c.z, n.z, step.z);
		}
		
		public static void SlowlySetDiagonally(ref Vector3 c, Vector3 n, float step) {
				Vector3 deltaAbs = Abs(n - c);
				float maxDelta = Mathf.Max( Mathf.Max(deltaAbs.x, deltaAbs.y), deltaAbs.z);
				
				// Scales each axis step by its share of the largest delta, so every axis reaches
				// the target on the same call. Example: delta (4,2,0), step 1 gives per-axis steps
				// (1,0.5,0). When c already equals n, maxDelta is 0 and the division gives NaN
				// steps.
				Vector3 realStep = step * (deltaAbs / maxDelta);
				SlowlySet(ref c, n, realStep);
		}
		
		public static Vector3 SlowlySetDiagonally(Vector3 c, Vector3 n, float step) {
				Vector3 temp = c;
				SlowlySetDiagonally(ref temp, n, step);
				return temp;
		}
		
		public static Quaternion SlowlySetDiagonally(Quaternion c, Quaternion n, float step) {
				// Works on Euler angles, each target taken on the near side of the 0/360 seam.
				// Example: 350 to 10 turns 20 degrees through 0.
				Vector3 ce = c.eulerAngles;
				Vector3 ne = ce + new Vector3(Mathf.DeltaAngle(ce.x, n.eulerAngles.x), Mathf.DeltaAngle(ce.y, n.eulerAngles.y), Mathf.DeltaAngle(ce.z, n.eulerAngles.z));
				c = Quaternion.Euler(SlowlySetDiagonally(ce, ne, step));
				return c;
		}
		
		
		// Generic Helpers
		public static Vector2 Abs(Vector2 vec) {
				return new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y));
		}
		
		public static Vector3 Abs(Vector3 vec) {
				return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
		}
	
		public static float FracInverted(float v, float FracValue = 1)
		{
				// For positive v this rounds down to a multiple of FracValue. Example: 7.3 with
				// FracValue 2 gives 6. For negative v it rounds toward zero, because C# % keeps
				// the sign of v.
				float a = v % FracValue; //Get the fractional remainder of v
				return v - a; //Return the value minus the remainder.
		}
		
		public static string MeshToString(MeshFilter mf, string meshName) {
				Mesh m = mf.mesh;
				Material[] mats = mf.renderer.sharedMaterials;
 
				StringBuilder sb = new StringBuilder();
 
				sb.Append("g ").Append(meshName).Append("\n");
				foreach(Vector3 v in m.vertices) {
					   // Negates X to turn Unity's left-handed space into the right-handed
					   // convention usually used by OBJ files; normals and face order follow.
					   sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n",-v.x,v.y,v.z));
				}
				sb.Append("\n");
				foreach(Vector3 v in m.normals) {
					   sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n",-v.x,v.y,v.z));
				}
				sb.Append("\n");
				foreach(Vector3 v in m.uv) {
					   sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n",v.x,v.y));
				}
				for (int material=0; material < m.subMeshCount; material ++) {
					   sb.Append("\n");
					   // Assumes one shared material per submesh. mats must have at least
					   // subMeshCount entries.
					   sb.Append("usemtl ").Append(mats[material].name).Append("\n");
					   sb.Append("usemap ").Append(mats[material].name).Append("\n");
 
					   int[] triangles = m.GetTriangles(material);
					   for (int i=0;i<triangles.Length;i+=3) {
						  // OBJ indices are 1-based. Vertex, UV and normal share one index because
						  // Unity stores them per vertex. The order is reversed, as X is mirrored.
						  sb.Append(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n",
						   triangles[i]+1, triangles[i+2]+1, triangles[i+1]+1));
					   }
				}
				return sb.ToString();
		}
		
		public static void MeshToFile(MeshFilter mf, string filename, string meshName) {
				System.IO.File.WriteAllText(filename, MeshToString(mf, meshName));
		}
		 
		public static float RadianAngleBetweenTwoPoints(Vector2 delta) {
				// Arguments are (x, y), not (y, x), so 0 points along +Y and angles grow toward
				// +X.
				return Mathf.Atan2(delta.x, delta.y);
		}
		 
		public static float AngleBetweenTwoPoints(Vector2 delta) { //In degrees
				float angle = RadianAngleBetweenTwoPoints(delta) * Mathf.Rad2Deg;
				// Maps (-180,180] to [0,360). Example: -90 becomes 270.
				if (angle < 0)
						angle += 360;
				return angle;
		}
		
		public static void RecalculateMeshTangents(Mesh mesh)
		{
				//speed up math by copying the mesh arrays
				int[] triangles = mesh.triangles;
				Vector3[] vertices = mesh.vertices;
				Vector2[] uv = mesh.uv;
				Vector3[] normals = mesh.normals;
				 
				// variable definitions
				int triangleCount = triangles.Length;
				int vertexCount = vertices.Length;
				 
				Vector3[] tan1 = new Vector3[vertexCount];
				Vector3[] tan2 = new Vector3[vertexCount];
				 
				Vector4[] tangents = new Vector4[vertexCount];
				 
				for (long a = 0; a < triangleCount; a += 3)
				{
					long i1 = triangles[a + 0];
					long i2 = triangles[a + 1];
					long i3 = triangles[a + 2];
					 
					Vector3 v1 = vertices[i1];
					Vector3 v2 = vertices[i2];
					Vector3 v3 = vertices[i3];
					 
					Vector2 w1 = uv[i1];
					Vector2 w2 = uv[i2];
					Vector2 w3 = uv[i3];
					 
					Vector3 e1 = v2 - v1;
					 
					Vector3 e2 = v3 - v1;
					 
					Vector2 s1 = w2 - w1;
					Vector2 s2 = w3 - w1;
					 
					float bottom = s1.x * s2.y - s2.x * s1.y;
					 
					// Degenerate UVs (zero area) leave this triangle's contribution at zero
					// instead of dividing by zero.
					float div = bottom == 0 ? 0f : 1f / bottom;
					Vector3 sdir = new Vector3(
						( s2.y * e1.x - s1.y * e2.x),
						( s2.y * e1.y - s1.y * e2.y),
						( s2.y * e1.z - s1.y * e2.z)
						) * div;
					Vector3 tdir = new Vector3(
						( s1.x * e2.x - s2.x * e1.x),
						( s1.x * e2.y - s2.x * e1.y),
						( s1.x * e2.z - s2.x * e1.z)
						) * div;
					 
					tan1[i1] += sdir;
					tan1[i2] += sdir;
					tan1[i3] += sdir;
					 
					tan2[i1] += tdir;
					tan2[i2] += tdir;
					tan2[i3] += tdir;
				}
				 
				for ( long a = 0; a < vertexCount; ++a)
				{
					Vector3 n = normals[a];
					Vector3 t = tan1[a];
					 
					// Gram-Schmidt makes the tangent perpendicular to the normal. The w sign
					// records whether the UV space is mirrored, using the accumulated bitangent.
					Vector3.OrthoNormalize(ref n, ref t);
					 
					// w is -1 for mirrored UVs and +1 otherwise, which shaders use to rebuild the
					// bitangent.
					float crossCalc = Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f ? -1.0f : 1.0f;
					tangents[a] = new Vector4(t.x, t.y, t.z, crossCalc);
				}
				 
				mesh.tangents = tangents;
		}
		
		/// <summary>
		/// Collects every MeshFilter under each listed transform, bakes them in world space into
		/// one new mesh on t[0], and destroys t[1..]. t must hold at least one entry, and t[0] must
		/// already carry a MeshFilter.
		/// </summary>
		public static void CombineChildren(List<Transform> t, Material m) {
				
				//================================
				// Feature: uses list of different objects instead of one GameObject's children.
				// Also: takes a ready to use Material, through which the result Mesh wil be rendered through. 
				//================================
				
				List<MeshFilter> meshFilters = new List<MeshFilter>();
				
				for(int a = 0; a < t.Count; a++) {
						MeshFilter[] lmeshFilters = t[a].GetComponentsInChildren<MeshFilter>();
						for(int b = 0; b < lmeshFilters.Length; b++)
								meshFilters.Add(lmeshFilters[b]);
				}
				
				int nTotalMeshes = meshFilters.Count;
				CombineInstance[] combine = new CombineInstance[nTotalMeshes];
				int i = 0;
			

				// All of source objects are derived from 1 Prefab, that has LOD system on it's own.
				// Thus currently used lod object has to get same LayerMask as it's source.
				MeshRenderer renderer = t[0].GetComponentInChildren<MeshRenderer>();
				
			
				//
				// Make sure the first object has a Renderer.
				//
				if (renderer == null) {
						t[0].gameObject.AddComponent<MeshRenderer>();
				}
				
				LayerMask layer = t[0].gameObject.layer;
				
				// Simple List->Array conversion, without too much extra GC allocations.
				for(i = 0; i < nTotalMeshes; i++) {
						combine[i].mesh = meshFilters[i].sharedMesh;
						combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
				}
				
				// Destroy immediately all old, unused LOD objects.
				for(i = 1; i < t.Count; i++) {
						// Starts at 1 so t[0] survives to hold the combined mesh. Meshes under
						// t[1..] are already captured by sharedMesh and matrix in combine, so
						// destroying them afterwards is fine.
						Object.DestroyImmediate(t[i].gameObject);
				}
				
				MeshFilter meshFilter = t[0].gameObject.GetComponent<MeshFilter>();
				// Each combined instance was baked with its own localToWorldMatrix, so the holder
				// is reset to identity below. Any leftover transform would otherwise be applied
				// twice.
				meshFilter.mesh = new Mesh();
				meshFilter.mesh.MarkDynamic();     
				meshFilter.mesh.CombineMeshes(combine);
				
				t[0].position = new Vector3(0f, 0f, 0f);  
				t[0].rotation = Quaternion.identity;    
				t[0].localScale = new Vector3(1f, 1f, 1f);
				t[0].gameObject.AddComponent<MeshRenderer>();
				
				// Apply the given runtime material.
				Renderer rendererUnit = t[0].renderer;
				
				rendererUnit.material = m;
				meshFilter.mesh.RecalculateBounds();
				
				// Return layer, which was acquired from source object.
				t[0].gameObject.layer = layer;
				t[0].gameObject.isStatic = true;
		}
		
		public static void CombineChildren(Transform t, Material m) {
				GameObject go = t.gameObject;
				MeshFilter[] meshFilters = t.GetComponentsInChildren<MeshFilter>();
				int nTotalMeshes = meshFilters.Length;
				CombineInstance[] combine = new CombineInstance[nTotalMeshes]; 
				int i = 0;
				
				MeshRenderer renderer = t.GetComponentInChildren<MeshRenderer>();
				
				if (renderer == null) {
						renderer = t.GetChild(0).gameObject.AddComponent<MeshRenderer>();
				}
				LayerMask layer;
				// Takes the layer from the first child when there is one, else from the root
				// itself.
				if (t.childCount > 0)
						layer = t.GetChild(0).gameObject.layer;
				else
						layer = go.layer;
				
				for(i =0; i < nTotalMeshes; i++) {
						combine[i].mesh = meshFilters[i].sharedMesh;
						combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
				}
				
				// Sources are destroyed once all are read: a parent takes its nested mesh objects
				// with it, and the root loses only its own MeshFilter.
				for(i =0; i < nTotalMeshes; i++) {
						if(meshFilters[i] == null) continue;
						if(meshFilters[i].gameObject == go)
								Object.DestroyImmediate(meshFilters[i]);
						else
								Object.DestroyImmediate(meshFilters[i].gameObject);
				}
				
				// AddComponent runs after the source filters are gone, so this new filter is never
				// swept into combine.
				MeshFilter meshFilter = go.AddComponent<MeshFilter>();
				meshFilter.mesh = new Mesh();
				meshFilter.mesh.MarkDynamic();     
				meshFilter.mesh.CombineMeshes(combine);
				
				t.position = new Vector3(0f, 0f, 0f);  
				t.rotation = Quaternion.identity;    
				t.localScale = new Vector3(1f, 1f, 1f);
				go.AddComponent<MeshRenderer>();
				// Apply the given runtime material.
				Renderer rendererUnit = t.renderer;
				
				rendererUnit.material = m;
				meshFilter.mesh.RecalculateBounds();
				go.layer = layer;
				go.isStatic = true;
		}
		
		public static Bounds GetSummaryBoundsOfAllObjectRenderers(Renderer[] gRenderers, bool OnlyEnabledRenderers = true) {
				bool isFirstValid = true;
				Bounds bounds = new Bounds();
				
				// With OnlyEnabledRenderers, disabled renderers are left out. Starts from the first
				// counted renderer's bounds so the origin of an empty Bounds is not pulled in. An
				// empty array returns zero-size bounds at the origin.
				foreach (Renderer gRenderer in gRenderers) {
						if (OnlyEnabledRenderers && !gRenderer.enabled)
								continue;
						Bounds tmpBounds = gRenderer.bounds;
				
						if (isFirstValid) {
								isFirstValid = false;
								bounds = tmpBounds;
						} else {
								bounds.Encapsulate(tmpBounds);
						}
				}
				
				return bounds;
		}
		
		
		
		public static Bounds GetSummaryBoundsOfAllObjectRenderers(Transform t, bool OnlyEnabledRenderers = true) {
				Renderer[] renderers = t.GetComponentsInChildren<Renderer>();
				return GetSummaryBoundsOfAllObjectRenderers(renderers, OnlyEnabledRenderers);
		}
		
		
		// Gets the vector that shows at which point should be GameObject's position, if it will have a central position on it's renderers.
		public static Vector3 GetGameObjectAddPositionForCentering(Transform t) {
				return GetGameObjectAddPositionForCentering(t, GetSummaryBoundsOfAllObjectRenderers(t));
		}
		
		public static Vector3 GetGameObjectAddPositionForCentering(Transform t, Bounds b) {
				// Offset from the combined renderer centre to the pivot. Example: pivot (5,0,0)
				// with centre (6,0,0) gives (-1,0,0).
				return  t.position - b.center;
		}
		
		
		// Instantiates a plane mesh with a small adjustments.
		// Also: uses MarkDynamic() to tell Unity about upcoming changes in vertex pool.
		
		// anchorHotspot - follows the main anchor point of Plane mesh.
		public enum AnchorPoint {
				TopLeft, TopHalf, TopRight,
				RightHalf, 
				BottomRight, BottomHalf, BottomLeft,
				LeftHalf,
				Center,
		}
		
		// segments - vertical/horizontal quantity of faces to render inside a plane. 
		public static Mesh InstantiatePlaneMesh(float width = 1f, float length = 1f, int widthSegments = 1, int lengthSegments = 1, AnchorPoint anchor = AnchorPoint.Center) {
				// Always Horizontal here, so the plane lies in XZ. The Vertical branch is
				// unreachable.
				Orientation orientation = Orientation.Horizontal;
				// At most 254 segments keeps vertices at 255*255 = 65025, under the 16-bit index
				// limit of 65535.
				widthSegments = Mathf.Clamp(widthSegments, 1, 254);
				lengthSegments = Mathf.Clamp(lengthSegments, 1, 254);
				// Calculate specific placement from hotspot/centroid point of a Plane mesh.
				Vector2 planeCentroidDelta;
				switch (anchor) {
				case AnchorPoint.TopLeft:
						// The anchor corner is moved onto the origin. Example: TopLeft on a 2x2
						// plane puts the vertex span x 0..2 and z -2..0.
						planeCentroidDelta = new Vector2(0 - width / 2, 0 + length / 2);
						break;
				case AnchorPoint.TopHalf:
						planeCentroidDelta = new Vector2(0, 0 + length / 2);
						break;
				case AnchorPoint.TopRight:
						planeCentroidDelta = new Vector2(0 + width / 2, 0 + length / 2);
						break;
		
				case AnchorPoint.RightHalf:
						planeCentroidDelta = new Vector2(0 + width / 2, 0);
						break;
		
				case AnchorPoint.BottomRight:
						planeCentroidDelta = new Vector2(0 + width / 2, 0 - length / 2);
						break;
				case AnchorPoint.BottomHalf:
						planeCentroidDelta = new Vector2(0, 0 - length / 2);
						break;
				case AnchorPoint.BottomLeft:
						planeCentroidDelta = new Vector2(0 - width / 2, 0 - length / 2);
						break;
						
				case AnchorPoint.LeftHalf:
						planeCentroidDelta = new Vector2(0 - width / 2, 0);
						break;
						
				case AnchorPoint.Center:
				default:
						planeCentroidDelta = new Vector2(0, 0);
						break;
				}
				
				// Plane instantiation with a mesh specific device usage declaration (MarkDynamic).
				Mesh instantiatedPlane = new Mesh();
				
				instantiatedPlane.name = "Plane";
		
				int numberOfWidthVertices = widthSegments + 1;
				int numberOfLengthVertices = lengthSegments + 1;
				int numberOfTriangles = widthSegments * lengthSegments * 6;
				int numberOfVertices = numberOfWidthVertices * numberOfLengthVertices;
				
				Vector3[] vertices = new Vector3[numberOfVertices];
				Vector2[] uv = new Vector2[numberOfVertices];
				int[] triangles = new int[numberOfTriangles];
				
				int index = 0;
				float w1 = 1.0f / (float)(widthSegments);
				float h1 = 1.0f / (float)lengthSegments;
				float wStep = (float)(width / widthSegments);
				float hStep = (float)(length / lengthSegments);
		
				// Vertices & UV.
				for (float z = 0; z < numberOfLengthVertices; z++ ) {
						for (float x = 0; x < numberOfWidthVertices; x++) {
								if (orientation == Orientation.Horizontal)
									vertices[index] = new Vector3(x * wStep - width / 2 - planeCentroidDelta.x, 0, z * hStep - length / 2 - planeCentroidDelta.y);
								else
									vertices[index] = new Vector3(x * wStep - width / 2 - planeCentroidDelta.x, z * hStep - length / 2 - planeCentroidDelta.y, 0);
								
								uv[index++] = new Vector2(x * w1, z * h1);
						}
				}
		
				// Triangles
				index = 0;
				for (int z = 0; z < lengthSegments; z++) {
						for (int x = 0; x < widthSegments; x++) {
								// Each cell becomes two triangles over its four corners. Rows are
								// numberOfWidthVertices apart.
								triangles[index] = (z * numberOfWidthVertices) + x;
								triangles[index + 1] = ((z + 1) * numberOfWidthVertices) + x;
								triangles[index + 2] = (z * numberOfWidthVertices) + x + 1;
						   
								triangles[index + 3] = ((z + 1) * numberOfWidthVertices) + x;
								triangles[index + 4] = ((z + 1) * numberOfWidthVertices) + x + 1;
								triangles[index + 5] = (z * numberOfWidthVertices) + x + 1;
								index += 6;
						}
				}
				
				// Assign 3D Plane mesh specifications.
				instantiatedPlane.MarkDynamic();
				instantiatedPlane.vertices = vertices;
				instantiatedPlane.uv = uv;
				instantiatedPlane.triangles = triangles;
				instantiatedPlane.RecalculateNormals();
		
				return instantiatedPlane;
		}
		
		// Rotates a given mesh.
		public static void RotateMesh(Mesh m, Quaternion r) {
				Vector3[] vertices = m.vertices;
				Vector3[] result = new Vector3[vertices.Length];
				for (int i = 0; i < vertices.Length; i++) {
						result[i] = r * vertices[i];
				}
				
				m.MarkDynamic();
				m.vertices = result;
				m.RecalculateBounds();
		}
		
		// Keeps a certain view from a camera, for a given transform.
		public static void LookAtCameraWithConstantView(ref Transform t, Camera c) {
				// Faces the object's forward opposite to the camera forward, matching camera roll.
				// This is a billboard parallel to the view plane, not aimed at the camera
				// position.
				t.LookAt(t.position + (c.transform.rotation * Vector3.back), c.transform.rotation * Vector3.up);
		}
		
		
		// Returns a LayerMask by the given LayerName.
		public static int GetLayerCullingMask(string ln) {
				// An unknown name gives NameToLayer -1, and 1 << -1 yields int.MinValue.
				return (1 << LayerMask.NameToLayer(ln));
		}
		
		
		public static bool LastNotEqualCurrent<T>(ref T l, T c) {
				bool ret = false;
				// object.Equals handles nulls and boxed value types. The ref argument is updated
				// only when it differs.
				if (!object.Equals(l, c)) {
						l = c;
						ret = true;
				}
				return ret;
		}
		
		public static float GetResolutionAspect() {
				// Height 0 gives Infinity or NaN.
				return (float)Screen.width/(float)Screen.height;
		}
		
		public static float sgnExtended(float a)
		{
				float ret = 0;
				if (a > 0f) ret = 1;
				if (a < 0f) ret = -1;
				return ret;
		}
		public static List<int> FindAllIndex<T>(List<T> container, System.Predicate<T> match) {
				List<int> ret = new List<int>();
				for (int i = 0; i < container.Count; i++) {
						if (match(container[i]))
								ret.Add(i);
				}
				return ret;
		}
		
		public static Vector3[] GetColliderVertexPositions(GameObject g) {
				Vector3[] vec = new Vector3[8];
		
				Matrix4x4 tm = g.transform.localToWorldMatrix;
				Quaternion backupRotation = g.transform.rotation;
				// Rotation is cleared so collider.bounds gives unrotated extents. The matrix tm
				// was captured before, so the corners still get the real rotation.
				g.transform.rotation = Quaternion.identity;
				
				// bounds are in world units, so centre and extents are taken back to local space
				// for tm to scale once, and the centre's offset from the pivot goes into tm.
				Vector3 cen = g.transform.InverseTransformPoint(g.collider.bounds.center);
				Vector3 ext = g.transform.InverseTransformPoint(g.collider.bounds.max) - cen;
				tm = tm * Matrix4x4.TRS(cen, Quaternion.identity, Vector3.one);
				
				vec[0] = tm.MultiplyPoint3x4(ext);
				vec[1] = tm.MultiplyPoint3x4(new Vector3(-ext.x, ext.y, ext.z));
				vec[2] = tm.MultiplyPoint3x4(new Vector3(ext.x, ext.y, -ext.z));
				vec[3] = tm.MultiplyPoint3x4(new Vector3(-ext.x, ext.y, -ext.z));
				vec[4] = tm.MultiplyPoint3x4(new Vector3(ext.x, -ext.y, ext.z));
				vec[5] = tm.MultiplyPoint3x4(new Vector3(-ext.x, -ext.y, ext.z));
				vec[6] = tm.MultiplyPoint3x4(new Vector3(ext.x, -ext.y, -ext.z));
				vec[7] = tm.MultiplyPoint3x4(-ext);
				g.transform.rotation = backupRotation;
				
				return vec;
		} 
}
