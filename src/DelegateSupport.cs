using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Calls bound view model members through typed delegates instead of reflection. Each owner
/// type and result type pair is registered as written code (RegisterFunctionType /
/// RegisterActionType), so the generic delegate types exist on platforms that compile ahead of
/// time; FastInvoke builds a delegate for a member from the registration of its owner (or an
/// owner's base type) once and reuses it. Members with no registration are invoked by
/// reflection.
/// </summary>
public static class DelegateSupport
{
	private static readonly Dictionary<Type, Dictionary<Type, Func<MethodInfo, Func<object, object>>>> functionFactories =
		new Dictionary<Type, Dictionary<Type, Func<MethodInfo, Func<object, object>>>>();
	private static readonly Dictionary<Type, Func<MethodInfo, Func<object, object>>> actionFactories =
		new Dictionary<Type, Func<MethodInfo, Func<object, object>>>();
	private static readonly Dictionary<KeyValuePair<MethodInfo, Type>, Func<object, object>> invokers =
		new Dictionary<KeyValuePair<MethodInfo, Type>, Func<object, object>>();

	/// <summary>Registers members of TOwner that take no arguments and return TResult.</summary>
	public static void RegisterFunctionType<TOwner, TResult>()
	{
		Dictionary<Type, Func<MethodInfo, Func<object, object>>> byResult;
		if (!functionFactories.TryGetValue(typeof(TOwner), out byResult))
		{
			byResult = new Dictionary<Type, Func<MethodInfo, Func<object, object>>>();
			functionFactories.Add(typeof(TOwner), byResult);
		}
		byResult[typeof(TResult)] = method =>
		{
			Func<TOwner, TResult> function = (Func<TOwner, TResult>)Delegate.CreateDelegate(typeof(Func<TOwner, TResult>), method);
			return target => function((TOwner)target);
		};
	}

	/// <summary>Registers members of TOwner that take no arguments and return nothing.</summary>
	public static void RegisterActionType<TOwner>()
	{
		actionFactories[typeof(TOwner)] = method =>
		{
			Action<TOwner> action = (Action<TOwner>)Delegate.CreateDelegate(typeof(Action<TOwner>), method);
			return target =>
			{
				action((TOwner)target);
				return null;
			};
		};
	}

	/// <summary>Calls the argument-less member on the target and returns its result (null for none).</summary>
	public static object FastInvoke(this MethodInfo method, object target)
	{
		KeyValuePair<MethodInfo, Type> key = new KeyValuePair<MethodInfo, Type>(method, target == null ? null : target.GetType());
		Func<object, object> invoker;
		if (!invokers.TryGetValue(key, out invoker))
		{
			invoker = CreateInvoker(method, key.Value);
			invokers.Add(key, invoker);
		}
		return invoker(target);
	}

	private static Func<object, object> CreateInvoker(MethodInfo method, Type targetType)
	{
		if (!method.IsStatic && method.GetParameters().Length == 0)
		{
			for (Type owner = targetType; owner != null; owner = owner.BaseType)
			{
				Func<MethodInfo, Func<object, object>> factory = FindFactory(owner, method.ReturnType);
				if (factory != null && method.DeclaringType.IsAssignableFrom(owner))
				{
					try
					{
						return factory(method);
					}
					catch (ArgumentException)
					{
						break;
					}
				}
			}
		}
		object[] defaults = Array.ConvertAll(method.GetParameters(), p => p.DefaultValue);
		return target => method.Invoke(target, defaults);
	}

	private static Func<MethodInfo, Func<object, object>> FindFactory(Type owner, Type resultType)
	{
		Func<MethodInfo, Func<object, object>> factory;
		if (resultType == typeof(void))
		{
			return actionFactories.TryGetValue(owner, out factory) ? factory : null;
		}
		Dictionary<Type, Func<MethodInfo, Func<object, object>>> byResult;
		if (functionFactories.TryGetValue(owner, out byResult) && byResult.TryGetValue(resultType, out factory))
		{
			return factory;
		}
		return null;
	}
}
