using System;
using Ixrito.CellEngine;
using UnityEngine;
using Xunit;
using static Ixrito.CellEngine.CellBase;

// Drives the scripts through the example's Engine, as the engine does.
public class CellTests {
	static Rigidbody2D Body(CellBase cell) {
		return cell.gameObject.GetComponentInChildren<Rigidbody2D>();
	}
	/// <summary>Makes the calls, runs one frame and returns how far the cell moved up.</summary>
	static float Step(CellBase cell, params Action[] calls) {
		float y = cell.transform.position.y;
		foreach (Action call in calls) {
			call();
		}
		Engine.Frame(cell.gameObject);
		return cell.transform.position.y - y;
	}

	[Fact]
	public void LifeCycle() {
		foreach (var (mode, scale) in new[] {(GRAVITY_MODE.REAL, 0.1f), (GRAVITY_MODE.FAKE, 0f), (GRAVITY_MODE.OFF, 0f)}) {
			CellBase awake = Engine.BuildCell(mode);
			Engine.Frame(awake.gameObject);
			Assert.False(Body(awake).isKinematic);
			Assert.Equal(scale, Body(awake).gravityScale);
		}
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.FAKE);
		cell.WakeOnStart = false;
		Assert.Equal(0f, Step(cell));
		Assert.Equal(0f, Step(cell));
		Assert.True(Body(cell).isKinematic);
		// A push down made while asleep does not fire after waking.
		cell.PushDown();
		cell.WakeUp();
		Assert.True(Body(cell).isKinematic);
		float fall = Step(cell);
		Assert.False(Body(cell).isKinematic);
		Assert.Equal(fall, Step(cell), 4);
		cell.Sleep();
		Engine.Frame(cell.gameObject);
		Assert.True(Body(cell).isKinematic);
	}
}
