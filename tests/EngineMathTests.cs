using UnityEngine;
using Xunit;

/// <summary>
/// The engine stand-in's rotation and camera maths, which the game's aiming, cameras and culling rest on.
/// </summary>
[Collection("Engine")]
public class EngineMathTests
{
	private const float k_Tolerance = 1e-3f;

	private static void AssertClose(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < k_Tolerance, "expected " + expected + " but was " + actual);
	}

	[Fact]
	public void EulerTurnsAboutZThenXThenYAndReadsBackIn0To360()
	{
		Quaternion q = Quaternion.Euler(30f, 45f, 60f);
		Quaternion composed = Quaternion.AngleAxis(45f, Vector3.up) * Quaternion.AngleAxis(30f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.forward);

		Assert.True(q == composed);
		AssertClose(new Vector3(30f, 45f, 60f), q.eulerAngles);
		AssertClose(new Vector3(350f, 10f, 270f), Quaternion.Euler(-10f, 370f, -90f).eulerAngles);
		// Left-handed with y up: a quarter turn about y takes forward to right, about x takes it down.
		AssertClose(Vector3.right, Quaternion.Euler(0f, 90f, 0f) * Vector3.forward);
		AssertClose(Vector3.down, Quaternion.Euler(90f, 0f, 0f) * Vector3.forward);
	}

	[Fact]
	public void LookRotationPointsForwardAlongTheDirectionAndKeepsUpUpwards()
	{
		Vector3 direction = new Vector3(1f, 0f, 1f);
		Quaternion q = Quaternion.LookRotation(direction);

		AssertClose(direction.normalized, q * Vector3.forward);
		AssertClose(Vector3.up, q * Vector3.up);
		AssertClose(new Vector3(0f, 45f, 0f), q.eulerAngles);
		Assert.True(Quaternion.LookRotation(Vector3.zero) == Quaternion.identity);
	}

	[Fact]
	public void CameraProjectsWorldPointsToTheScreenAndBack()
	{
		EngineLoop.Reset();
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 10f, -10f);
		cam.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		Vector3 target = new Vector3(1f, 0f, 2f);

		Vector3 screen = cam.WorldToScreenPoint(target);

		// Right of and above the centre of the 1920x1080 screen, 15.56 units in front.
		Assert.True(screen.x > Screen.width / 2f && screen.y > Screen.height / 2f);
		Assert.Equal(15.556f, screen.z, 2);
		AssertClose(new Vector3(Screen.width / 2f, Screen.height / 2f, 5f), cam.WorldToScreenPoint(cam.transform.position + cam.transform.forward * 5f));
		AssertClose(target, cam.ScreenToWorldPoint(screen));
		AssertClose((target - cam.transform.position).normalized, cam.ScreenPointToRay(screen).direction);
	}

	[Fact]
	public void FrustumPlanesKeepWhatTheCameraSeesAndCullWhatIsBehindIt()
	{
		EngineLoop.Reset();
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 10f, -10f);
		cam.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

		Assert.Equal(6, planes.Length);
		Assert.True(GeometryUtility.TestPlanesAABB(planes, new Bounds(new Vector3(1f, 0f, 2f), Vector3.one)));
		Assert.False(GeometryUtility.TestPlanesAABB(planes, new Bounds(new Vector3(0f, 20f, -30f), Vector3.one)));
		Assert.All(planes, p => Assert.True(p.GetSide(new Vector3(1f, 0f, 2f))));
	}
}
