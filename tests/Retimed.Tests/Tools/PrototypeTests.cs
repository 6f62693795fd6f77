using System;
using System.Linq;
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

		static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);

		[Fact]
		public void ConvexHullDropsInnerPointsAndTheRectangleEnclosesTheRotatedBox()
		{
			Vector2 center = new Vector2(1, 2);
			Vector2 a = MathUtil.RadRotate(new Vector2(1, 0.5f), 0.5f), b = MathUtil.RadRotate(new Vector2(-1, 0.5f), 0.5f);
			Vector2[] corners = { center + a, center + b, center - a, center - b };
			ConvexHullTest test = new GameObject("Hull").AddComponent<ConvexHullTest>();
			test.Points = corners.Select(c => Point(c.x, c.y)).Append(Point(1.2f, 2.1f)).ToArray();
			Engine.RunFrame(0.02f);
			Engine.DrawGizmos();

			Assert.Equal(4, test.ConvexHull.Length);
			foreach (Vector2 corner in corners)
				Assert.Contains(test.ConvexHull, p => (p - corner).magnitude < 1e-4f);
			Near(center, test.Rectangle.Center);
			Assert.Equal(0.5f, test.Rectangle.Extents.x * test.Rectangle.Extents.y, 4);
			Vector2 corner1 = test.Rectangle.Center + MathUtil.RadRotate(test.Rectangle.Extents, test.Rectangle.Angle);
			Assert.Contains(corners, c => (c - corner1).magnitude < 1e-4f);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void CircleInsideTheColliderTriangleCollidesUntilItReachesAnEdge()
		{
			IntersectLineTriangleTest test = new GameObject("Line").AddComponent<IntersectLineTriangleTest>();
			test.Collider = new GameObject("Triangle").AddComponent<PolygonCollider2D>();
			test.Collider.transform.position = new Vector3(1, 1, 0);
			test.Collider.points = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(0, 4), new Vector2(1, 1) };
			test.Point1 = Point(0, 0);
			test.Point2 = Point(3, 3);
			test.CircleCenter = Point(2, 2);
			test.Radius = 0.5f;
			Engine.RunFrame(0.02f);
			Engine.DrawGizmos();

			Assert.Equal(new[] { new Vector2(1, 1), new Vector2(5, 1), new Vector2(1, 5), new Vector2(2, 2) }, test.ColliderPoints);
			Assert.Equal(3, test.ConvexPoints.Length);
			Assert.DoesNotContain(new Vector2(2, 2), test.ConvexPoints);
			Assert.True(test.Collided);

			test.Radius = 1.2f;
			Engine.RunFrame(0.02f);
			Assert.False(test.Collided);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void RotationTestConvertsAngleDirectionAndRotation()
		{
			RotationTest test = new GameObject("Rotation").AddComponent<RotationTest>();
			test.Angle = 90;
			Engine.RunFrame(0.02f);
			Near(Vector2.up, test.Direction);
			Assert.Equal(90, test.Rotation.eulerAngles.z, 3);
			Assert.Equal(90, test.transform.eulerAngles.z, 3);

			test.input = RotationTest.Input.Direciton;
			test.Direction = new Vector2(-2, 0);
			Engine.RunFrame(0.02f);
			Assert.Equal(180, test.Angle, 3);
			Assert.Equal(180, test.transform.eulerAngles.z, 3);

			test.input = RotationTest.Input.Rotation;
			test.Rotation = Quaternion.Euler(0, 0, 270);
			Engine.RunFrame(0.02f);
			Assert.Equal(270, test.Angle, 3);
			Near(Vector2.down, test.Direction);
		}

		[Fact]
		public void SplitCharacterSplitsEachSubmeshIntoAPieceFlyingAwayFromTheOrigin()
		{
			GameObject character = new GameObject("Character");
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
			Engine.RunFrame(0.02f);
			UnityEngine.Input.PressKey(KeyCode.S);
			Engine.RunFrame(0.02f);

			Assert.Equal(2, character.transform.childCount);
			Vector2[] centers = { new Vector2(-2, 1), new Vector2(2, 0.5f) };
			for (int i = 0; i < 2; i++)
			{
				Transform piece = character.transform.GetChild(i);
				Assert.Equal("SubMesh " + i, piece.name);
				Near(centers[i], piece.position);
				Mesh submesh = piece.GetComponent<MeshFilter>().mesh;
				Assert.Equal(4, submesh.vertexCount);
				Near(Vector2.zero, submesh.bounds.center);
				Assert.Same(materials[i], piece.GetComponent<MeshRenderer>().sharedMaterial);
				Assert.Equal(4, piece.GetComponent<PolygonCollider2D>().points.Length);
				Vector2 velocity = piece.GetComponent<Rigidbody2D>().velocity;
				Assert.True(Vector2.Dot(velocity, centers[i] - new Vector2(0, 1)) > 0);
			}
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
