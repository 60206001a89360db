/*
 * Reflection helpers that name solver methods and answer properties through attributes, and find
 * solver types in assemblies. GetWorkName reads the SolvationMethodAnalysisWorkName attribute from
 * a method's runtime type. AnswersReflection picks answer properties with a filter object and
 * pairs their work names with their values. SolvationMethodsReflection filters an assembly's
 * exported types and registers the async-capable ones in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NumericalData{
namespace Reflection{
/// <summary>
/// Computes the method's work name once, at construction, and keeps it next to the method.
/// </summary>
public class MethodInfoContainer {
  internal SolvationMethods.IterationMethod iterationMethod;
  internal string workName;
  public SolvationMethods.IterationMethod m_meth {
    get {
      return iterationMethod;
    }
  }
  public string m_methWorkName {
    get {
      return workName;
    }
  }
  public MethodInfoContainer(SolvationMethods.IterationMethod meth) {
    iterationMethod = meth;
    workName = ReflectOps.GetWorkName(meth);
  }
}

public class ReflectOps {
  /// <summary>
  /// inherit is false, so attributes declared only on base classes are ignored. If several
  /// attributes are present, the first returned wins. With none, the fixed "Unnamed Method" is
  /// returned.
  /// </summary>
  public static string GetWorkName(SolvationMethods.IterationMethod meth) {
    Type type;
    type = meth.GetType();
    string[] workNames;
    object[] attributesPriv;
    attributesPriv = Attribute.GetCustomAttributes(type, typeof(Attributes.SolvationMethodAnalysisWorkName), false);
    int length;
    length = attributesPriv.Length;
    string[] names;
    names = new string[length];
    for (int index = 0; index <= length - 1; ++index) {
      object attribute;
      attribute = attributesPriv[index];
      names[index] = ((Attributes.SolvationMethodAnalysisWorkName)attribute).AnalysisName;
    }
    workNames = names;
    if (workNames.Length == 0) {
      return "Unnamed Method";
    }
    return workNames[0];
  }
}

public class SolvationMethodsReflection {
  /// <summary>
  /// Scans the assembly that defines TraceableIterationMethod with TraceableBaseTypeFilter. The
  /// overload below uses a different filter, TraceableSubtypeFilter, on a caller-supplied assembly.
  /// </summary>
  public static Type[] GetIterationMethods() {
    Assembly currAssembly;
    currAssembly = Assembly.GetAssembly(typeof(SolvationMethods.TraceableIterationMethod));
    return Microsoft.FSharp.Collections.ArrayModule.Filter<Type>(new App.Statistics.AnalysisRegistry.TraceableBaseTypeFilter(),
                                        currAssembly.GetExportedTypes());
  }
  public static Type[] GetIterationMethods(Assembly assembly) {
    return Microsoft.FSharp.Collections.ArrayModule.Filter<Type>(new App.Statistics.AnalysisRegistry.TraceableSubtypeFilter(),
                                        assembly.GetExportedTypes());
  }
  public static Type[] GetAsyncableTraceableIterationMethods() {
    return Microsoft.FSharp.Collections.ArrayModule.Filter<Type>(new App.Statistics.AnalysisRegistry.AsyncSolvableInterfaceFilter(),
                                              GetIterationMethods());
  }
  /// <summary>
  /// Builds a new dictionary on each call and lets RegisterWorkMethod decide the key and value for
  /// each async-capable type.
  /// </summary>
  public static Dictionary<string, SolvationMethods.Async.IAsyncSolvable<Systems.DiagnosticsAnswer>> GetAsyncableTraceableIterationMethodsDictionary() {
    Dictionary<string, SolvationMethods.Async.IAsyncSolvable<Systems.DiagnosticsAnswer>> dict;
    dict = new Dictionary<string, SolvationMethods.Async.IAsyncSolvable<Systems.DiagnosticsAnswer>>();
    Type[] methodTypes;
    methodTypes = GetAsyncableTraceableIterationMethods();
    foreach (var methodType in methodTypes) {
      App.Statistics.AnalysisRegistry.RegisterWorkMethod(dict, methodType);
    }
    return dict;
  }
}

public class AnswersReflection {
  /// <summary>
  /// Values and work names both come from flds, so index i of each refers to the same property. A
  /// property holding null makes ToString throw. Two properties with the same work name make
  /// dict.Add throw ArgumentException.
  /// </summary>
  public static Dictionary<string, string> GetNameValuesDictionary<T>(T ans) where T : Systems.BaseAnswer {
    Dictionary<string, string> dict;
    dict = new Dictionary<string, string>();
    PropertyInfo[] flds;
    flds = GetScannableProperties(ans.GetType());
    string[] strs;
    int length;
    length = flds.Length;
    string[] values;
    values = new string[length];
    for (int index = 0; index <= length - 1; ++index) {
      PropertyInfo property;
      property = flds[index];
      values[index] = property.GetValue(ans, null).ToString();
    }
    strs = values;
    string[] workNames;
    workNames = ExecutePropertiesWorkNames(flds);
    for (int i = 0; i <= workNames.Length - 1; ++i) {
      dict.Add(workNames[i], strs[i]);
    }
    return dict;
  }
  /// <summary>
  /// Starts from the type's public properties and keeps those accepted by
  /// AnalyzableConvertiblePropertyFilter. Callers pair the result with names and statistics by
  /// position within one call.
  /// </summary>
  public static PropertyInfo[] GetScannableProperties(Type ansType) {
    return Microsoft.FSharp.Collections.ArrayModule.Filter<PropertyInfo>(new App.Statistics.AnalysisRegistry.AnalyzableConvertiblePropertyFilter(),
                                              ansType.GetProperties());
  }
  /// <summary>
  /// Null input throws ArgumentNullException. names[i] is derived by GetAnalysisWorkName from the
  /// attributes declared on properties[i] itself, not inherited ones.
  /// </summary>
  public static string[] ExecutePropertiesWorkNames(PropertyInfo[] properties) {
    if (properties == null) {
      throw new ArgumentNullException("properties");
    }
    object[][] attributesPrivs;
    int length;
    length = properties.Length;
    object[][] attributeSets;
    attributeSets = new object[length][];
    for (int index = 0; index <= length - 1; ++index) {
      PropertyInfo property;
      property = properties[index];
      attributeSets[index] = property.GetCustomAttributes(false);
    }
    attributesPrivs = attributeSets;
    length = attributesPrivs.Length;
    string[] names;
    names = new string[length];
    for (int index = 0; index <= length - 1; ++index) {
      object[] attributes;
      attributes = attributesPrivs[index];
      names[index] = App.Statistics.AnalysisRegistry.GetAnalysisWorkName(attributes);
    }
    return names;
  }
}
}
}
