using System;
using System.Globalization;

public static partial class SVProtoSerializer2Overrides {
  /// <summary>
  /// Splits a dotted override path: returns the leading field number and puts the rest of the
  /// path (empty when there is none) in subfield. "24.3" gives 24 and "3".
  /// </summary>
  private static int SplitField(string field, out string subfield) {
    return int.Parse(SplitFieldString(field, out subfield), CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Like SplitField, but the leading segment is returned as text, for string dictionary keys.
  /// </summary>
  private static string SplitFieldString(string field, out string subfield) {
    int dot = field.IndexOf('.');
    if (dot < 0) {
      subfield = string.Empty;
      return field;
    }
    subfield = field.Substring(dot + 1);
    return field.Substring(0, dot);
  }

  /// <summary>
  /// Overrides a field of a record of any type through the overload written for its type; null
  /// (no field changed) where there is none.
  /// </summary>
  public static string OverrideValue(this ProtoData pd, string field, object val) {
    System.Reflection.MethodInfo method = typeof(SVProtoSerializer2Overrides).GetMethod("OverrideValue", new Type[] { pd.GetType(), typeof(string), typeof(object) });
    if (method == null || method.GetParameters()[0].ParameterType == typeof(ProtoData)) {
      return null;
    }
    return (string)method.Invoke(null, new object[] { pd, field, val });
  }

  /// <summary>
  /// Field 2 is the setting's value, marked overridden so that a value that does not parse falls
  /// back to the original; field 3 is its expression, the rest of the path going to the expression.
  /// </summary>
  public static string OverrideValue(this ProtoSetting pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 2:
      pd.stringValue = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      pd.isOverridden = true;
      ret = "stringValue";
      break;
    case 3:
      ret = "expressionValue:" + pd.expressionValue.OverrideValue(subfield, val);
      break;
    }
    return ret;
  }

  /// <summary>
  /// Field 1 is the token stream; the next path segment is the index of the token to replace.
  /// </summary>
  public static string OverrideValue(this ProtoExpression pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      int index = SplitField(subfield, out subfield);
      pd.rpnStream[index] = (string)val;
      ret = "rpnStream.1";
      break;
    }
    return ret;
  }
}
