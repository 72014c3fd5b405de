using System.ComponentModel;

namespace Infragistics.Controls
{
	/// <summary>
	/// Event data for a property change that carries the property's old and new values.
	/// </summary>
	/// <typeparam name="T">The type of the property.</typeparam>
	public class PropertyChangedEventArgs<T> : PropertyChangedEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyChangedEventArgs{T}"/> class.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		/// <param name="oldValue">The value before the change.</param>
		/// <param name="newValue">The value after the change.</param>
		public PropertyChangedEventArgs(string propertyName, T oldValue, T newValue)
			: base(propertyName)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		/// <summary>
		/// Gets the value before the change.
		/// </summary>
		public T OldValue { get; private set; }

		/// <summary>
		/// Gets the value after the change.
		/// </summary>
		public T NewValue { get; private set; }
	}
}
