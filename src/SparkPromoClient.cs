/*
 * Wraps a single static SparkPromo bridge client. Initialize must succeed before the create,
 * update and property members do anything; while no client exists they return null or do nothing.
 * UpdateInput turns mouse and touch input into pointer events in the UI's coordinate space, and
 * Render brackets a UI's drawing with BeginScene and EndScene. The nested Internals is the
 * renderer the bridge calls back into: it owns three blend materials, makes textures behind
 * GCHandle pointers and draws with immediate-mode GL. Input, the projection and the Width/Height
 * properties all use one letterboxed view, centred vertically.
 */
using System;
using System.Collections.Generic;
using SparkPromo.Bridge;
using SparkPromo.Bridge.API;
using IO = System.IO;
using UnityEngine;
using System.Runtime.InteropServices;

public class SparkPromoClient
{
	#region Static
	private static SparkPromo.Bridge.API.Internal.IClient s_Client = null;
	private static Internals s_Internals = null;
	/// <summary>
	/// Maps each UI, held weakly so a dropped UI can be collected, to the id of the finger it
	/// tracks, or to -1 when none is down.
	/// </summary>
	private static Dictionary<WeakReference, int> s_UITouches = new Dictionary<WeakReference, int>();

	public static bool Initialize(string gameId) {
		// A second call throws rather than replacing the live client.
		if (s_Client != null) {
			throw new InvalidOperationException("SparkPromo client is already initialized.");
		}
		s_Internals = new Internals();
		s_Client = SparkPromoBridge.Instance.Client;
		// Data and cache live under a SparkPromo folder in persistent storage; bundled assets come
		// from StreamingAssets.
		string storageRoot = IO.Path.Combine(Application.persistentDataPath, "SparkPromo");
		string dataDirectory = IO.Path.Combine(storageRoot, "data");
		string cacheDirectory = IO.Path.Combine(storageRoot, "cache");
		string assetsDirectory = Application.streamingAssetsPath;

		try {
			string langID = GetCurrentLangID();
			// On a false result or an exception, the client and renderer are disposed and s_Client
			// is cleared. IsInitialized then stays false, and a later Initialize call does not
			// throw.
			if (!s_Client.Initialize(s_Internals, gameId, langID, dataDirectory, cacheDirectory, assetsDirectory)) {
				s_Client.Dispose();
				s_Client = null;
				s_Internals.Dispose();
				return false;
			}
		}
		catch (Exception) {
			s_Client.Dispose();
			s_Client = null;
			s_Internals.Dispose();
			return false;
		}
		return true;
	}
	private static string GetCurrentLangID(){		
		string langID = string.Empty;
		SystemLanguage lang = Singleton<LangManager>.Instance.Language;
		// Languages without a case, such as Dutch, fall back to "en".
		switch (lang) {
		case SystemLanguage.English:langID = "en";break;
		case SystemLanguage.German:langID = "de";break;
		case SystemLanguage.French:langID = "fr";break;
		case SystemLanguage.Italian:langID = "it";break;
		case SystemLanguage.Spanish:langID = "es";break;
		case SystemLanguage.Portuguese:langID = "pt";break;
		case SystemLanguage.Russian:langID = "ru";break;
		case SystemLanguage.Japanese:langID = "ja";break;
		case SystemLanguage.Chinese:langID = "zh";break;
		case SystemLanguage.Polish:langID = "pl";break;
		case SystemLanguage.Korean:langID = "ko";break;
		default:langID = "en";break;
		}
		return langID;
	}
	public static void Dispose() {
		if (s_Client != null) {
			s_Client.Dispose();
			s_Client = null;
			s_Internals.Dispose();
		}
		// Cleared even when no client exists.
		s_Internals = null;
	}

	public static IUI CreateDashboard() {
		if (s_Client != null) {
			return s_Client.CreateDashboard();
		}
		return null;
	}

	public static IUI CreateMoreGames() {
		if (s_Client != null) {
			return s_Client.CreateMoreGames();
		}
		return null;
	}
	public static void Pause() {
		if (s_Client != null) {
			s_Client.Pause();
		}
	}

	public static void Resume() {
		if (s_Client != null) {
			s_Client.Resume();
		}
	}

	public static void Update() {
		if (s_Client != null) {
			s_Client.Update();
		}
	}

	public static ISubscription Newsletter {
		get { return (s_Client != null) ? s_Client.Newsletter : null; }
	}

	public static ISubscription TellAFriend {
		get { return (s_Client != null) ? s_Client.TellAFriend : null; }
	}

	public static IRating Rating {
		get { return (s_Client != null) ? s_Client.Rating : null; }
	}

	public static IReporting Reporting {
		get { return (s_Client != null) ? s_Client.Reporting : null; }
	}

	public static IStore Store {
		get { return (s_Client != null) ? s_Client.Store : null; }
	}

	public static IStoreInfo StoreInfo {
		get { return (s_Client != null) ? s_Client.StoreInfo : null; }
	}

	public static bool IsInitialized {
		get { return s_Client != null; }
	}
	public static void UpdateInput(IUI ui) {
		if (ui == null) {
			return;
		}

		// Process mouse
		if (Input.mousePresent) {			
			//given the cases where the apps is in portait, or the UI is not being properly drawn on a multi aspect ratio display
			float aspect = Math.Max((float)Screen.width/(float)Screen.height, 1.3333334f);
			// Worked example: a 1920×1080 screen keeps aspect 1.777…, giving a 1920×1080 view at
			// (0,0). A portrait 1080×1920 screen clamps aspect to 1.3333334, giving a view of
			// about 1080×810 with viewPos.y about 555, so the UI sits in a centred band.
			Vector2 viewSize = new Vector2(Math.Min(Screen.width, (int)(Screen.height * aspect)), Math.Min(Screen.height, (int)((float)Screen.width / aspect)));
			Vector2 viewPos = (new Vector2(Screen.width, Screen.height) - viewSize)/2;

			int mouseX = (int)Input.mousePosition.x;
			// Flips Unity's bottom-up Y to top-down and subtracts the band's top offset, matching
			// the projection BeginScene sets. X needs no offset because height × aspect is not
			// below the width, so the view spans the screen width.
			int mouseY = (int)(Screen.height - Input.mousePosition.y - viewPos.y);
			
			ui.OnPointerMove(mouseX, mouseY);		
			
			Button[] buttons = new Button[] {
				Button.Left, Button.Right, Button.Middle
			};
			
			// Index i doubles as Unity's mouse button number (0 left, 1 right, 2 middle), in the
			// order of the buttons array.
			for (int i = 0; i < buttons.Length; ++i) {
				Button button = buttons[i];
				if (Input.GetMouseButtonDown(i)) {
					ui.OnPointer(mouseX, mouseY, button, ButtonState.Down, PointerSource.Mouse);
				}
				if (Input.GetMouseButtonUp(i)) {
					ui.OnPointer(mouseX, mouseY, button, ButtonState.Up, PointerSource.Mouse);
				}
			}
		}
		
		// Process touches
		if (Input.touchSupported) {
			int trackingFinger = -1;

			bool uiTracked = false;
			WeakReference trackingKey = null;
			// Looks up this UI's stored finger; an entry can hold -1 after its finger was lifted.
			foreach (WeakReference key in s_UITouches.Keys) {
				if (key.IsAlive && key.Target as IUI == ui) {
					trackingKey = key;
					uiTracked = true;  // in the dictionary even if trackingFinger is -1
					trackingFinger = s_UITouches[trackingKey];
					break;
				}
			}
			//given the cases where the apps is in portait, or the UI is not being properly drawn on a multi aspect ratio display
			float aspect = Math.Max((float)Screen.width/(float)Screen.height, 1.3333334f);
			Vector2 viewSize = new Vector2(Math.Min(Screen.width, (int)(Screen.height * aspect)), Math.Min(Screen.height, (int)((float)Screen.width / aspect)));
			Vector2 viewPos = (new Vector2(Screen.width, Screen.height) - viewSize)/2;
			foreach (Touch t in Input.touches) {
				int posX = (int)t.position.x;
				int posY = (int)(Screen.height - t.position.y - viewPos.y);
				switch (t.phase) {
				case TouchPhase.Began:
					// Only one finger drives the UI: a new touch is ignored while another is
					// tracked, and the first one is sent as a left-button press.
					if (trackingFinger >= 0)
						break;
					trackingFinger = t.fingerId;
					if (trackingKey == null)
						trackingKey = new WeakReference(ui);
					ui.OnPointer(posX, posY, Button.Left, ButtonState.Down, PointerSource.Touch);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					// Touches other than the tracked finger are ignored. Ending or cancelling the
					// tracked finger releases it and sends a left-button up.
					if (trackingFinger != t.fingerId)
						break;
					trackingFinger = -1;
					ui.OnPointer(posX, posY, Button.Left, ButtonState.Up, PointerSource.Touch);
					break;
				case TouchPhase.Moved:
					if (trackingFinger != t.fingerId)
						break;
					ui.OnPointerMove(posX, posY);
					break;
				}
			}

			// Stores the finger, or -1, once this UI has an entry; a UI that was never touched
			// gets no entry.
			if (trackingFinger >= 0 || trackingKey != null) {
				s_UITouches[trackingKey] = trackingFinger;
			}

			// Entries whose UI has been collected are removed after the loop, since the dictionary
			// cannot be changed while its keys are enumerated.
			List<WeakReference> deadKeys = new List<WeakReference>();
			foreach (WeakReference key in s_UITouches.Keys) {
				if (!key.IsAlive) deadKeys.Add(key);
			}
			foreach (WeakReference key in deadKeys) {
				s_UITouches.Remove(key);
			}
		}
	}

	public static void Render(IUI ui) {
		if (s_Client == null || ui == null) {
			return;
		}
		
		// The try/finally pops the GL matrix pushed by BeginScene even when ui.Render throws.
		s_Client.BeginScene();
		try {
			ui.Render();
		}
		finally {
			s_Client.EndScene();
		}
	}
	#endregion

	#region Implementation
	/// <summary>
	/// Renderer callbacks for the bridge. SetBlendMode picks which of the three materials the draw
	/// calls use, starting with the default one.
	/// </summary>
	private class Internals : IDisposable, SparkPromo.Bridge.API.Internal.IUnityRenderer
	{

		private Material m_DefaultMaterial;
		private Material m_AddativeMaterial;
		private Material m_TransparentMaterial;
		private Material m_CurrentMaterial;
		
		public Internals() {
			m_DefaultMaterial = new Material(Resources.Load<Shader>("SparkPromoDefaultShader"));
			m_AddativeMaterial = new Material(Resources.Load<Shader>("SparkPromoAddativeShader"));
			m_TransparentMaterial = new Material(Resources.Load<Shader>("SparkPromoTransparentShader"));
			m_CurrentMaterial = m_DefaultMaterial;
		}

		/// <summary>
		/// Materials are engine objects, so they are destroyed explicitly rather than left to the
		/// garbage collector.
		/// </summary>
		public void Dispose() {
			UnityEngine.Object.Destroy(m_DefaultMaterial);
			UnityEngine.Object.Destroy(m_AddativeMaterial);
			UnityEngine.Object.Destroy(m_TransparentMaterial);
			m_CurrentMaterial = null;
			m_DefaultMaterial = null;
			m_AddativeMaterial = null;
			m_TransparentMaterial = null;
		}

		public int Width {
			get  {
				//given the cases where the apps is in portait, or the UI is not being properly drawn on a multi aspect ratio display
				float aspect = Math.Max((float)Screen.width/(float)Screen.height, 1.3333334f);
				// Same letterbox formula as input and BeginScene, so reported sizes match the band
				// the UI is drawn in.
				return Math.Min(Screen.width, (int)(Screen.height * aspect));
			}
		}
		
		public int Height {
			get {
				//given the cases where the apps is in portait, or the UI is not being properly drawn on a multi aspect ratio display
				float aspect = Math.Max((float)Screen.width/(float)Screen.height, 1.3333334f);
				return Math.Min(Screen.height, (int)((float)Screen.width / aspect));
			}
		}

		public void BeginScene() {
			//given the cases where the apps is in portait, or the UI is not being properly drawn on a multi aspect ratio display
			float aspect = Math.Max((float)Screen.width/(float)Screen.height, 1.3333334f);
			Vector2 viewSize = new Vector2(Math.Min(Screen.width, (int)(Screen.height * aspect)), Math.Min(Screen.height, (int)((float)Screen.width / aspect)));
			Vector2 viewPos = (new Vector2(Screen.width, Screen.height) - viewSize)/2;
			GL.PushMatrix();
			// Pixel projection with y growing downward: the top edge maps to -viewPos.y and the
			// bottom to viewSize.y + viewPos.y, so y = 0 is the top of the centred band. In the
			// portrait example, UI y = 0 lies about 555 pixels below the screen top.
			GL.LoadPixelMatrix(0, viewSize.x, viewSize.y + viewPos.y, -viewPos.y);
		}
		
		public void EndScene() {
			GL.PopMatrix();
		}

		public void SetBlendMode(int mode) {
			switch ((BlendMode)mode) {
			case BlendMode.Default:
			// Unknown mode values fall back to the default material.
			default:
				m_CurrentMaterial = m_DefaultMaterial;
				break;
			case BlendMode.Addative:
				m_CurrentMaterial = m_AddativeMaterial;
				break;
			case BlendMode.Transparency:
				m_CurrentMaterial = m_TransparentMaterial;
				break;
			}
		}
		
		public IntPtr CreateImage(int width, int height, int format, IntPtr data, int size) {
			// Pixels are read as Color32 with size in bytes: a 64×64 image arrives as 16384 bytes,
			// giving 4096 pixels. With no data, the texture is left as created.
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
			if (data != IntPtr.Zero) {
				texture.SetPixels32(ToArray<Color32>(data, size));
			}
			texture.wrapMode = TextureWrapMode.Clamp;
			texture.Apply();
			
			// The returned pointer is a GCHandle that keeps the texture reachable while the bridge
			// holds it. Later calls turn it back with FromIntPtr, and DestroyImage frees it.
			GCHandle handle = GCHandle.Alloc(texture);
			
			return (IntPtr)handle;
		}

		public bool UpdateImage(IntPtr image, SparkPromo.Bridge.API.Internal.Rect rect, IntPtr data, int size) {
			GCHandle handle = GCHandle.FromIntPtr(image);
			Texture2D texture = handle.Target as Texture2D;
			if (data != IntPtr.Zero) {
				// SetPixels32 replaces the whole texture's pixels, and Apply uploads them.
				texture.SetPixels32(ToArray<Color32>(data, size));
			}
			texture.Apply();
			return true;
		}
		
		public void DestroyImage(IntPtr image) {
			GCHandle handle = GCHandle.FromIntPtr(image);
			Texture2D texture = handle.Target as Texture2D;
			// Destroys the texture before freeing the handle, as freeing the handle alone leaves the
			// engine's texture alive.
			UnityEngine.Object.Destroy(texture);
			handle.Free();
		}
		
		public void DrawImage(IntPtr image, SparkPromo.Bridge.API.Internal.Matrix4 matrix, SparkPromo.Bridge.API.Internal.Rect rect, SparkPromo.Bridge.API.Internal.Color color) {
			GCHandle handle = GCHandle.FromIntPtr(image);
			Texture2D texture = handle.Target as Texture2D;
			
			Matrix4x4 saveMatrix = GL.modelview;
			m_CurrentMaterial.mainTexture = texture;
			// SetPass must come before GL.Begin so the quad uses the chosen material and texture.
			m_CurrentMaterial.SetPass(0);
			GL.MultMatrix(Utilities.ConvertValue<Matrix4x4, SparkPromo.Bridge.API.Internal.Matrix4>(matrix));
			
			Vector2 texelSize = texture.texelSize;
			// Converts the pixel rect to UVs: on a 256-pixel-wide texture, X = 64 and W = 128 give
			// u from 0.25 to 0.75.
			float texelX1 = rect.X * texelSize.x;
			float texelY1 = rect.Y * texelSize.y;
			float texelX2 = (rect.X + rect.W) * texelSize.x;
			float texelY2 = (rect.Y + rect.H) * texelSize.y;
			
			Color32 texelColor = Utilities.ConvertValue<Color32, SparkPromo.Bridge.API.Internal.Color>(color);
			GL.Begin(GL.QUADS);
			GL.Color(texelColor);
			GL.TexCoord2(texelX1, texelY1);
			GL.Vertex3(0, 0, 0);
			GL.Color(texelColor);
			GL.TexCoord2(texelX2, texelY1);
			// The quad spans the rect's size in pixels, so the cropped region is drawn unscaled.
			GL.Vertex3(rect.W, 0, 0);
			GL.Color(texelColor);
			GL.TexCoord2(texelX2, texelY2);
			GL.Vertex3(rect.W, rect.H, 0);
			GL.Color(texelColor);
			GL.TexCoord2(texelX1, texelY2);
			GL.Vertex3(0, rect.H, 0);
			GL.End();
			
			// Restores the modelview so the next draw starts from the scene matrix rather than
			// stacking this one.
			GL.modelview = saveMatrix;
		}

		public void DrawPrimitive(IntPtr image, SparkPromo.Bridge.API.Internal.Matrix4 matrix, IntPtr verticesPtr, System.IntPtr texCoordsPtr, IntPtr colorsPtr, int vertexCount) {
			GCHandle handle = GCHandle.FromIntPtr(image);
			Texture2D texture = handle.Target as Texture2D;
			Vector2[] vertices = ToArrayN<Vector2>(verticesPtr, vertexCount);
			Vector2[] texCoords = ToArrayN<Vector2>(texCoordsPtr, vertexCount);
			Color32[] colors = ToArrayN<Color32>(colorsPtr, vertexCount);
			
			Matrix4x4 saveMatrix = GL.modelview;
			GL.MultMatrix(Utilities.ConvertValue<Matrix4x4, SparkPromo.Bridge.API.Internal.Matrix4>(matrix));
			m_CurrentMaterial.mainTexture = texture;
			m_CurrentMaterial.SetPass(0);
			
			// The vertexCount vertices are drawn as a plain triangle list, three per triangle.
			GL.Begin(GL.TRIANGLES);
			for (int i = 0; i < vertexCount; ++i) {
				GL.Color(colors[i]);
				GL.TexCoord2(texCoords[i].x, texCoords[i].y);
				GL.Vertex3(vertices[i].x, vertices[i].y, 0);
			}
			GL.End();
			
			GL.modelview = saveMatrix;
		}
		
		public void DrawPrimitiveIndexed(IntPtr image, SparkPromo.Bridge.API.Internal.Matrix4 matrix, IntPtr verticesPtr, IntPtr texCoordsPtr, IntPtr colorsPtr, int vertexCount, IntPtr indicesPtr, int indexCount) {
			GCHandle handle = GCHandle.FromIntPtr(image);
			Texture2D texture = handle.Target as Texture2D;
			Vector2[] vertices = ToArrayN<Vector2>(verticesPtr, vertexCount);
			Vector2[] texCoords = ToArrayN<Vector2>(texCoordsPtr, vertexCount);
			Color32[] colors = ToArrayN<Color32>(colorsPtr, vertexCount);
			int[] indices = ToArrayN<int>(indicesPtr, indexCount);
			
			Matrix4x4 saveMatrix = GL.modelview;
			GL.MultMatrix(Utilities.ConvertValue<Matrix4x4, SparkPromo.Bridge.API.Internal.Matrix4>(matrix));
			m_CurrentMaterial.mainTexture = texture;
			m_CurrentMaterial.SetPass(0);
			
			GL.Begin(GL.TRIANGLES);
			// Each index picks a vertex, so indices 0,1,2,2,1,3 draw two triangles that share an
			// edge, using four vertices.
			for (int i = 0; i < indexCount; ++i) {
				int index = indices[i];
				GL.Color(colors[index]);
				GL.TexCoord2(texCoords[index].x, texCoords[index].y);
				GL.Vertex3(vertices[index].x, vertices[index].y, 0);
			}
			GL.End();
			
			GL.modelview = saveMatrix;
		}

		/// <summary>
		/// Here size is in bytes, so the element count is size divided by the element size. The
		/// array is pinned so CopyMemory can write into it.
		/// </summary>
		private static T[] ToArray<T>(IntPtr data, int size) where T : struct {
			T[] result = new T[size / Marshal.SizeOf(typeof(T))];
			GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
			Utilities.CopyMemory(handle.AddrOfPinnedObject(), data, size);
			handle.Free();
			
			return result;
		}
		
		/// <summary>
		/// Here size is an element count, so the bytes copied are size × element size; for example,
		/// 6 Vector2 values copy 48 bytes.
		/// </summary>
		private static T[] ToArrayN<T>(IntPtr data, int size) where T : struct {
			T[] result = new T[size];
			GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
			int typeSize = Marshal.SizeOf(typeof(T));
			Utilities.CopyMemory(handle.AddrOfPinnedObject(), data, size * typeSize);
			handle.Free();
			
			return result;
		}
	}
	#endregion
}
