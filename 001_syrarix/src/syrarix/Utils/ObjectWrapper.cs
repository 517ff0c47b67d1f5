using Java.Lang;

namespace SyraRix.Utils
{
	/// <summary>
	/// Lets a managed value travel where Android expects a Java.Lang.Object, such as adapter items
	/// or tags.
	/// </summary>
	public class ObjectWrapper<T> : Object
	{
		public T Data { get; private set; }
		public ObjectWrapper(T data)
		{
			Data = data;
		}
	}

	public static class ObjectWrapperEx
	{
		public static ObjectWrapper<T> Wrap<T>(this T @this)
		{
			return new ObjectWrapper<T>(@this);
		}

		/// <summary>
		/// Returns default(T) when the object is null or wraps some other type, so a mismatch is
		/// silent.
		/// </summary>
		public static T Unwrap<T>(this Object @this)
		{
			var wrapper = @this as ObjectWrapper<T>;

			if (wrapper != null) return wrapper.Data;

			return default(T);
		}
	}
}
