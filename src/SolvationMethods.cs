/*
 * Iterative solvers for linear systems. Each subclass supplies one step, which fills the next
 * approximation from the previous one. TraceableIterationMethod repeats steps until the largest
 * component change drops below the accuracy or the iteration cap is reached, and it times the run
 * and estimates the work. The async form wraps the same synchronous solve in an F# async that runs
 * it when started. Jacobi reads every unknown from the previous approximation, while Gauss-Seidel
 * reads the earlier unknowns from the one being built.
 */
using System;
using NumericalData.Attributes;
using NumericalData.Systems;

namespace NumericalData{
namespace SolvationMethods{
public abstract class IterationMethod {
  // One iteration: the next approximation from the previous one, for the system matrix * x = bVector
  protected abstract void Step(double[,] matrix, double[] bVector, double[] previous, double[] next);
  // The i-th unknown from the i-th equation, the unknowns before it taken from one approximation, those after it from another
  protected static double SolveEquation(double[,] matrix, double[] bVector, int i, double[] before, double[] after) {
    double sum;
    sum = bVector[i];
    for (int j = 0; j <= i - 1; ++j) {
      sum -= matrix[i, j] * before[j];
    }
    for (int j = i + 1; j <= bVector.Length - 1; ++j) {
      sum -= matrix[i, j] * after[j];
    }
    // Row i of matrix * x = b solved for x_i, so the diagonal entry must be nonzero. In the test
    // system, row 0 with x = (1, 2, 3) gives (6 - 1 * 2) / 4 = 1.
    return sum / matrix[i, i];
  }
}

public abstract class TraceableIterationMethod : IterationMethod {
  public DiagnosticsAnswer TraceSolve(SLAE system, double accuracy, bool startVectorIsZero, int maxIterations) {
    System.Diagnostics.Stopwatch stopwatch;
    stopwatch = System.Diagnostics.Stopwatch.StartNew();
    double[,] matrix;
    matrix = system.m_InitialMatrix.m_values;
    double[] bVector;
    bVector = system.m_InitialBVector.m_values;
    int size;
    size = bVector.Length;
    double[] current;
    // A nonzero start uses a copy of b, so the steps never write into the system's own vector.
    current = startVectorIsZero ? new double[size] : (double[])bVector.Clone();
    double error;
    // Infinity forces at least one step when maxIterations is positive. With a cap of zero, the
    // answer holds the start vector, 0 iterations and infinite error.
    error = double.PositiveInfinity;
    int iterations;
    // The reported error is the maximum-norm change between the last two approximations, not the
    // residual of the system.
    for (iterations = 0; iterations < maxIterations && error >= accuracy; ++iterations) {
      double[] next;
      // A fresh array per step keeps previous intact while next is written, since current is then
      // replaced by next.
      next = new double[size];
      Step(matrix, bVector, current, next);
      error = 0.0;
      for (int index = 0; index <= size - 1; ++index) {
        error = Math.Max(error, Math.Abs(next[index] - current[index]));
      }
      current = next;
    }
    stopwatch.Stop();
    // every step does size * (size - 1) multiplications and size divisions
    return new DiagnosticsAnswer(new Answer(new Vector(current), iterations, error, accuracy), stopwatch.Elapsed,
                                 iterations * size * size);
  }
  public Microsoft.FSharp.Control.FSharpAsync<DiagnosticsAnswer> AsyncSolve(SLAE system, double accuracy, bool startVectorIsZero, int maxIterations) {
    // Delay defers TraceSolve until the async is run, so building the async does no solving.
    return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
      Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<DiagnosticsAnswer>>.FromConverter(
        (Microsoft.FSharp.Core.Unit unitVar) => Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Return(
          TraceSolve(system, accuracy, startVectorIsZero, maxIterations))));
  }
}

[SolvationMethodAnalysisWorkName("Jacobi")]
public class JacobiMethod : TraceableIterationMethod, Async.IAsyncSolvable<DiagnosticsAnswer> {
  protected override void Step(double[,] matrix, double[] bVector, double[] previous, double[] next) {
    for (int i = 0; i <= bVector.Length - 1; ++i) {
      // Both halves come from previous, so the components of one step do not depend on each other.
      next[i] = SolveEquation(matrix, bVector, i, previous, previous);
    }
  }
}

[SolvationMethodAnalysisWorkName("Gauss-Seidel")]
public class GaussSeidelMethod : TraceableIterationMethod, Async.IAsyncSolvable<DiagnosticsAnswer> {
  protected override void Step(double[,] matrix, double[] bVector, double[] previous, double[] next) {
    for (int i = 0; i <= bVector.Length - 1; ++i) {
      // the components already found in this step are used at once
      next[i] = SolveEquation(matrix, bVector, i, next, previous);
    }
  }
}

namespace Async{
/// <summary>
/// Lets the reflection code select methods that can be solved as an F# async.
/// </summary>
public interface IAsyncSolvable<T> {
  Microsoft.FSharp.Control.FSharpAsync<T> AsyncSolve(SLAE system, double accuracy, bool startVectorIsZero, int maxIterations);
}
}
}
}
