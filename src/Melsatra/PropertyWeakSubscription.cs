using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melsatra
{
	/// <summary>
	/// Calls a handler when one property of a source changes. The source keeps the handler's
	/// owner only weakly, so a view that is gone is not kept alive by the data it watched; the
	/// subscription drops itself at the next change after its owner is collected, or on Dispose.
	/// </summary>
	public static class PropertyWeakSubscription
	{
		public static IDisposable Subscribe<TSource, TProperty>(this TSource source, Expression<Func<TProperty>> property, Action handler) where TSource : INotifyPropertyChanged
		{
			return new Subscription(source, GetPropertyName(property), handler, false, null);
		}

		/// <summary>
		/// The handler gets the given parameter on every change.
		/// </summary>
		public static IDisposable Subscribe<TSource, TProperty>(this TSource source, Expression<Func<TProperty>> property, Action<object> handler, object parameter) where TSource : INotifyPropertyChanged
		{
			return new Subscription(source, GetPropertyName(property), handler, true, parameter);
		}

		private static string GetPropertyName<TProperty>(Expression<Func<TProperty>> property)
		{
			return ((MemberExpression)property.Body).Member.Name;
		}

		private class Subscription : IDisposable
		{
			private INotifyPropertyChanged _source;
			private readonly string _propertyName;
			private readonly MethodInfo _method;
			private readonly WeakReference _target;
			// A static method or a lambda's own closure has no other owner, so it is kept strongly.
			private readonly Delegate _strongHandler;
			private readonly object[] _arguments;

			public Subscription(INotifyPropertyChanged source, string propertyName, Delegate handler, bool withParameter, object parameter)
			{
				_source = source;
				_propertyName = propertyName;
				_arguments = withParameter ? new object[] { parameter } : new object[0];
				if (handler.Target == null || handler.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
				{
					_strongHandler = handler;
				}
				else
				{
					_method = handler.Method;
					_target = new WeakReference(handler.Target);
				}
				_source.PropertyChanged += OnPropertyChanged;
			}

			private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _propertyName)
				{
					return;
				}
				if (_strongHandler != null)
				{
					_strongHandler.Method.Invoke(_strongHandler.Target, BindingFlags.DoNotWrapExceptions, null, _arguments, null);
					return;
				}
				var target = _target.Target;
				if (target == null)
				{
					Dispose();
					return;
				}
				_method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, _arguments, null);
			}

			public void Dispose()
			{
				if (_source != null)
				{
					_source.PropertyChanged -= OnPropertyChanged;
					_source = null;
				}
			}
		}
	}
}
