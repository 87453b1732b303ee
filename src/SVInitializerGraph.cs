using System;
using System.Collections.Generic;

/// <summary>
/// The dependency graph of startup steps. A node is an initializer or any object it depends on.
/// A dependency given as a Type stands for every initializer of an object of that type, so
/// depending on typeof(Foo) waits for Foo's initializers; a dependency with no initializers is
/// done at once.
/// </summary>
public class SVInitializerGraph
{
	private readonly List<object> nodes = new List<object>();
	private readonly Dictionary<object, List<object>> dependencies = new Dictionary<object, List<object>>();

	public void AddInitializer(SVInitializerCoroutine initializer, params object[] dependsOn)
	{
		List<object> deps = AddNode(initializer);
		if (dependsOn != null)
		{
			foreach (object dependency in dependsOn)
			{
				if (dependency != null && !deps.Contains(dependency))
				{
					AddNode(dependency);
					deps.Add(dependency);
				}
			}
		}
		// The owner's type is done once each of its initializers is.
		List<object> ownerDeps = AddNode(OwnerType(initializer));
		ownerDeps.Add(initializer);
	}

	/// <summary>A node can run once every node it depends on has finished.</summary>
	public bool CanRun(HashSet<object> finished, object node)
	{
		List<object> deps;
		if (!dependencies.TryGetValue(node, out deps))
		{
			return true;
		}
		foreach (object dependency in deps)
		{
			if (!finished.Contains(dependency))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every node, each after the nodes it depends on. Throws when the dependencies form a cycle.
	/// </summary>
	public List<object> TopologicalSort()
	{
		List<object> sorted = new List<object>(nodes.Count);
		Dictionary<object, bool> visiting = new Dictionary<object, bool>();
		foreach (object node in nodes)
		{
			Visit(node, visiting, sorted);
		}
		return sorted;
	}

	private void Visit(object node, Dictionary<object, bool> visiting, List<object> sorted)
	{
		bool inProgress;
		if (visiting.TryGetValue(node, out inProgress))
		{
			if (inProgress)
			{
				throw new Exception("SVInitializerGraph: dependency cycle at " + Name(node));
			}
			return;
		}
		visiting[node] = true;
		foreach (object dependency in dependencies[node])
		{
			Visit(dependency, visiting, sorted);
		}
		visiting[node] = false;
		sorted.Add(node);
	}

	public static string NodeName(SVInitializerCoroutine initializer)
	{
		return OwnerType(initializer).Name + "." + initializer.Method.Name;
	}

	private static Type OwnerType(SVInitializerCoroutine initializer)
	{
		return initializer.Target != null ? initializer.Target.GetType() : initializer.Method.DeclaringType;
	}

	private static string Name(object node)
	{
		SVInitializerCoroutine initializer = node as SVInitializerCoroutine;
		return initializer != null ? NodeName(initializer) : node.ToString();
	}

	private List<object> AddNode(object node)
	{
		List<object> deps;
		if (!dependencies.TryGetValue(node, out deps))
		{
			deps = new List<object>();
			dependencies.Add(node, deps);
			nodes.Add(node);
		}
		return deps;
	}
}
