// Stand-in for the SparkPromo SDK (store and promotion service), namespace SparkPromo.Bridge: the
// bridge that hands out the one client, and the memory helpers the game's renderer uses.
using System;
using System.Runtime.CompilerServices;
using SparkPromo.Bridge.API.Internal;

namespace SparkPromo.Bridge
{
	/// <summary>Gives the one client of this process.</summary>
	public class SparkPromoBridge
	{
		private static SparkPromoBridge s_Instance;
		private IClient m_Client = new StandIn.Client();

		public static SparkPromoBridge Instance {
			get {
				if (s_Instance == null) {
					s_Instance = new SparkPromoBridge();
				}
				return s_Instance;
			}
		}

		public IClient Client {
			get { return m_Client; }
		}
	}

	public static class Utilities
	{
		/// <summary>Copies the bits of one struct into another of at least its size (Internal.Matrix4 to
		/// Matrix4x4, Internal.Color to Color32).</summary>
		public static TOut ConvertValue<TOut, TIn>(TIn value) where TOut : struct where TIn : struct {
			if (Unsafe.SizeOf<TIn>() < Unsafe.SizeOf<TOut>()) {
				throw new ArgumentException("ConvertValue: " + typeof(TIn).Name + " is smaller than " + typeof(TOut).Name);
			}
			return Unsafe.As<TIn, TOut>(ref value);
		}

		public static unsafe void CopyMemory(IntPtr destination, IntPtr source, int bytes) {
			if (bytes <= 0) {
				return;
			}
			Buffer.MemoryCopy((void*)source, (void*)destination, bytes, bytes);
		}
	}
}
