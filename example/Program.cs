/*
 * Takes the method instances out of the name-keyed dictionary and passes the same array first to a
 * synchronous batch and then to a background one. It prints each property as a graph whose x
 * values are dimensions and whose two y series are the mean and the root mean square. The main
 * thread blocks on one event that all three background continuations set, so the process cannot
 * exit before the background run reports.
 */
using System;
using System.Linq;
using System.Threading;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;

// Runs the library's jobs as a caller does: lists its iteration methods, gathers their statistics
// on dimensions 3 to 6, first synchronously, then in the background.
public static class Program {
  public static void Main() {
    var dict = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary();
    Console.WriteLine("Iteration methods: " + string.Join(", ", dict.Keys));
    TraceableIterationMethod[] methods = dict.Values.Cast<TraceableIterationMethod>().ToArray();

    // Arguments: dimensions 3 to 6, four systems per dimension, accuracy 1e-6, at most 1000
    // iterations and a zero start vector. The watcher runs after each solved system, and the
    // refresher passed to it is null.
    StatisticsContainer[] stats = SystemsSolvationsStatistics.GetStatisticsForFunctions(3, 6, 4, 1e-6, 1000, true,
      (dimension, number, refresher) => Console.WriteLine("  dimension " + dimension + ": system " + number + " solved"),
      null, methods);
    foreach (StatisticsContainer stat in stats) {
      Console.WriteLine(stat.m_methName);
      foreach (var property in stat.m_tuplesByProperties) {
        var graphs = stat.GetByName(property.Item1);
        Console.WriteLine("  " + property.Item1 + " (dimension: mean, root mean square)");
        // Both graphs of a property are built over the same dimensions, so index i pairs a mean
        // with its root mean square.
        for (int i = 0; i < graphs.Item1.m_points.Count; ++i) {
          Console.WriteLine("    {0}: {1:G6}, {2:G6}", graphs.Item1.m_points[i].m_x, graphs.Item1.m_points[i].m_y,
                            graphs.Item2.m_points[i].m_y);
        }
      }
    }

    var done = new ManualResetEventSlim();
    SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(3, 6, 4, 1e-6, 1000, true, (dimension, number, refresher) => { },
      null, methods,
      result => {
        Console.WriteLine("Background run: mean iterations at dimension 6: " + string.Join(", ",
          result.Select(stat => stat.m_methName + " " + stat.GetByName("Iterations").Item1.m_points.Last().m_y)));
        done.Set();
      },
      exc => { Console.WriteLine("Background run failed: " + exc.Message); done.Set(); },
      exc => { Console.WriteLine("Background run cancelled: " + exc.Message); done.Set(); });
    done.Wait();
  }
}
