// Helpers for the scene builders: objects, cameras, labels and sprites with blank placeholder art.
using System;
using UnityEngine;

public static class SceneKit
{
	/// <summary>A new object under the parent, with the components added in order.</summary>
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static GameObject Obj(string name, Transform parent, Vector3 localPosition, params Type[] components)
	{
		GameObject go = Obj(name, parent, components);
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>A blank placeholder sprite of the given size in pixels.</summary>
	public static Sprite Blank(string name, float width = 100, float height = 100)
	{
		return new Sprite { name = name, rect = new Rect(0, 0, width, height) };
	}

	/// <summary>Blank sprites named name0..name(count-1).</summary>
	public static Sprite[] Frames(string name, int count, float width = 100, float height = 100)
	{
		Sprite[] frames = new Sprite[count];
		for (int i = 0; i < count; i++) frames[i] = Blank(name + i, width, height);
		return frames;
	}

	public static SpriteRenderer Sprite(GameObject go, float width = 100, float height = 100)
	{
		SpriteRenderer r = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
		r.sprite = Blank(go.name, width, height);
		return r;
	}

	/// <summary>A TextMesh Pro label with its renderer.</summary>
	public static TMPro.TextMeshPro Label(string name, Transform parent, string text = "")
	{
		GameObject go = Obj(name, parent, typeof(MeshRenderer));
		TMPro.TextMeshPro t = go.AddComponent<TMPro.TextMeshPro>();
		t.text = text;
		go.layer = parent != null ? parent.gameObject.layer : 0;
		return t;
	}

	/// <summary>A box collider of the given size on the object.</summary>
	public static BoxCollider2D Box(GameObject go, float width, float height)
	{
		BoxCollider2D b = go.AddComponent<BoxCollider2D>();
		b.size = new Vector2(width, height);
		return b;
	}

	/// <summary>A rectangular polygon collider of the given size on the object.</summary>
	public static PolygonCollider2D Polygon(GameObject go, float width, float height)
	{
		PolygonCollider2D p = go.AddComponent<PolygonCollider2D>();
		float x = width / 2, y = height / 2;
		p.points = new Vector2[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		return p;
	}

	/// <summary>An orthographic camera; the GUI camera counts in pixels (size = half the screen height).</summary>
	public static Camera Camera(string name, string tag, float orthographicSize, float depth)
	{
		GameObject go = Obj(name, null);
		go.tag = tag;
		go.transform.position = new Vector3(0, 0, -10);
		Camera c = go.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = orthographicSize;
		c.depth = depth;
		return c;
	}

	/// <summary>Sets the layer of the object and all its children.</summary>
	public static void Layer(GameObject go, string layer)
	{
		go.layer = LayerMask.NameToLayer(layer);
		foreach (Transform t in go.transform) Layer(t.gameObject, layer);
	}
}
