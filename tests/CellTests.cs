/*
 * Drives each cell script through Engine's stub scene and turns its motion into numbers that can
 * be checked. BuildCell has already sent Start, so each test then sets properties or makes calls
 * before it steps. Step records the cell's height, makes the control calls, runs one Update and
 * FixedUpdate pass, and returns the change in height. With the stub's fixed step of 0.02, a speed
 * of s shows as a change of s × 0.02 per frame. Shape tests first store the prefab under
 * ShapePath, because the cell loads its shape from there.
 */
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
		// The height is read before the calls, so the result covers only this frame's movement.
		float y = cell.transform.position.y;
		foreach (Action call in calls) {
			call();
		}
		Engine.Frame(cell.gameObject);
		return cell.transform.position.y - y;
	}

	[Fact]
	public void LifeCycle() {
		// REAL mode is expected to keep a gravity scale of 0.1, and FAKE and OFF a scale of 0.
		foreach (var (mode, scale) in new[] {(GRAVITY_MODE.REAL, 0.1f), (GRAVITY_MODE.FAKE, 0f), (GRAVITY_MODE.OFF, 0f)}) {
			CellBase awake = Engine.BuildCell(mode);
			Engine.Frame(awake.gameObject);
			Assert.False(Body(awake).isKinematic);
			Assert.Equal(scale, Body(awake).gravityScale);
		}
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.FAKE);
		// Start has already been sent, yet the steps below still expect a kinematic body that does
		// not move.
		cell.WakeOnStart = false;
		Assert.Equal(0f, Step(cell));
		Assert.Equal(0f, Step(cell));
		Assert.True(Body(cell).isKinematic);
		// A push down made while asleep does not fire after waking.
		cell.PushDown();
		cell.WakeUp();
		// WakeUp alone leaves the body kinematic; it turns non-kinematic only once the next frame
		// runs.
		Assert.True(Body(cell).isKinematic);
		float fall = Step(cell);
		Assert.False(Body(cell).isKinematic);
		Assert.Equal(fall, Step(cell), 4);
		// A WakeUp made while awake does not undo a later Sleep.
		Step(cell, cell.WakeUp);
		Step(cell, cell.Sleep);
		Assert.True(Body(cell).isKinematic);
		Assert.Equal(0f, Step(cell));
		Assert.True(Body(cell).isKinematic);
	}

	[Fact]
	public void FakeModeMovesBySpeed() {
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.FAKE);
		cell.SetFallProperties(1, 1, 5000);
		cell.SetRiseProperties(2, 2, 5000);
		cell.SetDropProperties(4, 4, 5000);
		Assert.Equal(-0.02f, Step(cell), 4);
		// The expected -0.1 is the fall speed 1 plus the drop speed 4, times 0.02.
		Assert.Equal(-0.1f, Step(cell, cell.PushDown), 4);
		Assert.Equal(-0.02f, Step(cell, cell.StopPushingDown), 4);
		// The expected 0.04 is the rise speed 2 times 0.02, with no fall added.
		Assert.Equal(0.04f, Step(cell, cell.PushUp), 4);
		Assert.Equal(-0.02f, Step(cell, cell.StopPushingUp), 4);
		// A push up beats a push down made in the same frame.
		Assert.Equal(0.04f, Step(cell, cell.PushUp, cell.PushDown), 4);
	}

	[Fact]
	public void OffModeStillUntilPushed() {
		foreach (bool immediate in new[] {false, true}) {
			CellBase cell = Engine.BuildCell(GRAVITY_MODE.OFF);
			cell.ImmediateControl = immediate;
			cell.SetRiseProperties(2, 2, 5000);
			cell.SetDropProperties(4, 4, 5000);
			Assert.Equal(0f, Step(cell));
			// In OFF mode no fall is added, so a push up gives 2 × 0.02 and a push down gives -(4
			// × 0.02), whether or not control is immediate.
			Assert.Equal(0.04f, Step(cell, cell.PushUp), 4);
			Assert.Equal(-0.08f, Step(cell, cell.PushDown), 4);
		}
		CellBase shifted = Engine.BuildCell(GRAVITY_MODE.OFF);
		shifted.Offset = new Vector2(0.5f, 0);
		Step(shifted);
		Step(shifted);
		// Two frames with an x offset of 0.5 leave the cell at x = 1.
		Assert.Equal(1f, shifted.transform.position.x, 4);
	}

	[Fact]
	public void RealModePushesWithForces() {
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.REAL);
		Assert.Equal(0f, Step(cell));
		Step(cell, cell.PushUp);
		// The stub's AddForce adds force × 0.02 / mass, so a push-up force of 4 on a body of mass
		// 1 gives 0.08.
		Assert.Equal(4 * 0.02f, Body(cell).velocity.y, 4);
		Step(cell, cell.PushDown);
		Assert.Equal(4 * 0.02f - 0.2f * 0.02f, Body(cell).velocity.y, 4);
	}

	[Fact]
	public void SpeedsFromMass() {
		// The default mass is 100: below the min mass the speed falls linearly from max, at it the speed is min.
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.FAKE);
		cell.SetRiseProperties(0.1f, 3, 5000);
		// The expected value is the maximum of 3, less 100/4999 of the 2.9 gap between the maximum
		// and the minimum.
		Assert.Equal(3 - 100f / 4999 * 2.9f, cell.RiseSpeed, 4);
		cell.SetRiseProperties(0.5f, 3, 100);
		Assert.Equal(0.5f, cell.RiseSpeed, 4);
		cell.SetFallProperties(0.1f, 3, 5000);
		Assert.Equal(-(3 - 100f / 4999 * 2.9f) * 0.02f, Step(cell), 4);
		cell.SetFallProperties(0.5f, 3, 100);
		Assert.Equal(-0.01f, Step(cell), 4);
	}

	[Fact]
	public void PhysicsTuning() {
		CellBase real = Engine.BuildCell(GRAVITY_MODE.REAL);
		real.SetDrag(2);
		Assert.Equal(2f, Body(real).drag);
		real.SetPushUpForce(10);
		Step(real);
		Step(real, real.PushUp);
		Assert.Equal(10 * 0.02f, Body(real).velocity.y, 4);
		CellBase fake = Engine.BuildCell(GRAVITY_MODE.FAKE);
		Body(fake).drag = 5;
		fake.SetDrag(2);
		// In FAKE mode the drag is expected to become 0, even though 2 was asked for.
		Assert.Equal(0f, Body(fake).drag);
	}

	[Fact]
	public void SetShapeReplacesAndDisables() {
		GameObject prefab = Engine.BuildShapePrefab();
		CellBase cell = Engine.BuildCell(GRAVITY_MODE.FAKE);
		cell.transform.localScale = new Vector3(2, 2, 1);
		CellShape shape = cell.gameObject.GetComponentInChildren<CellShape>();
		shape.SetShape(false, 1);
		GameObject first = shape.ShapeObject;
		Assert.Same(cell.transform, first.transform.parent);
		Assert.Equal("Blank1", first.GetComponentInChildren<Renderer>().sharedMaterial.name);
		// The prefab's renderer keeps a null material, so the skin was set only on the
		// instantiated copy.
		Assert.Null(prefab.GetComponentInChildren<Renderer>().sharedMaterial);
		Assert.Equal(2f, cell.transform.localScale.x);
		int entered = 0;
		shape.CellEnter += other => entered++;
		shape.SetShape(false, 0);
		// Replacing the shape destroys the old object, and trigger messages to that object no
		// longer reach CellEnter.
		Assert.False(first);
		first.SendMessage("OnTriggerEnter", new GameObject("Wall").AddComponent<Collider>());
		Assert.Equal(0, entered);
		shape.DisableShape(true);
		Assert.False(shape.ShapeObject.activeSelf);
		shape.DisableShape(false);
		Assert.True(shape.ShapeObject.activeSelf);
	}

	[Fact]
	public void ContactsReachCellShape() {
		GameObject prefab = Engine.BuildShapePrefab();
		CellShape shape = Engine.BuildCell(GRAVITY_MODE.FAKE).gameObject.GetComponentInChildren<CellShape>();
		shape.SetShape(false, 0);
		Collider wall = new GameObject("Wall").AddComponent<Collider>();
		// With no subscriber nothing is called.
		prefab.SendMessage("OnTriggerEnter", wall);
		prefab.SendMessage("OnTriggerStay", wall);
		shape.ShapeObject.SendMessage("OnTriggerStay", wall);
		GameObject entered = null, stayed = null;
		shape.CellEnter += other => entered = other;
		shape.CellStay += other => stayed = other;
		shape.ShapeObject.SendMessage("OnTriggerEnter", wall);
		Assert.Same(wall.gameObject, entered);
		// OnTriggerEnter is expected to raise CellEnter only, not CellStay.
		Assert.Null(stayed);
		shape.ShapeObject.SendMessage("OnTriggerStay", wall);
		Assert.Same(wall.gameObject, stayed);
	}

	[Fact]
	public void SkinOnlyInRange() {
		GameObject prefab = Engine.BuildShapePrefab();
		CellSkin skin = prefab.GetComponentInChildren<CellSkin>();
		skin.SetSkin(0);
		// With two materials, indexes 2 and -1 are out of range, so the renderer keeps Blank0.
		skin.SetSkin(2);
		skin.SetSkin(-1);
		Assert.Equal("Blank0", prefab.GetComponentInChildren<Renderer>().sharedMaterial.name);
	}
}
