/*
 * Portable file access: the Directory and File classes forward each call to SystemIO, which
 * resolves the path and calls System.IO. Callers pass paths relative to the app's data folder, and
 * the streams returned are open FileStreams that the caller must dispose.
 */
using UnityEngine;
using System.IO;

namespace PortableIO
{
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

	/// <summary>
	/// The file system of the device: relative paths are rooted at Application.persistentDataPath,
	/// and write streams create their folders and truncate.
	/// </summary>
	public static class SystemIO
	{
		static string Full(string path) {
			// Path.Combine returns the second argument unchanged when it is rooted, so an absolute
			// path bypasses persistentDataPath.
			return System.IO.Path.Combine(Application.persistentDataPath, path);
		}

		public static bool DirectoryExists(string path) { return System.IO.Directory.Exists(Full(path)); }
		public static void DirectoryCreate(string path) { System.IO.Directory.CreateDirectory(Full(path)); }
		/// <summary>
		/// Deletes recursively, including folders that are not empty.
		/// </summary>
		public static void DirectoryDelete(string path) { System.IO.Directory.Delete(Full(path), true); }

		/// <summary>
		/// Empties the folder but keeps it: files go first, then each subfolder with all its
		/// contents. A missing folder throws from GetFiles.
		/// </summary>
		public static void DirectoryDeleteContents(string path) {
			foreach (string f in System.IO.Directory.GetFiles(Full(path))) System.IO.File.Delete(f);
			foreach (string d in System.IO.Directory.GetDirectories(Full(path))) System.IO.Directory.Delete(d, true);
		}

		public static string[] DirectoryGetFiles(string path) { return System.IO.Directory.GetFiles(Full(path)); }
		/// <summary>
		/// The extension becomes a wildcard, so ".json" turns into "*.json"; pass it with its dot.
		/// </summary>
		public static string[] DirectoryGetFilesWithExtension(string path, string extension) { return System.IO.Directory.GetFiles(Full(path), "*" + extension); }
		public static string[] DirectoryGetDirectories(string path) { return System.IO.Directory.GetDirectories(Full(path)); }
		public static bool FileExists(string path) { return System.IO.File.Exists(Full(path)); }
		/// <summary>
		/// Opening with FileMode.Create and disposing at once leaves a zero-length file, cutting
		/// any existing file down to nothing.
		/// </summary>
		public static void FileCreateEmpty(string path) { FileGetWriteStream(path).Dispose(); }
		public static void FileDelete(string path) { System.IO.File.Delete(Full(path)); }
		public static Stream FileGetReadStream(string path) { return System.IO.File.OpenRead(Full(path)); }

		public static Stream FileGetWriteStream(string path) {
			// Creating the parent folders first lets writes to new nested paths succeed;
			// FileMode.Create truncates an existing file.
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Full(path)));
			return new FileStream(Full(path), FileMode.Create, FileAccess.Write);
		}

		public static Stream FileGetAppendStream(string path) {
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Full(path)));
			// FileMode.Append creates the file if it is missing and starts writing at its end.
			return new FileStream(Full(path), FileMode.Append, FileAccess.Write);
		}
	}
}
