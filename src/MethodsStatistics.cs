/*
 * Turns batches of solver answers into per-property graphs of mean and standard deviation, plotted
 * against system dimension. SystemsSolvationsStatistics builds one system per setting for each
 * dimension from a matrix generator and solves it with every method. It collects the answers into
 * per-method, per-dimension lists and hands those lists to a helper that returns
 * StatisticsContainer objects. CalculateStatistics does the averaging for one method's lists. A
 * StatisticsContainer holds a method's work name and one (property name, mean graph, deviation
 * graph) triple per scanned property. The async entry point runs a deferred computation built from
 * the same parameters and reports through success, failure and cancel callbacks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NumericalData{
namespace Statistics{
[Serializable]
public class StatisticsContainer {
  /// <summary>
  /// When built by CalculateStatistics, entry i holds the work name, mean graph and deviation graph
  /// for the i-th scanned property.
  /// </summary>
  internal Tuple<string, GraphEntities.Points, GraphEntities.Points>[] tuplesByProperties;
  internal string methName;
  public Tuple<string, GraphEntities.Points, GraphEntities.Points>[] m_tuplesByProperties {
    get {
      return tuplesByProperties;
    }
  }
  public string m_methName {
    get {
      return methName;
    }
  }
  /// <summary>
  /// Item1 becomes the method name and Item2 the triple array, which is stored as given.
  /// </summary>
  public StatisticsContainer(Tuple<string, Tuple<string, GraphEntities.Points, GraphEntities.Points>[]> stats) {
    tuplesByProperties = stats.Item2;
    methName = stats.Item1;
  }
  public Tuple<string, GraphEntities.Points, GraphEntities.Points> this[int index] {
    get {
      return tuplesByProperties[index];
    }
  }
  /// <summary>
  /// TargetNameMatcher decides which triple matches name. An F# None option arrives as null, hence
  /// the null test. When nothing matches, the caller gets a pair of new empty Points rather than
  /// null.
  /// </summary>
  public Tuple<GraphEntities.Points, GraphEntities.Points> GetByName(string name) {
    Microsoft.FSharp.Core.FSharpOption<Tuple<string, GraphEntities.Points, GraphEntities.Points>> tupl;
    tupl = Microsoft.FSharp.Collections.ArrayModule.TryFind(new App.Statistics.PropertyStatisticsHelper.TargetNameMatcher(name),
                                                            tuplesByProperties);
    if (tupl != null) {
      return new Tuple<GraphEntities.Points, GraphEntities.Points>(tupl.Value.Item2, tupl.Value.Item3);
    }
    return new Tuple<GraphEntities.Points, GraphEntities.Points>(new GraphEntities.Points(), new GraphEntities.Points());
  }
}

public class MethodsStatistics {
  /// <summary>
  /// answers[j] holds the answers for dimension minDimention + j. The property list is read from
  /// the runtime type of answers[0][0], so the outer list and the first inner list must be
  /// non-empty, and every answer is scanned with that one property set. For each dimension the
  /// helper returns two arrays indexed like properties. The first, divided by the answer count,
  /// gives the mean point. The second, divided by the count and square-rooted, gives the deviation
  /// point.
  /// </summary>
  public static StatisticsContainer CalculateStatistics<T>(List<List<T>> answers, SolvationMethods.TraceableIterationMethod meth, int minDimention) where T : Systems.BaseAnswer {
    Type type;
    type = answers[0][0].GetType();
    PropertyInfo[] properties;
    properties = NumericalData.Reflection.AnswersReflection.GetScannableProperties(type);
    GraphEntities.Points[] funcGraphs;
    int length;
    length = properties.Length;
    GraphEntities.Points[] funcPoints;
    // Means and deviations get separate arrays of empty graphs, so index i in both refers to
    // properties[i].
    funcPoints = new GraphEntities.Points[length];
    for (int index = 0; index <= length - 1; ++index) {
      funcPoints[index] = new GraphEntities.Points();
    }
    funcGraphs = funcPoints;
    GraphEntities.Points[] dispGraphs;
    length = properties.Length;
    GraphEntities.Points[] dispPoints;
    dispPoints = new GraphEntities.Points[length];
    for (int index = 0; index <= length - 1; ++index) {
      dispPoints[index] = new GraphEntities.Points();
    }
    dispGraphs = dispPoints;
    for (int j = 0; j <= answers.Count - 1; ++j) {
      Tuple<double[], double[]> tempTuple1;
      double[] ExpVals, Deviations;
      double Count;
      double dimension;
      tempTuple1 = App.Statistics.PropertyStatisticsHelper.ComputeStatisticsForProperty<T>(answers[j], properties,
                                                                                          properties.Length);
      Deviations = tempTuple1.Item2;
      ExpVals = tempTuple1.Item1;
      Count = answers[j].Count;
      // Worked example: with minDimention 3 and j = 2, the x coordinate is 5. If a property's two
      // sums are 12 and 8 over 4 answers, the points are (5, 3) and (5, sqrt(2) ≈ 1.414).
      dimension = j + minDimention;
      for (int i = 0; i <= funcGraphs.Length - 1; ++i) {
        GraphEntities.Points currGraph;
        GraphEntities.Point currPoint;
        currGraph = funcGraphs[i];
        // If answers[j] is empty, Count is zero and these divisions yield NaN or infinity instead
        // of throwing.
        currPoint = new GraphEntities.Point(dimension, ExpVals[i] / Count);
        currGraph.m_points.Add(currPoint);
        currGraph = dispGraphs[i];
        currPoint = new GraphEntities.Point(dimension, Math.Sqrt(Deviations[i] / Count));
        currGraph.m_points.Add(currPoint);
      }
    }
    string[] workNames;
    workNames = NumericalData.Reflection.AnswersReflection.ExecutePropertiesWorkNames(properties);
    // Zip3 needs equal lengths. workNames, funcGraphs and dispGraphs all have properties.Length
    // entries, in the same order. The container's name comes from the method's work-name
    // attribute, or "Unnamed Method" when the attribute is absent.
    return new StatisticsContainer(new Tuple<string, Tuple<string, GraphEntities.Points, GraphEntities.Points>[]>(NumericalData.Reflection.ReflectOps.GetWorkName(meth),
                                                                                                                 Microsoft.FSharp.Collections.ArrayModule.Zip3(workNames,
                                                                                                                                                               funcGraphs,
                                                                                                                                                               dispGraphs)));
  }
}

public class SystemsSolvationsStatistics {
  /// <summary>
  /// Runs synchronously with a DiagonalDominanceGenerator as the matrix generator. It returns only
  /// after every dimension and system has been solved, and it calls intermediateWatcher after each
  /// system.
  /// </summary>
  public static StatisticsContainer[] GetStatisticsForFunctions(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero, Action<int, int, object> intermediateWatcher, object refresher, SolvationMethods.TraceableIterationMethod[] methods) {
    StatisticsContainer[] stats;
    stats = GetStatisticsForTraceableIterationMethods(minDimention, maxDimention, amountOfSystemsPerDimention, accuracy, methods,
                                                      maxIterations, startVectorIsZero, new App.Statistics.SolverBatch.DiagonalDominanceGenerator(),
                                                      intermediateWatcher, refresher);
    return stats;
  }
  /// <summary>
  /// Delay keeps the computation from running until StartWithContinuations starts it, and
  /// TryCancelled attaches the cancel handler. The three delegates are wrapped as F# functions. The
  /// returned source's token is the one the computation runs under, so calling Cancel on it
  /// requests cancellation, which is reported through asyncCancel.
  /// </summary>
  public static System.Threading.CancellationTokenSource AsyncGetStatisticsForFunctions(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero, Action<int, int, object> intermediateWatcher, object refresher, SolvationMethods.TraceableIterationMethod[] methods, Action<StatisticsContainer[]> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel) {
    Microsoft.FSharp.Core.FSharpFunc<StatisticsContainer[], Microsoft.FSharp.Core.Unit> successContinuation;
    successContinuation = new App.Statistics.SolverBatch.AsyncSuccessContinuation(asyncSuccess);
    Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> failContinuation;
    failContinuation = new App.Statistics.SolverBatch.AsyncFailContinuation(asyncFail);
    Microsoft.FSharp.Core.FSharpFunc<OperationCanceledException, Microsoft.FSharp.Core.Unit> cancelContinuation;
    cancelContinuation = new App.Statistics.SolverBatch.AsyncCancelContinuation(asyncCancel);
    Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]> funcAsync;
    funcAsync =
    Microsoft.FSharp.Control.FSharpAsync.TryCancelled(
      Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new App.Statistics.SolverBatch.StatisticsAsyncComputation
      (minDimention, maxDimention, amountOfSystemsPerDimention, accuracy, maxIterations, startVectorIsZero,
       intermediateWatcher, refresher, methods)),
      cancelContinuation);
    System.Threading.CancellationTokenSource tokenSource;
    tokenSource = new System.Threading.CancellationTokenSource();
    Microsoft.FSharp.Control.FSharpAsync.StartWithContinuations(funcAsync,
                                                                successContinuation,
                                                                failContinuation,
                                                                cancelContinuation,
                                                                Microsoft.FSharp.Core.FSharpOption<System.Threading.CancellationToken>.Some(tokenSource.Token));
    return tokenSource;
  }
  internal static StatisticsContainer[] GetStatisticsForTraceableIterationMethods(int minDim,
                                                                                  int maxDim,
                                                                                  int sysPerDim,
                                                                                  double accur,
                                                                                  SolvationMethods.TraceableIterationMethod[] methods,
                                                                                  int maxIterations,
                                                                                  bool startVectorIsZero,
                                                                                  Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<double, SquareMatrix>> matrGenMethod,
                                                                                  Action<int, int, object> intermediateWatcher,
                                                                                  object refresher) {
    // The loop below indexes localLists[iMeth][i]. It therefore relies on the helper returning one
    // entry per method, in the order of methods, each with at least maxDim - minDim + 1 inner
    // lists.
    List<List<Systems.DiagnosticsAnswer>>[] localLists;
    localLists =
    Microsoft.FSharp.Collections.SeqModule.ToArray<List<List<Systems.DiagnosticsAnswer>>>(
      App.Statistics.SolverBatch.MatrixMethodsDiagnoticsResultsForOneSetting(minDim, maxDim, accur, maxIterations, methods, startVectorIsZero));
    for (int i = 0; i <= maxDim - minDim; ++i) {
      for (int j = 0; j <= sysPerDim - 1; ++j) {
        double funcProcess;
        int funcDimention;
        SquareMatrix matrix;
        Systems.SLAE system;
        // The j-th system of every dimension gets the parameter j + 5 (5 for j = 0). The same
        // value feeds both the matrix generator and the right-hand vector.
        funcProcess = j + 5d;
        funcDimention = i + minDim;
        // InvokeFast applies the curried generator to the dimension and the parameter in one call.
        matrix = Microsoft.FSharp.Core.FSharpFunc<int, double>.InvokeFast<SquareMatrix>(matrGenMethod, funcDimention, funcProcess);
        system = new Systems.SLAE(matrix, Vector.Generate(funcDimention, funcProcess));
        // Every method solves the same system, so position k of each method's list for a dimension
        // refers to the same system.
        for (int iMeth = 0; iMeth <= localLists.Length - 1; ++iMeth) {
          localLists[iMeth][i].Add(App.Statistics.SolverBatch.SolveWithDiagnostics(system, accur, startVectorIsZero, maxIterations, methods[iMeth]));
        }
        // Reports the current dimension and the 1-based count of systems finished for it, passing
        // refresher through unchanged.
        intermediateWatcher.Invoke(funcDimention, j + 1, refresher);
      }
    }
    // Turns the filled lists into the returned containers. localLists and the false flag go to the
    // helper as given.
    return Microsoft.FSharp.Collections.SeqModule.ToArray<StatisticsContainer>(
             App.Statistics.SolverBatch.ReturnStatisticsForMethodForOneSetting(minDim, maxDim, accur, maxIterations, methods, startVectorIsZero, false, localLists));
  }
}
}
}
