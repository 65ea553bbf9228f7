using System.Reflection;
using Ixrito.CellEngine;
using UnityEngine;
using Xunit;

public class CellTests {
	// Sets a serialized field as the engine's scene loading does.
	static void Set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
	static CellBase Cell(CellBase.GRAVITY_MODE mode) {
		GameObject cell = new GameObject("Cell");
		CellBase cellBase = cell.AddComponent<CellBase>();
		Set(cellBase, "_body", cell.AddComponent<Rigidbody2D>());
		Set(cellBase, "_gravityMode", mode);
		cell.SendMessage("Start");
		return cellBase;
	}
	static void Frame(CellBase cell) {
		cell.gameObject.SendMessage("Update");
		cell.gameObject.SendMessage("FixedUpdate");
	}

	static Rigidbody2D Body(CellBase cell) {
		return cell.gameObject.GetComponentInChildren<Rigidbody2D>();
	}

	[Fact]
	public void LifeCycle() {
		foreach (var (mode, scale) in new[] {(CellBase.GRAVITY_MODE.REAL, 0.1f), (CellBase.GRAVITY_MODE.FAKE, 0f), (CellBase.GRAVITY_MODE.OFF, 0f)}) {
			CellBase awake = Cell(mode);
			Frame(awake);
			Rigidbody2D body = Body(awake);
			Assert.False(body.isKinematic);
			Assert.Equal(scale, body.gravityScale);
		}
		CellBase cell = Cell(CellBase.GRAVITY_MODE.FAKE);
		cell.WakeOnStart = false;
		Frame(cell);
		Frame(cell);
		Assert.True(Body(cell).isKinematic);
		Assert.Equal(0f, cell.transform.position.y);
		cell.WakeUp();
		Frame(cell);
		Assert.False(Body(cell).isKinematic);
		cell.Sleep();
		Frame(cell);
		Assert.True(Body(cell).isKinematic);
	}
}
