/*
 * Checks the game's effect and motion components by running scenes in the Play harness and then
 * reading state back through static instances and Engine.Live. The harness takes scripted commands
 * such as wait with seconds and drag with a list of grid cells. Handlers added to static events
 * are removed in finally blocks, because static events outlive a test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentsTests {
	[Fact]
	public void EffectsFadeFlashPulseAndBurst() {
		Play play = new Play("MainMenu");
		play.Do("wait 1.1");
		Assert.Null(GameObject.Find("ScreenFader"));
		play = new Play("Game");
		Assert.Equal(1, Veil.Instance.renderer.material.color.a);
		int column = -1;
		OverMind.ActivateColumn record = c => column = c;
		OverMind.onActivateColumn += record;
		try {
			// The drag smashes along row 2. The handler keeps the last activated column, which is
			// later used to find the rhombus.
			play.Do("wait 4", "drag 2,2 3,2 4,2", "wait 0.6");
		} finally {
			OverMind.onActivateColumn -= record;
		}
		Assert.Equal(0, Veil.Instance.renderer.material.color.a);
		Assert.Contains(Engine.Live(), g => g.name == "enemyDestroyed" && g.GetComponent<ParticleSystem>().isPlaying && g.transform.position == Play.Cell(4, 2));
		Assert.True(Play.Find<HighlightBg>().GetComponent<MeshFilter>().mesh.colors[0].a > 0);
		// A rhombus is expected half a unit right of the recorded column's index.
		Assert.Contains(Engine.Live(), g => g.name == "rhombus" && g.transform.position.x == column + 0.5f);
	}

	[Fact]
	public void ShakeJittersWithinItsBoundsThenReturnsToThePivot() {
		Play play = new Play("Loading");
		ShakeObjectComponent shake = new GameObject("probe").AddComponent<ShakeObjectComponent>();
		Vector3 pivot = new Vector3(1, 1, 0);
		shake.transform.position = pivot;
		shake.Shake(new[] { 0.2f, 0.1f, 0.3f });
		Vector3 offset = shake.transform.position - pivot;
		Assert.NotEqual(Vector3.zero, offset);
		Assert.InRange(Mathf.Abs(offset.x), 0, 0.2f);
		Assert.InRange(Mathf.Abs(offset.y), 0, 0.1f);
		// This larger shake starts while the first is running, from an offset position. After 0.35
		// s the object must still sit exactly on the first pivot.
		shake.Shake(new[] { 5f, 5f, 5f });
		play.Do("wait 0.35");
		Assert.Equal(pivot, shake.transform.position);
	}

	[Fact]
	public void FlyFollowsItsPathToTheLastPoint() {
		Play play = new Play("Loading");
		FlyObjectComponent fly = new GameObject("probe").AddComponent<FlyObjectComponent>();
		fly.length = 0.3f;
		Vector3[] path = { Vector3.zero, Vector3.right, new Vector3(2, 1, 0), new Vector3(3, 0, 0) };
		fly.Fly(path);
		Assert.Equal(path[0], fly.transform.position);
		// After the full 0.3 s flight plus margin, the object is expected on the first path's last
		// point. So this second Fly call must not take over the running flight.
		fly.Fly(new[] { Vector3.one, Vector3.one });
		play.Do("wait 0.15");
		Assert.InRange(fly.transform.position.x, 0.5f, 2.5f);
		play.Do("wait 0.2");
		Assert.Equal(path[3], fly.transform.position);
	}

	[Fact]
	public void FreeTweeningStartsAndEndsOnItsKeys() {
		float[] values = { 1, 4, 2 };
		// With three keys, t = 0 gives the first key, t = 1 the last and t = 0.5 exactly the
		// middle key, 4.
		Assert.Equal(1, FreeTweening.Interpolate(values, 0));
		Assert.Equal(2, FreeTweening.Interpolate(values, 1));
		Assert.Equal(4, FreeTweening.Interpolate(values, 0.5f));
		Vector3[] points = { Vector3.zero, Vector3.up, Vector3.one };
		// Called with t = 2, the vector overload is expected to give the last point.
		Assert.Equal(Vector3.one, FreeTweening.Interpolate(points, 2));
		Assert.Equal(Vector3.one, FreeTweening.PointThroughQuadraticBezier(Vector3.zero, Vector3.up, Vector3.one, 1));
		Assert.Equal(Vector3.zero, FreeTweening.PointThroughCubicBezier(Vector3.zero, Vector3.up, Vector3.right, Vector3.one, 0));
	}

	[Fact]
	public void ForcedEnergyLimitsTheRoute() {
		Play play = new Play("Game");
		Player.Instance.SetForcedEnergy(3);
		play.Do("wait 4", "drag 2,2 2,1 2,0 1,0", "wait 1");
		// With forced energy 3, the ship is expected to stop at 2,0, short of 1,0, the last cell
		// of the drag.
		Assert.Equal(Play.Cell(2, 0), Player.Instance.transform.position);
	}
}
