using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The members view model bindings call by name: for each view model type, its argument-less
/// methods (functions) and its property getters, public or not, its base types' included. Build
/// fills the cache for every view model type; a lookup for a type not yet cached fills that type
/// first, so lookups may run while Build runs on another thread. An unknown name gives null.
/// </summary>
public class ViewModelMethodCache
{
	private const BindingFlags kDeclaredInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	private readonly object _lock = new object();
	private readonly Dictionary<Type, Dictionary<string, MethodInfo>> _functions = new Dictionary<Type, Dictionary<string, MethodInfo>>();
	private readonly Dictionary<Type, Dictionary<string, MethodInfo>> _properties = new Dictionary<Type, Dictionary<string, MethodInfo>>();

	public void Build()
	{
		Type[] types;
		try
		{
			types = typeof(ViewModelBase).Assembly.GetTypes();
		}
		catch (ReflectionTypeLoadException e)
		{
			types = e.Types;
		}
		foreach (Type type in types)
		{
			if (type != null && typeof(ViewModelBase).IsAssignableFrom(type))
			{
				CacheType(type);
			}
		}
	}

	public MethodInfo GetFunctionInfo(ViewModelBase caller, string functionName)
	{
		return Lookup(_functions, caller, functionName);
	}

	public MethodInfo GetPropertyInfo(ViewModelBase caller, string propertyName)
	{
		return Lookup(_properties, caller, propertyName);
	}

	private MethodInfo Lookup(Dictionary<Type, Dictionary<string, MethodInfo>> cache, ViewModelBase caller, string name)
	{
		if (caller == null || name == null)
		{
			return null;
		}
		Type type = caller.GetType();
		lock (_lock)
		{
			if (!cache.ContainsKey(type))
			{
				CacheTypeLocked(type);
			}
			MethodInfo method;
			return cache[type].TryGetValue(name, out method) ? method : null;
		}
	}

	private void CacheType(Type type)
	{
		lock (_lock)
		{
			if (!_functions.ContainsKey(type))
			{
				CacheTypeLocked(type);
			}
		}
	}

	/// <summary>
	/// Walks from the type to its bases, so a member declared nearer the type wins over a base's
	/// member of the same name.
	/// </summary>
	private void CacheTypeLocked(Type type)
	{
		Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>();
		Dictionary<string, MethodInfo> properties = new Dictionary<string, MethodInfo>();
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(kDeclaredInstance))
			{
				// A method whose arguments all have defaults is called as a binding calls it, with none.
				if (Array.TrueForAll(method.GetParameters(), p => p.IsOptional) && !method.IsSpecialName && !method.ContainsGenericParameters
				    && !functions.ContainsKey(method.Name))
				{
					functions.Add(method.Name, method);
				}
			}
			foreach (PropertyInfo property in t.GetProperties(kDeclaredInstance))
			{
				MethodInfo getter = property.GetGetMethod(true);
				if (getter != null && property.GetIndexParameters().Length == 0 && !properties.ContainsKey(property.Name))
				{
					properties.Add(property.Name, getter);
				}
			}
		}
		_functions[type] = functions;
		_properties[type] = properties;
	}
}
