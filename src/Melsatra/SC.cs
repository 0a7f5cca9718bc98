using System;
using System.Collections.Generic;

namespace Melsatra
{
	/// <summary>
	/// The service container: the start registers each service and manager once, and the game
	/// looks them up by type.
	/// </summary>
	public static class SC
	{
		private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		/// <summary>
		/// Registers the instance under T; a later registration under the same type replaces it.
		/// </summary>
		public static void Register<T>(T instance)
		{
			_services[typeof(T)] = instance;
		}

		/// <summary>
		/// Throws when nothing is registered under T, so a missing registration shows at once.
		/// </summary>
		public static T Resolve<T>()
		{
			T instance;
			if (!TryResolve(out instance))
			{
				throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
			}
			return instance;
		}

		public static bool TryResolve<T>(out T instance)
		{
			object service;
			if (_services.TryGetValue(typeof(T), out service))
			{
				instance = (T)service;
				return true;
			}
			instance = default(T);
			return false;
		}

		/// <summary>
		/// Forgets every registration, for a restart of the game.
		/// </summary>
		public static void Clear()
		{
			_services.Clear();
		}
	}
}
