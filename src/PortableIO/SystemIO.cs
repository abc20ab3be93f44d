using UnityEngine;
using System.IO;

namespace PortableIO
{
	/// <summary>
	/// Path-based directory and file calls that all go through SystemIO, so the platform-specific
	/// storage code sits in one place.
	/// </summary>
	public static class Directory
	{
		public static bool Exists(string path) {
			return SystemIO.DirectoryExists(path);
		}

		public static void Create(string path) {
            SystemIO.DirectoryCreate(path);
		}

		public static void Delete(string path) {
            SystemIO.DirectoryDelete(path);
		}

		public static void DeleteContents(string path) {
            SystemIO.DirectoryDeleteContents(path);
		}

		public static string[] GetFiles(string path) {
			return SystemIO.DirectoryGetFiles(path);
		}

		public static string[] GetFilesWithExtension(string path, string extension) {
            return SystemIO.DirectoryGetFilesWithExtension(path, extension);
		}

		public static string[] GetDirectories(string path) {
			return SystemIO.DirectoryGetDirectories(path);
		}
	}

	public static class File
	{
		public static bool Exists(string path) {
			return SystemIO.FileExists(path);
		}

		public static void CreateEmpty(string path) {
            SystemIO.FileCreateEmpty(path);
		}

		public static void Delete(string path) {
            SystemIO.FileDelete(path);
		}

		/// <summary>
		/// The caller owns the returned stream and must dispose of it.
		/// </summary>
		public static Stream GetReadStream(string path) {
			return SystemIO.FileGetReadStream(path);
		}

		public static Stream GetWriteStream(string path) {
            return SystemIO.FileGetWriteStream(path);
		}

		public static Stream GetAppendStream(string path) {
			return SystemIO.FileGetAppendStream(path);
		}
	}
}
