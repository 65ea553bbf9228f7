using Ixrito.CellEngine;
using UnityEngine;
using Xunit;

// Drives the scripts through the example's Engine, as the engine does.
public class CellTests {
	static Rigidbody2D Body(CellBase cell) {
		return cell.gameObject.GetComponentInChildren<Rigidbody2D>();
	}

	[Fact]
	public void LifeCycle() {
		foreach (var (mode, scale) in new[] {(CellBase.GRAVITY_MODE.REAL, 0.1f), (CellBase.GRAVITY_MODE.FAKE, 0f), (CellBase.GRAVITY_MODE.OFF, 0f)}) {
			CellBase awake = Engine.BuildCell(mode);
			Engine.Frame(awake.gameObject);
			Assert.False(Body(awake).isKinematic);
			Assert.Equal(scale, Body(awake).gravityScale);
		}
		CellBase cell = Engine.BuildCell(CellBase.GRAVITY_MODE.FAKE);
		cell.WakeOnStart = false;
		Engine.Frame(cell.gameObject);
		Engine.Frame(cell.gameObject);
		Assert.True(Body(cell).isKinematic);
		Assert.Equal(0f, cell.transform.position.y);
		cell.WakeUp();
		Engine.Frame(cell.gameObject);
		Assert.False(Body(cell).isKinematic);
		cell.Sleep();
		Engine.Frame(cell.gameObject);
		Assert.True(Body(cell).isKinematic);
	}
}
