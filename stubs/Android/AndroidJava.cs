// Stand-in for Unity's Android JNI bridge (AndroidJavaObject, AndroidJavaClass): the few Java classes the
// game asks for, answered from this machine as a phone set like it would answer. java.util.Locale takes
// the language of LC_ALL / LC_MESSAGES / LANG (else the current culture); getDisplayLanguage gives its
// English name. com.unity3d.player.UnityPlayer.currentActivity's display fills android.util.DisplayMetrics
// from Screen. com.unity.custom.GameActivity.getVersion() gives GAME_VERSION, default "1.0". Anything else
// throws AndroidJavaException, as a missing Java class or method does.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_ClassName;
		internal readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className.Replace('/', '.');
			if (m_ClassName == "java.util.Locale") m_Fields["language"] = args.Length > 0 ? ((string)args[0]).ToLowerInvariant() : "";
			else if (m_ClassName == "android.util.DisplayMetrics")
			{
				m_Fields["widthPixels"] = 0; m_Fields["heightPixels"] = 0; m_Fields["xdpi"] = 0f; m_Fields["ydpi"] = 0f;
			}
			else if (!(this is AndroidJavaClass) && m_ClassName != "android.app.Activity" && m_ClassName != "android.view.WindowManager" && m_ClassName != "android.view.Display")
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + m_ClassName);
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { InvokeStatic(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)InvokeStatic(methodName, args); }
		public T Get<T>(string fieldName)
		{
			object v;
			if (!m_Fields.TryGetValue(fieldName, out v)) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + m_ClassName + "." + fieldName);
			return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}
		public void Set<T>(string fieldName, T value) { m_Fields[fieldName] = value; }
		public T GetStatic<T>(string fieldName)
		{
			if (m_ClassName == "java.util.Locale" && fieldName == "US") return (T)(object)new AndroidJavaObject("java.util.Locale", "en", "US");
			if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + m_ClassName + "." + fieldName);
		}
		/// <summary>
		/// Releases nothing in this stub; in Unity, Dispose frees the global reference that the
		/// object holds on its Java counterpart.
		/// </summary>
		public void Dispose() { }

		object Invoke(string method, object[] args)
		{
			switch (m_ClassName + "." + method)
			{
			case "java.util.Locale.getDisplayLanguage": return EnglishLanguageName((string)m_Fields["language"]);
			case "android.app.Activity.getWindowManager": return new AndroidJavaObject("android.view.WindowManager");
			case "android.view.WindowManager.getDefaultDisplay": return new AndroidJavaObject("android.view.Display");
			case "android.view.Display.getMetrics":
				AndroidJavaObject metrics = (AndroidJavaObject)args[0];
				metrics.m_Fields["widthPixels"] = Screen.width; metrics.m_Fields["heightPixels"] = Screen.height;
				metrics.m_Fields["xdpi"] = Screen.dpi; metrics.m_Fields["ydpi"] = Screen.dpi;
				return null;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + m_ClassName + "." + method);
		}

		object InvokeStatic(string method, object[] args)
		{
			switch (m_ClassName + "." + method)
			{
			case "java.util.Locale.getDefault": return new AndroidJavaObject("java.util.Locale", MachineLanguage());
			case "com.unity.custom.GameActivity.getVersion":
				string version = Environment.GetEnvironmentVariable("GAME_VERSION");
				return string.IsNullOrEmpty(version) ? "1.0" : version;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + m_ClassName + "." + method);
		}

		// The language code of the machine's locale setting, e.g. "de" for LANG=de_DE.UTF-8.
		static string MachineLanguage()
		{
			foreach (string name in new string[] { "LC_ALL", "LC_MESSAGES", "LANG" })
			{
				string v = Environment.GetEnvironmentVariable(name);
				if (string.IsNullOrEmpty(v)) continue;
				string code = v.Split('_', '-', '.', '@')[0].ToLowerInvariant();
				if (code == "c" || code == "posix") break;
				if (code.Length > 0) return code;
			}
			string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return string.IsNullOrEmpty(culture) || culture == "iv" ? "en" : culture;
		}

		// The English name of the language, as Locale.getDisplayLanguage(Locale.US) gives it.
		static string EnglishLanguageName(string code)
		{
			switch (code)
			{
			case "en": return "English"; case "de": return "German"; case "fr": return "French";
			case "it": return "Italian"; case "es": return "Spanish"; case "pt": return "Portuguese";
			case "ru": return "Russian"; case "ja": return "Japanese"; case "zh": return "Chinese";
			case "pl": return "Polish"; case "ko": return "Korean";
			}
			try
			{
				string name = CultureInfo.GetCultureInfo(code).EnglishName;
				int paren = name.IndexOf(" (");
				return paren > 0 ? name.Substring(0, paren) : name;
			}
			catch (CultureNotFoundException) { return code; }
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// Any class name is accepted here, so the error for an unknown class only comes when one
		/// of its methods or fields is asked for, unlike Unity, where creating an AndroidJavaClass
		/// for a class that is not found throws at once.
		/// </summary>
		public AndroidJavaClass(string className) : base(className) { }
	}
}
