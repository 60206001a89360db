/*
 * xUnit tests of the statistics layer: the per-dimension mean and root mean square of answer
 * properties, the container's lookups, and the synchronous and background batches over generated
 * systems. The batch tests check the order of watcher calls and that a throwing method yields a
 * fixed failure answer instead of stopping the run. They also check that the background batch
 * routes its result, a watcher exception or a cancellation to its success, failure or cancellation
 * continuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NumericalData.Exceptions;
using NumericalData.GraphEntities;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests{
public class StatisticsTests {
  /// <summary>
  /// Operations are ten times the iterations, so the operation graph is the iteration graph scaled
  /// by ten.
  /// </summary>
  static DiagnosticsAnswer MadeAnswer(int iterations, double error) {
    return new DiagnosticsAnswer(new Answer(new Vector(new double[] { 0 }), iterations, error, 1e-3), TimeSpan.Zero, 10 * iterations);
  }

  static double[][] Graph(Points points) {
    // Rounding to nine places lets computed square roots compare exactly.
    return points.m_points.Select(point => new[] { point.m_x, Math.Round(point.m_y, 9) }).ToArray();
  }

  [Fact]
  public void CalculateStatisticsGivesMeanAndRootMeanSquarePerDimension() {
    var answers = new List<List<DiagnosticsAnswer>> {
      new List<DiagnosticsAnswer> { MadeAnswer(2, 0.1), MadeAnswer(4, 0.3) },
      new List<DiagnosticsAnswer> { MadeAnswer(6, 0.2) }
    };
    // The outer lists are successive dimensions starting at the given 3, so the second list is
    // dimension 4.
    StatisticsContainer stats = MethodsStatistics.CalculateStatistics(answers, new JacobiMethod(), 3);
    Assert.Equal("Jacobi", stats.m_methName);
    var iterations = stats.GetByName("Iterations");
    // At dimension 3 the mean of 2 and 4 is 3 and the root mean square is sqrt((4 + 16) / 2) =
    // sqrt(10); a single answer at dimension 4 gives 6 for both.
    Assert.Equal(new[] { new[] { 3.0, 3.0 }, new[] { 4.0, 6.0 } }, Graph(iterations.Item1));
    Assert.Equal(new[] { new[] { 3.0, Math.Round(Math.Sqrt(10.0), 9) }, new[] { 4.0, 6.0 } }, Graph(iterations.Item2));
    // Error means are (0.1 + 0.3) / 2 = 0.2 and 0.2.
    Assert.Equal(new[] { new[] { 3.0, 0.2 }, new[] { 4.0, 0.2 } }, Graph(stats.GetByName("Error").Item1));
    Assert.Equal(new[] { new[] { 3.0, 30.0 }, new[] { 4.0, 60.0 } }, Graph(stats.GetByName("Operations").Item1));

    var flags = new List<List<FlagAnswer>> { new List<FlagAnswer> { new FlagAnswer() } };
    // A bool property's text cannot be read as a double, so the calculation throws.
    Assert.Throws<StatisticsAnswerHasInconvertibleProperties>(() => MethodsStatistics.CalculateStatistics(flags, new JacobiMethod(), 3));
  }

  [Fact]
  public void ContainerFindsPropertiesByNameAndIndex() {
    Points means = new Points(), deviations = new Points();
    var stats = new StatisticsContainer(Tuple.Create("Method", new[] { Tuple.Create("Error", means, deviations) }));
    Assert.Same(means, stats.GetByName("Error").Item1);
    Assert.Same(deviations, stats.GetByName("Error").Item2);
    Assert.Equal("Error", stats[0].Item1);
    // An unknown name gives two empty graphs rather than an exception.
    var unknown = stats.GetByName("Time");
    Assert.Empty(unknown.Item1.m_points);
    Assert.Empty(unknown.Item2.m_points);
  }

  [Fact]
  public void BatchSolvesGeneratedSystemsWithEveryMethod() {
    var watched = new List<string>();
    object refresher = new object();
    // The refresher object is handed unchanged to every watcher call. Calls run dimension by
    // dimension, with systems numbered from 1.
    StatisticsContainer[] stats = SystemsSolvationsStatistics.GetStatisticsForFunctions(3, 5, 2, 1e-6, 1000, true,
      (dimension, number, passed) => { Assert.Same(refresher, passed); watched.Add(dimension + ":" + number); }, refresher,
      new TraceableIterationMethod[] { new JacobiMethod(), new GaussSeidelMethod(), new ThrowingMethod() });
    Assert.Equal(new[] { "3:1", "3:2", "4:1", "4:2", "5:1", "5:2" }, watched);
    Assert.Equal(new[] { "Jacobi", "Gauss-Seidel", "Unnamed Method" }, stats.Select(stat => stat.m_methName));
    foreach (var stat in stats.Take(2)) {
      Assert.Equal(new[] { 3.0, 4.0, 5.0 }, stat.GetByName("Error").Item1.m_points.Select(point => point.m_x));
      Assert.All(stat.GetByName("Error").Item1.m_points, point => Assert.InRange(point.m_y, 0.0, 1e-6));
      Assert.All(stat.GetByName("Iterations").Item1.m_points, point => Assert.InRange(point.m_y, 2.0, 999.0));
    }
    // the failing method's answers are the failure answer
    Assert.All(stats[2].GetByName("Iterations").Item2.m_points, point => Assert.Equal(1000.0, point.m_y));
    Assert.All(stats[2].GetByName("Error").Item1.m_points, point => Assert.Equal(100.0, point.m_y));
    Assert.All(stats[2].GetByName("Operations").Item1.m_points, point => Assert.Equal(1000000.0, point.m_y));
  }

  static CancellationTokenSource StartBatch(Action<int, int, object> watcher, Action<StatisticsContainer[]> success,
                                            Action<Exception> fail, Action<OperationCanceledException> cancel) {
    // Dimensions 3 and 4 with two systems each give four watcher calls; the returned source
    // cancels the run.
    return SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(3, 4, 2, 1e-6, 1000, false, watcher, null,
      new TraceableIterationMethod[] { new JacobiMethod(), new GaussSeidelMethod() }, success, fail, cancel);
  }

  [Fact]
  public void AsyncBatchHandsItsResultToTheSuccessContinuation() {
    var done = new ManualResetEventSlim();
    StatisticsContainer[] result = null;
    int watched = 0;
    // Interlocked, because the watcher may run off the test thread.
    StartBatch((dimension, number, refresher) => Interlocked.Increment(ref watched),
               stats => { result = stats; done.Set(); }, exc => done.Set(), exc => done.Set());
    // A bounded wait stops a hung batch from blocking the test run forever.
    Assert.True(done.Wait(30000));
    Assert.Equal(4, watched);
    Assert.Equal(new[] { "Jacobi", "Gauss-Seidel" }, result.Select(stat => stat.m_methName));
    Assert.Equal(new[] { 3.0, 4.0 }, result[0].GetByName("Iterations").Item1.m_points.Select(point => point.m_x));
  }

  [Fact]
  public void AsyncBatchReportsFailureAndCancellation() {
    var failed = new ManualResetEventSlim();
    Exception failure = null;
    // A throwing watcher sends its exception to the failure continuation.
    StartBatch((dimension, number, refresher) => { throw new InvalidOperationException("watcher broke"); },
               stats => { }, exc => { failure = exc; failed.Set(); }, exc => { });
    Assert.True(failed.Wait(30000));
    Assert.Equal("watcher broke", failure.Message);

    var cancelled = new ManualResetEventSlim();
    var released = new ManualResetEventSlim();
    bool succeeded = false;
    // The watcher blocks until released, so the run is still in progress when Cancel is called.
    CancellationTokenSource tokenSource = StartBatch((dimension, number, refresher) => released.Wait(30000),
                                                     stats => succeeded = true, exc => { }, exc => cancelled.Set());
    tokenSource.Cancel();
    Assert.True(cancelled.Wait(30000));
    // Releasing the event after cancellation lets the blocked watcher return.
    released.Set();
    Assert.False(succeeded);
  }
}
}
