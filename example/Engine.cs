// The engine's part, which Unity does in a game: builds a shape prefab and a cell as a scene would,
// then runs frames, calling the cell's controls and delivering a trigger contact to its shape.
using System;
using System.Reflection;
using Ixrito.CellEngine;
using UnityEngine;

public static class Engine {
	public const string ShapePath = "Shapes/Cell";

	/// <summary>Sets a serialized field, as the engine's scene loading does.</summary>
	public static void Set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
	/// <summary>Stores a shape prefab (collider, renderer, skin with two blank materials) in Resources.</summary>
	public static GameObject BuildShapePrefab() {
		GameObject prefab = new GameObject("Shape");
		prefab.AddComponent<CellCollider>();
		CellSkin skin = prefab.AddComponent<CellSkin>();
		Set(skin, "_renderer", prefab.AddComponent<Renderer>());
		Set(skin, "_skins", new Material[] {new Material {name = "Blank0"}, new Material {name = "Blank1"}});
		Resources.Assets[ShapePath] = prefab;
		return prefab;
	}
	/// <summary>A cell with its body and a shape to load from ShapePath, started.</summary>
	public static CellBase BuildCell(CellBase.GRAVITY_MODE mode) {
		GameObject cell = new GameObject("Cell");
		CellBase cellBase = cell.AddComponent<CellBase>();
		Set(cellBase, "_body", cell.AddComponent<Rigidbody2D>());
		Set(cellBase, "_gravityMode", mode);
		cell.AddComponent<CellShape>().PrefabString = ShapePath;
		cell.SendMessage("Start");
		return cellBase;
	}
	public static void Frame(GameObject cell) {
		cell.SendMessage("Update");
		cell.SendMessage("FixedUpdate");
	}

	static void Main(string[] args) {
		CellBase.GRAVITY_MODE mode = CellBase.GRAVITY_MODE.FAKE;
		if (args.Length > 0) {
			mode = (CellBase.GRAVITY_MODE)Enum.Parse(typeof(CellBase.GRAVITY_MODE), args[0], true);
		}
		BuildShapePrefab();
		CellBase cell = BuildCell(mode);
		Rigidbody2D body = cell.gameObject.GetComponentInChildren<Rigidbody2D>();
		CellShape shape = cell.gameObject.GetComponentInChildren<CellShape>();
		shape.CellEnter += other => Console.Write(" | CellEnter " + other.name);
		shape.CellStay += other => Console.Write(" | CellStay " + other.name);
		shape.SetShape(false, 1);
		Console.WriteLine("mode " + mode + ", skin " + shape.ShapeObject.GetComponentInChildren<Renderer>().sharedMaterial.name);

		Collider wall = new GameObject("Wall").AddComponent<Collider>();
		Action[] calls = {null, null, cell.PushUp, null, cell.StopPushingUp, null, cell.PushDown, null, cell.StopPushingDown, null, cell.Sleep, null, cell.WakeUp, null};
		for (int frame = 0; frame < calls.Length; frame++) {
			if (calls[frame] != null) {
				calls[frame]();
			}
			Frame(cell.gameObject);
			Console.Write(string.Format("frame {0,2} {1,-15} position ({2:F3}, {3:F3}) velocity ({4:F3}, {5:F3}) {6}", frame,
				calls[frame] == null ? "" : calls[frame].Method.Name, body.position.x, body.position.y, body.velocity.x, body.velocity.y,
				body.isKinematic ? "asleep" : "awake"));
			if (frame == 3) {
				shape.ShapeObject.SendMessage("OnTriggerEnter", wall);
				shape.ShapeObject.SendMessage("OnTriggerStay", wall);
			}
			Console.WriteLine();
		}
	}
}
