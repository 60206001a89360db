/*
 * Bridges the synchronous statistics and diagnostics routines of the numerical library into F#
 * async workflows and function values. SolveStatisticsAsync runs one synchronous statistics run
 * through a delegate and turns that delegate's BeginInvoke/EndInvoke pair into an FSharpAsync.
 * StatisticsAsyncComputation stores the run settings and builds that async afresh each time it is
 * invoked, and TakeRawDataStatisticsFrom hands it out as a unit-to-async function. Small closure
 * classes adapt C# delegates to F# function types, and a generator produces random matrices in
 * which each diagonal entry outweighs the rest of its row. The remaining helpers time a single
 * traced solve and lay out per-method, per-dimension answer lists and their statistics.
 */
using System;
using System.Collections.Generic;
using NumericalData.Statistics;
using NumericalData.SolvationMethods;
using NumericalData.Systems;

namespace App.Statistics
{
    internal static class SolverBatch
    {
        /// <summary>
        /// An F# two-argument function: it takes the dimension and the value passed on to
        /// Vector.RandomValue, and returns a random square matrix whose every diagonal entry is
        /// larger in absolute value than the rest of its row.
        /// </summary>
        internal class DiagonalDominanceGenerator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, double, NumericalData.SquareMatrix>
        {
            public override NumericalData.SquareMatrix Invoke(int dimention, double process)
            {
                double[,] values = new double[dimention, dimention];
                // With dimention 0 the loops never run, and an empty 0×0 array is passed to
                // SquareMatrix.
                for (int i = 0; i < dimention; i++)
                {
                    // The sum is reset for each row, so each diagonal depends only on its own
                    // row's off-diagonal magnitudes.
                    double offDiagonalSum = 0.0;
                    for (int j = 0; j < dimention; j++)
                    {
                        // Off-diagonal cells are filled first so the row sum is known before the
                        // diagonal is set. For example, a 2×2 row whose off-diagonal value is -3
                        // gets a diagonal of at least 3 + 1 = 4.
                        if (j != i)
                        {
                            values[i, j] = NumericalData.Vector.RandomValue(process);
                            offDiagonalSum += Math.Abs(values[i, j]);
                        }
                    }
                    // strictly greater than the sum of the row's other values
                    values[i, i] = offDiagonalSum + 1.0 + Math.Abs(NumericalData.Vector.RandomValue(process));
                }
                return new NumericalData.SquareMatrix(values);
            }
        }

        /// <summary>
        /// Adapts a C# Action&lt;T&gt; into an F# function T -&gt; unit, so a C# callback can be
        /// passed where F# code expects a function returning unit.
        /// </summary>
        internal class ActionContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>
        {
            Action<T> action;

            internal ActionContinuation(Action<T> action)
            {
                this.action = action;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(T result)
            {
                action(result);
                // Compiled F# code represents the unit value as null, so null is the unit result
                // here.
                return null;
            }
        }

        /// <summary>
        /// Fixes T to the result array of a statistics run. The two sibling classes below fix it to
        /// the failure and cancellation exception types.
        /// </summary>
        internal class AsyncSuccessContinuation : ActionContinuation<StatisticsContainer[]>
        {
            internal AsyncSuccessContinuation(Action<StatisticsContainer[]> asyncSuccess) : base(asyncSuccess) { }
        }

        internal class AsyncFailContinuation : ActionContinuation<Exception>
        {
            internal AsyncFailContinuation(Action<Exception> asyncFail) : base(asyncFail) { }
        }

        internal class AsyncCancelContinuation : ActionContinuation<OperationCanceledException>
        {
            internal AsyncCancelContinuation(Action<OperationCanceledException> asyncCancel) : base(asyncCancel) { }
        }

        /// <summary>
        /// Returns an async that does nothing until it is started. At that point
        /// GetStatisticsForFunctions runs through the delegate's BeginInvoke, and its array becomes
        /// the async's result.
        /// </summary>
        internal static Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]> SolveStatisticsAsync(
            int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero,
            Action<int, int, object> intermediateWatcher, object refresher, TraceableIterationMethod[] methods)
        {
            // All settings except the method array are captured in this closure. The array travels
            // as FromBeginEnd's argument and comes back to start inside the tuple.
            Func<TraceableIterationMethod[], StatisticsContainer[]> solve = (TraceableIterationMethod[] arg) =>
                SystemsSolvationsStatistics.GetStatisticsForFunctions(minDimention, maxDimention, amountOfSystemsPerDimention, accuracy,
                maxIterations, startVectorIsZero, intermediateWatcher, refresher, arg);

            // FromBeginEnd calls this with (argument, callback, state). Forwarding the callback to
            // BeginInvoke is what lets the async resume when the delegate finishes.
            Microsoft.FSharp.Core.FSharpFunc<Tuple<TraceableIterationMethod[], AsyncCallback, object>, IAsyncResult> start =
                Microsoft.FSharp.Core.FSharpFunc<Tuple<TraceableIterationMethod[], AsyncCallback, object>, IAsyncResult>.FromConverter(
                (Tuple<TraceableIterationMethod[], AsyncCallback, object> tupledArg) =>
            {
                TraceableIterationMethod[] item1 = tupledArg.Item1;
                AsyncCallback item2 = tupledArg.Item2;
                object item3 = tupledArg.Item3;
                return solve.BeginInvoke(item1, item2, item3);
            });
            // EndInvoke returns the statistics array, or rethrows an exception raised inside
            // GetStatisticsForFunctions, which then surfaces as a failure of the async.
            Microsoft.FSharp.Core.FSharpFunc<IAsyncResult, StatisticsContainer[]> finish =
                Microsoft.FSharp.Core.FSharpFunc<IAsyncResult, StatisticsContainer[]>.FromConverter((IAsyncResult arg00) => solve.EndInvoke(arg00));

            // The trailing null means no cancellation action is supplied to FromBeginEnd.
            return Microsoft.FSharp.Control.FSharpAsync.FromBeginEnd<TraceableIterationMethod[], StatisticsContainer[]>
                    (methods, start, finish, null);

        }

        /// <summary>
        /// Wraps the settings in a unit-to-async function. Each call with () produces a fresh
        /// async, and nothing is computed until that async is started.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, 
            Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]>> 
            TakeRawDataStatisticsFrom(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero,
            Action<int, int, object> intermediateWatcher, object refresher, TraceableIterationMethod[] methods)
        {
            return new StatisticsAsyncComputation(minDimention, maxDimention, amountOfSystemsPerDimention,
                           accuracy, maxIterations, startVectorIsZero, intermediateWatcher, refresher, methods);
        }

        /// <summary>
        /// Holds one run's settings in fields set by the constructor and reads them only in Invoke.
        /// </summary>
        internal class StatisticsAsyncComputation : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, 
            Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]>>
        {
            int minDimention; int maxDimention; int amountOfSystemsPerDimention; double accuracy; int maxIterations; 
            bool startVectorIsZero; Action<int, int, object> intermediateWatcher;  object refresher; TraceableIterationMethod[] methods;

            internal StatisticsAsyncComputation(int minDimention, int maxDimention, int amountOfSystemsPerDimention, double accuracy, int maxIterations, bool startVectorIsZero,
                 Action<int, int, object> intermediateWatcher, object refresher, TraceableIterationMethod[] methods)
            {
                this.minDimention = minDimention;
                this.maxDimention = maxDimention;
                this.amountOfSystemsPerDimention = amountOfSystemsPerDimention;
                this.accuracy = accuracy;
                this.maxIterations = maxIterations;
                this.startVectorIsZero = startVectorIsZero;
                this.intermediateWatcher = intermediateWatcher;
                this.refresher = refresher;
                this.methods = methods;
            }

            public override Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]> Invoke(Microsoft.FSharp.Core.Unit unitVar)
            {
                // A new async is built on every Invoke, so one instance can be invoked repeatedly
                // to obtain independent runs.
                var temp = SolverBatch.SolveStatisticsAsync(minDimention, maxDimention, amountOfSystemsPerDimention, accuracy, maxIterations,
                        startVectorIsZero, intermediateWatcher, refresher, methods);

                // Equivalent to an async block that awaits the solve, then awaits Async.Sleep 0,
                // then returns the same array unchanged. The sleep inserts an asynchronous step
                // between the end of the solve and the delivery of the result.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<StatisticsContainer[], StatisticsContainer[]>
                        (temp, Microsoft.FSharp.Core.FSharpFunc<StatisticsContainer[], Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]>>.FromConverter((StatisticsContainer[] _arg2) =>
                        Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Microsoft.FSharp.Core.Unit, 
                        StatisticsContainer[]>(Microsoft.FSharp.Control.FSharpAsync.Sleep(0),
                        Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<StatisticsContainer[]>>.FromConverter(
                        (Microsoft.FSharp.Core.Unit _arg1) => Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Return<StatisticsContainer[]>(_arg2)))));
            }
        }

        /// <summary>
        /// Runs one traced solve. Any exception from the method is absorbed and turned into an
        /// answer, so the caller always receives a DiagnosticsAnswer.
        /// </summary>
        internal static DiagnosticsAnswer SolveWithDiagnostics(SLAE sys, double accur, bool startVectorIsZero, 
            int maxIterations, TraceableIterationMethod solvMeth)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            try
            {
                DiagnosticsAnswer answer = solvMeth.TraceSolve(sys, accur, startVectorIsZero, maxIterations);

                stopwatch.Stop();

                return answer;
            }
            catch (Exception)
            {
                stopwatch.Stop();

                // The answer built on failure pairs the system's initial B vector with
                // maxIterations, the constants shown and accur. It carries the time elapsed up to
                // the failure.
                return new DiagnosticsAnswer(new Answer(sys.m_InitialBVector, maxIterations, 100.0, accur), stopwatch.Elapsed,
                    1000000);
            }
        }

        /// <summary>
        /// Lazily yields one new empty list per dimension from minDim to maxDim inclusive. For
        /// example, minDim 3 and maxDim 5 give 3 lists, and a maxDim below minDim gives none.
        /// </summary>
        internal static IEnumerable<List<DiagnosticsAnswer>> MatrixDiagnoticsResultsForOneSetting
            (int minDim, int maxDim, double accur, int maxIterations, TraceableIterationMethod[] methods, bool startVectorIsZero)
        {
            for (int i = 0; i <= (maxDim - minDim); i++)
            {
                yield return new List<DiagnosticsAnswer>();
            }
        }

        /// <summary>
        /// Yields one entry per element of methods, each holding its own per-dimension lists.
        /// </summary>
        internal static IEnumerable<List<List<DiagnosticsAnswer>>> MatrixMethodsDiagnoticsResultsForOneSetting
                (int minDim, int maxDim, double accur, int maxIterations, TraceableIterationMethod[] methods, bool startVectorIsZero)
        {
            for (int meth = 0; meth < methods.Length; meth++)
            {
                // Each method gets a freshly built set of empty lists, so filling one method's
                // lists never affects another's. For example, 2 methods over dimensions 3..5 yield
                // 2 entries of 3 lists each.
                List <List<DiagnosticsAnswer>> answer = new List<List<DiagnosticsAnswer>>(
                    MatrixDiagnoticsResultsForOneSetting(minDim, maxDim, accur, maxIterations, methods, startVectorIsZero));
                yield return answer;
            }
        }

        /// <summary>
        /// Pairs methodsAnswers[i] with methods[i] by index, so methods must be at least as long as
        /// methodsAnswers. Because the iterator is lazy, a short array only throws when enumeration
        /// reaches the missing index.
        /// </summary>
        internal static IEnumerable<StatisticsContainer> ReturnStatisticsForMethodForOneSetting
            (int minDim, int maxDim, double accur, int maxIterations, TraceableIterationMethod[] methods, bool startVectorIsZero, bool mixedDiagnostics,
            List<List<DiagnosticsAnswer>>[] methodsAnswers)
        {
            for (int i = 0; i < methodsAnswers.Length; ++i)
            {
                // Statistics for each method are computed only when the caller enumerates to that
                // element, and the same minDim is passed for every method.
                yield return MethodsStatistics.CalculateStatistics(methodsAnswers[i], methods[i], minDim);
            }
        }
    }
}
