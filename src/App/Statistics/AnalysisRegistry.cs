/*
 * Reflection helpers for choosing solver types and answer properties. The nested classes are F#
 * function objects used as predicates on types or properties. The static methods build a solver
 * from its type and read an analysis name from attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NumericalData.Attributes;
using NumericalData.Reflection;
using NumericalData.Systems;
using NumericalData.SolvationMethods.Async;
using NumericalData.SolvationMethods;

namespace App.Statistics{
  internal static class AnalysisRegistry{
    /// <summary>
    /// Matches only direct subclasses of TraceableIterationMethod, whereas the subtype filter below
    /// accepts descendants at any depth.
    /// </summary>
    internal class TraceableBaseTypeFilter : Microsoft.FSharp.Core.FSharpFunc<Type, bool>{
      public override bool Invoke(Type type){
        return type.BaseType == typeof(TraceableIterationMethod);
      }
    }
    internal class TraceableSubtypeFilter : Microsoft.FSharp.Core.FSharpFunc<Type, bool>{
      public override bool Invoke(Type type){
        return type.IsSubclassOf(typeof(TraceableIterationMethod));
      }
    }
    internal class AsyncSolvableInterfaceFilter : Microsoft.FSharp.Core.FSharpFunc<Type, bool>{
      public override bool Invoke(Type type){
        return typeof(IAsyncSolvable<DiagnosticsAnswer>).IsAssignableFrom(type);
      }
    }
    internal class AnalyzableConvertiblePropertyFilter : Microsoft.FSharp.Core.FSharpFunc<System.Reflection.PropertyInfo, bool>{
      public override bool Invoke(System.Reflection.PropertyInfo property){
        // A property passes only if it carries the work-name attribute itself, without searching
        // inherited declarations, and its type implements IConvertible.
        return property.IsDefined(typeof(PropertyAnalysisWorkName), false)
          && typeof(IConvertible).IsAssignableFrom(property.PropertyType);
      }
    }
    internal static void RegisterWorkMethod(Dictionary<string,IAsyncSolvable<DiagnosticsAnswer>> dict, Type methType){
      // The type's first constructor must take no arguments, and the instance must be both an
      // IterationMethod and an IAsyncSolvable or a cast throws; Dictionary.Add throws on a
      // duplicate work name.
      var instance = methType.GetConstructors()[0].Invoke(new object[]{});
      var unBoxed = (IterationMethod) instance;
      dict.Add(ReflectOps.GetWorkName(unBoxed), (IAsyncSolvable<DiagnosticsAnswer>) instance);
    }
    internal static string GetAnalysisWorkName(object[] attribs) {
      var foundVal = attribs.FirstOrDefault(item => item.GetType().Equals(typeof(PropertyAnalysisWorkName)));
      if(foundVal != null){
        return ((PropertyAnalysisWorkName) foundVal).AnalysisName;
      }else{
        return "";
      }
    }
  }
}
