/*
 * Wraps the reply to a create call. LoadJson reads a JSON-style dictionary, passes its "object"
 * entry to DataModelHelpers.LoadJsonOrDefault to fill Object as a T, and reads "location" with the
 * current Location as the fallback.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System;
  using System.Collections.Generic;
  
  public class CreatedObject<T> : ILoadJson where T : ILoadJson, new() {

    /**
     * The REST resource location of the newly created object.
     */
    public string Location;

    /**
     * The submitted newly created object.
     */
    public T Object;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      object objElem;
      // When "object" is absent, Object keeps its earlier value. A value that isn't a dictionary
      // reaches the helper as null, because of the `as` cast.
      if (dict.TryGetValue("object", out objElem)) {
		T objObject;
		DataModelHelpers.LoadJsonOrDefault<T>(objElem as Dictionary<string, object>, out objObject);
		Object = objObject;
      }
      Location = WellezoUtil.GetOrDefault(dict, "location", Location);
      return true;
    }

    
  }
}
