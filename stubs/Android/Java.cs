// Stands in for Mono.Android's Java interop layer: Java.Lang, Java.Util, Android.Runtime, Android.Util, Android.Manifest and its System.Linq extension.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Java.Lang
{
	/// <summary>Base of every bound Java class.</summary>
	public class Object : Android.Runtime.IJavaObject { }

	public interface IIterable : Android.Runtime.IJavaObject { }
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		private Locale(string language) { Language = language; }

		/// <summary>The device language, a setting of the host.</summary>
		public static Locale Default => new Locale(AndroidHost.Host.Current?.Language ?? "de");

		public string Language { get; }
	}

	/// <summary>A set of strings as preference values hand it over.</summary>
	public class HashSet : Java.Lang.Object, Java.Lang.IIterable, IEnumerable
	{
		internal readonly List<string> Items;
		internal HashSet(IEnumerable<string> items) { Items = items.Distinct().ToList(); }
		IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
	}
}

namespace Android.Runtime
{
	public interface IJavaObject { }

	public enum JniHandleOwnership { DoNotTransfer = 0 }

	/// <summary>The Java name of a class; the host resolves dotted layout tags and preference fragments through it.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
			return 0;
		}
	}

	public interface IAttributeSet { }

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>Pixels per dp of the stand-in phone (1080 x 1920 px).</summary>
		public float Density => 2.625f;
	}
}

namespace Android
{
	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}

namespace System.Linq
{
	public static class Extensions
	{
		public static IEnumerable ToEnumerable(this Java.Lang.IIterable source) => (IEnumerable)source;
	}
}
