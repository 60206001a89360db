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
    internal static void RegisterWorkMethod(Dictionary<string,IAsyncSolvable<DiagnosticsAnswer>> dict, Type methType){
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
