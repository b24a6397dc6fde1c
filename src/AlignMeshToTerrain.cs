/*
 * Bends a copy of the mesh onto the ground: each vertex is taken to world space, snapped by
 * MapUtils.LandAtPosition, and brought back to local space.
 */
using UnityEngine;
using UnityEngine.AI;

public class AlignMeshToTerrain : MonoBehaviour {
	
	[SerializeField] private MeshFilter meshFilter;
	
	void Start() {
		Mesh mesh = meshFilter.mesh;
		Mesh newMesh = new Mesh();
		newMesh.name = "SOMETHING";
		newMesh.vertices = mesh.vertices;
		newMesh.triangles = mesh.triangles;
		newMesh.normals = mesh.normals;
		newMesh.uv = mesh.uv;

		int vertexCount = mesh.vertices.Length;
		var newVertexPositions = new Vector3[vertexCount];
		for (int i = 0; i < vertexCount; i++) {
			// A 0.05 local-z offset is added to each snapped vertex.
			newVertexPositions[i] = transform.InverseTransformPoint(MapUtils.LandAtPosition(transform.TransformPoint(mesh.vertices[i]))) + new Vector3(0, 0, 0.05f);
		}

		newMesh.vertices = newVertexPositions;
		
		meshFilter.mesh = newMesh;
	}
}
