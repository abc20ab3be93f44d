// Stand-in for the SparkPromo SDK (store and promotion service), namespace
// SparkPromo.Bridge.API.Internal: the client, the renderer it draws through, and the plain structs
// passed to that renderer.
using System;
using System.Runtime.InteropServices;

namespace SparkPromo.Bridge.API.Internal
{
	public interface IClient
	{
		bool Initialize(IUnityRenderer renderer, string gameId, string langId, string dataDirectory, string cacheDirectory, string assetsDirectory);
		void Dispose();
		IUI CreateDashboard();
		IUI CreateMoreGames();
		void Pause();
		void Resume();
		void Update();
		void BeginScene();
		void EndScene();
		ISubscription Newsletter { get; }
		ISubscription TellAFriend { get; }
		IRating Rating { get; }
		IReporting Reporting { get; }
		IStore Store { get; }
		IStoreInfo StoreInfo { get; }
	}

	/// <summary>Drawing callbacks the game gives the client. Images are handles made by CreateImage.</summary>
	public interface IUnityRenderer
	{
		int Width { get; }
		int Height { get; }
		void BeginScene();
		void EndScene();
		void SetBlendMode(int mode);
		IntPtr CreateImage(int width, int height, int format, IntPtr data, int size);
		bool UpdateImage(IntPtr image, Rect rect, IntPtr data, int size);
		void DestroyImage(IntPtr image);
		void DrawImage(IntPtr image, Matrix4 matrix, Rect rect, Color color);
		void DrawPrimitive(IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount);
		void DrawPrimitiveIndexed(IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount, IntPtr indices, int indexCount);
	}

	/// <summary>A rectangle in pixels.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Rect
	{
		public float X, Y, W, H;
	}

	/// <summary>16 floats in the order of UnityEngine.Matrix4x4 (column by column).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
	}

	/// <summary>RGBA bytes, in the order of UnityEngine.Color32.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Color
	{
		public byte R, G, B, A;
	}
}
