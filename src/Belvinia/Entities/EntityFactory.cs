using System;
using System.Reflection;

namespace Belvinia.Entities {
    /// <summary>
    /// Base template class grouping commons methods for mapping JSON string and class instances.
    /// </summary>
    /// <typeparam name="T">The type of the entity to be mapped.</typeparam>
	public class EntityFactory<T> where T : class, new() {

		#region Normal methods
		/// <returns>An instance of T that corresponds to the JSON string conversion.</returns>
		/// <param name="json">Json.</param>
		/// <param name="isListExpected">If set to <c>true</c> is list expected.</param>
		public static T Create(string json, bool isListExpected = false) {

			if (isListExpected) {
				// Only the first element is kept; an empty array throws IndexOutOfRangeException,
				// which CreateOrDefault turns into an UndefinedObjectException.
				return CreateArray(json)[0];
			}

			return ToEntity(json);
		}

		/// <returns>An instance of T that corresponds to the JSON string conversion or null if there is a failure while
		/// trying to make the conversion.</returns>
		/// <param name="json">Json.</param>
		/// <param name="isListExpected">If set to <c>true</c> is list expected.</param>
		/// <param name="errorCallback">A callback to handle a possible error.</param>
		/// <param name="customErrorMessageOnEmptyList">Custom error message on empty list.</param>
		public static T CreateOrDefault(string json, bool isListExpected = false, Action<Exception> errorCallback = null,
				string customErrorMessageOnEmptyList = null) {

			// Only deserialization and empty-list failures become a null result plus error
			// callback; any other exception still propagates to the caller.
			try {
				return Create(json, isListExpected);
			} catch (JSONDeserializationException ex) {
				CallbackTools.NotifyError(ex, errorCallback);
				return null;
			} catch (IndexOutOfRangeException) {
				// Thrown when the first element of an empty list is requested
				string message = customErrorMessageOnEmptyList ?? "Requested resource does not exist. (returned list is empty).";
				// The caller's message, when given, replaces the generic empty-list text.
				CallbackTools.NotifyError(new UndefinedObjectException(message), errorCallback);
				return null;
			}
		}

		/// <returns>An array of T's instances that correspond to the conversion of JSON string.</returns>
		/// <param name="json">Json.</param>
		public static T[] CreateArray(string json) {
			return ToEntityArray(json);
		}
		#endregion //Normal methods

		#region Helper methods

		/// <summary>
		/// Sets the data.
		/// </summary>
		/// <param name="entity">Entity.</param>
		/// <param name="data">Data.</param>
		private static void SetData(T entity, T data) {
			// Copies every public property by reflection, so a property without a setter on T
			// throws.
			foreach (PropertyInfo propertyInfo in data.GetType().GetProperties()) {
				propertyInfo.SetValue(entity, propertyInfo.GetValue(data, null), null);
			}
		}

		/// <summary>
		/// Converts to entity.
		/// </summary>
		/// <returns>The entity.</returns>
		/// <param name="json">Json.</param>
		private static T ToEntity(string json) {
			return JSONConverter.ToObject<T>(json);
		}

		/// <summary>
		/// Converts to entity array.
		/// </summary>
		/// <returns>The entity array.</returns>
		/// <param name="json">Json.</param>
		private static T[] ToEntityArray(string json) {
			return JSONConverter.ToObject<T[]>(json);
		}

		#endregion //Helper methods
	}
}
