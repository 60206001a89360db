/*
 * Sums, per property, the values read by reflection from a list of answers, along with their
 * squares, as double arrays for statistics.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using NumericalData.Systems;
using NumericalData.Exceptions;

namespace App.Statistics{
  internal static class PropertyStatisticsHelper{
    internal class TargetNameMatcher : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, NumericalData.GraphEntities.Points, NumericalData.GraphEntities.Points>, bool>{
      string name;
      internal TargetNameMatcher(string name){
        this.name = name;
      }
      public override bool Invoke(Tuple<string, NumericalData.GraphEntities.Points, NumericalData.GraphEntities.Points> tuple){
        return tuple.Item1 == name;
      }
    }
    internal static Tuple<double[], double[]> ComputeStatistics<T>(List<T> oneDimentionAnswers, List<T> answers, 
      PropertyInfo[] properties, double[] avgVals, double[] dispVals, int iterIndex) where T : BaseAnswer
    {
      // The loop carries recursion-style state: each pass folds the answer at iterIndex into new
      // sum and sum-of-squares arrays, and it returns once the index passes the end of
      // oneDimentionAnswers. For values 2 then 3, the results are 5 and 13.
      while(true){
        if(iterIndex > oneDimentionAnswers.Count -1){
          return new Tuple<double[], double[]>(avgVals, dispVals);
        }
        var currentProps = properties.Select(property => {
          double propVal;
          // Each value goes through ToString and double.TryParse, so one unparsable value aborts
          // the whole run with StatisticsAnswerHasInconvertibleProperties.
          var converts = double.TryParse(property.GetValue(answers[iterIndex], null).ToString(), out propVal);
          if(!converts){
            throw new StatisticsAnswerHasInconvertibleProperties();
          }
          return propVal;
        }).ToArray();
        var currentAvgVals = avgVals.Select((value, propIndex) => value + currentProps[propIndex]).ToArray();
        var currentStddVal = dispVals.Select((value, propIndex) => value + Math.Pow(currentProps[propIndex], 2.0)).ToArray();
        avgVals = currentAvgVals;
        dispVals = currentStddVal;
        iterIndex = iterIndex + 1;
      }
    }
    internal static Tuple<double[], double[]> ComputeStatisticsForProperty<T>(List<T> oneDimentionAnswers, 
      PropertyInfo[] properties, int propertyIndex) where T : BaseAnswer 
    {
      // Zero-filled arrays with one slot per property start the sums. The same list serves as both
      // answer lists, so an empty list returns these zeros.
      var emptyAvgVals = new double[properties.Length];
      var emptyDisVals = new double[properties.Length];
      return ComputeStatistics(oneDimentionAnswers, oneDimentionAnswers, 
        properties, emptyAvgVals, emptyDisVals, 0);
    }
  }
}
