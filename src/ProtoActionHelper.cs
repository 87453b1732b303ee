/*
 * Collects every type in UnityScriptHelper.Assemblies deriving from SVProtoActionController,
 * excluding that base itself; SVActionSequence matches action names against these types.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Reflection;
using System.Collections.Generic;

//-----------------------
public static class ProtoActionHelper
{
	public static Type[] GetActionTypes()
	{
		Type baseType = typeof(SVProtoActionController);
		
		Func<Assembly, IEnumerable<Type>> assemblyTypeFinder = (x => x.GetTypes());

		IEnumerable<Type> allTypes = UnityScriptHelper.Assemblies.SelectMany(assemblyTypeFinder);

		IEnumerable<Type> allSubTypes = allTypes.Where(x => x.IsSubclassOf(baseType));
		return allSubTypes.ToArray<Type>();
	}
}
