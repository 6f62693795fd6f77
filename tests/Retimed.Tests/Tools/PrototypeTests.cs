/*
 * Tests SplitCharacter, which on the S key is expected to turn each submesh into its own child
 * piece. The test builds an eight-vertex mesh holding two quads as separate submeshes with two
 * materials and sets a force origin at (0,1). It runs one frame, presses S and runs another. It
 * then checks each piece's name, position, recentred four-vertex mesh, material, collider and
 * velocity pointing away from the origin.
 */
using System;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class PrototypeTests : IDisposable
	{
		public PrototypeTests() => Engine.Reset();

		public void Dispose() => Engine.Reset();

		static Transform Point(float x, float y)
		{
			Transform t = new GameObject("Point").transform;
			t.position = new Vector3(x, y, 0);
			return t;
		}

		/// <summary>
		/// Uses a tolerance of 1e-4 in 2D; a Vector3 position passed here converts to Vector2 and
		/// drops z.
		/// </summary>
		static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);

		[Fact]
		public void SplitCharacterSplitsEachSubmeshIntoAPieceFlyingAwayFromTheOrigin()
		{
			GameObject character = new GameObject("Character");
			// Submesh 0 is the quad from (-3,0) to (-1,2), centre (-2,1). Submesh 1 spans (1,0) to
			// (3,1), centre (2,0.5). These are the centres expected below.
			Mesh mesh = new Mesh { vertices = new[] { new Vector3(-3, 0), new Vector3(-1, 0), new Vector3(-1, 2), new Vector3(-3, 2), new Vector3(1, 0), new Vector3(3, 0), new Vector3(3, 1), new Vector3(1, 1) } };
			mesh.subMeshCount = 2;
			mesh.SetTriangles(new[] { 0, 2, 1, 0, 3, 2 }, 0);
			mesh.SetTriangles(new[] { 4, 6, 5, 4, 7, 6 }, 1);
			character.AddComponent<MeshFilter>().mesh = mesh;
			Material[] materials = { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
			character.AddComponent<MeshRenderer>().sharedMaterials = materials;
			SplitCharacter split = character.AddComponent<SplitCharacter>();
			split.ForceOrigin = Point(0, 1);
			split.force = 50;
			split.MinCollisionPoints = 3;
			// The first frame runs with no key down; the S press is only seen on the second frame.
			Engine.RunFrame(0.02f);
			UnityEngine.Input.PressKey(KeyCode.S);
			Engine.RunFrame(0.02f);

			Assert.Equal(2, character.transform.childCount);
			Vector2[] centers = { new Vector2(-2, 1), new Vector2(2, 0.5f) };
			for (int i = 0; i < 2; i++)
			{
				Transform piece = character.transform.GetChild(i);
				Assert.Equal("SubMesh " + i, piece.name);
				// The piece transform carries the world centre, while its own mesh is recentred so
				// its bounds centre is at the local origin.
				Near(centers[i], piece.position);
				Mesh submesh = piece.GetComponent<MeshFilter>().mesh;
				Assert.Equal(4, submesh.vertexCount);
				Near(Vector2.zero, submesh.bounds.center);
				Assert.Same(materials[i], piece.GetComponent<MeshRenderer>().sharedMaterial);
				Assert.Equal(4, piece.GetComponent<PolygonCollider2D>().points.Length);
				Vector2 velocity = piece.GetComponent<Rigidbody2D>().velocity;
				// Positive dot product with centre minus origin: (-2,0) for piece 0 and (2,-0.5)
				// for piece 1.
				Assert.True(Vector2.Dot(velocity, centers[i] - new Vector2(0, 1)) > 0);
			}
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
