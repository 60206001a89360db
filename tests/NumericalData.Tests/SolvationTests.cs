/*
 * xUnit tests of the solvers and the reflection helpers, built around a diagonally dominant 3x3
 * system whose solution is (1, 2, 3). They check convergence, the iteration cap, the operation
 * count, that Gauss-Seidel needs fewer steps than Jacobi, how work names and analysable properties
 * are read, and which types count as iteration methods in the library and in the test assembly.
 */
using System;
using System.Linq;
using NumericalData;
using NumericalData.Attributes;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests{
/// <summary>
/// Every step throws, which exercises failure handling and the default work name.
/// </summary>
public class ThrowingMethod : TraceableIterationMethod {
  protected override void Step(double[,] matrix, double[] bVector, double[] previous, double[] next) {
    throw new InvalidOperationException("diverged");
  }
}

/// <summary>
/// An undecorated subclass that counts among the test assembly's iteration methods.
/// </summary>
public class DerivedJacobiMethod : JacobiMethod {
}

// an analyzable bool, whose text is no double, an analyzable vector and an unnamed int
public class FlagAnswer : BaseAnswer {
  [PropertyAnalysisWorkName("Converged")]
  public bool m_converged { get { return true; } }
  [PropertyAnalysisWorkName("Solution")]
  public Vector m_solution { get { return null; } }
  public int m_unnamed { get { return 1; } }
}

public class SolvationTests {
  // its solution is (1, 2, 3)
  internal static SLAE KnownSystem() {
    return new SLAE(new SquareMatrix(new double[,] { { 4, 1, 0 }, { 1, 5, 2 }, { 0, 2, 6 } }), new Vector(new double[] { 6, 17, 22 }));
  }

  internal static void AssertSolved(Answer answer) {
    Assert.Equal(new[] { 1.0, 2.0, 3.0 }, answer.m_solution.m_values.Select(value => Math.Round(value, 5)));
  }

  [Theory]
  [InlineData(typeof(JacobiMethod), true)]
  [InlineData(typeof(GaussSeidelMethod), false)]
  public void TraceSolveSolvesTheSystemAndCountsItsWork(Type methodType, bool startVectorIsZero) {
    var method = (TraceableIterationMethod)Activator.CreateInstance(methodType);
    DiagnosticsAnswer answer = method.TraceSolve(KnownSystem(), 1e-7, startVectorIsZero, 1000);
    AssertSolved(answer);
    Assert.InRange(answer.m_error, 0.0, 1e-7);
    // Nine operations per step is size * size for the 3x3 system.
    Assert.Equal(answer.m_iterations * 9, answer.m_operations);

    // With a cap of two steps the loop ends on the cap rather than on accuracy, so the error stays
    // above 1e-7.
    DiagnosticsAnswer stopped = method.TraceSolve(KnownSystem(), 1e-7, startVectorIsZero, 2);
    Assert.Equal(2, stopped.m_iterations);
    Assert.True(stopped.m_error > 1e-7);
  }

  [Fact]
  public void GaussSeidelUsesTheNewComponentsAtOnce() {
    int jacobi = new JacobiMethod().TraceSolve(KnownSystem(), 1e-7, true, 1000).m_iterations;
    int gaussSeidel = new GaussSeidelMethod().TraceSolve(KnownSystem(), 1e-7, true, 1000).m_iterations;
    Assert.True(gaussSeidel < jacobi);
  }

  [Fact]
  public void WorkNamesComeFromTheMethodClasses() {
    Assert.Equal("Jacobi", ReflectOps.GetWorkName(new JacobiMethod()));
    Assert.Equal("Gauss-Seidel", new MethodInfoContainer(new GaussSeidelMethod()).m_methWorkName);
    // ThrowingMethod has no work-name attribute, so the default name comes back.
    Assert.Equal("Unnamed Method", ReflectOps.GetWorkName(new ThrowingMethod()));
  }

  [Fact]
  public void IterationMethodsAreFoundInTheirAssemblies() {
    var own = new[] { typeof(GaussSeidelMethod), typeof(JacobiMethod) };
    Assert.Equal(own, SolvationMethodsReflection.GetIterationMethods().OrderBy(type => type.Name));
    Assert.Equal(own, SolvationMethodsReflection.GetAsyncableTraceableIterationMethods().OrderBy(type => type.Name));
    // The test assembly yields both subclasses defined here, the unnamed one included.
    Assert.Equal(new[] { typeof(DerivedJacobiMethod), typeof(ThrowingMethod) },
                 SolvationMethodsReflection.GetIterationMethods(typeof(ThrowingMethod).Assembly).OrderBy(type => type.Name));
  }

  [Fact]
  public void AsyncableMethodsDictionarySolvesWithEachMethod() {
    var dict = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary();
    Assert.Equal(new[] { "Gauss-Seidel", "Jacobi" }, dict.Keys.OrderBy(key => key));
    foreach (var method in dict.Values) {
      // Null timeout and null token mean RunSynchronously uses its defaults.
      AssertSolved(Microsoft.FSharp.Control.FSharpAsync.RunSynchronously(method.AsyncSolve(KnownSystem(), 1e-7, true, 1000), null, null));
    }
  }

  [Fact]
  public void AnswersGiveTheirAnalyzablePropertiesByWorkName() {
    // 25000 ticks are 2.5 ms. The dictionary holds strings, so the expected numbers go through
    // ToString in the current culture.
    var answer = new DiagnosticsAnswer(new Answer(new Vector(new double[] { 1 }), 7, 0.5, 1e-3), TimeSpan.FromTicks(25000), 63);
    var dict = AnswersReflection.GetNameValuesDictionary(answer);
    Assert.Equal(new[] { "Error", "Iterations", "Operations", "Time, ms" }, dict.Keys.OrderBy(key => key));
    Assert.Equal("7", dict["Iterations"]);
    Assert.Equal(0.5.ToString(), dict["Error"]);
    Assert.Equal(2.5.ToString(), dict["Time, ms"]);
    Assert.Equal("63", dict["Operations"]);

    var scannable = AnswersReflection.GetScannableProperties(typeof(FlagAnswer));
    // Only the bool property is listed: the Vector-typed property is tagged but left out, and the
    // untagged int is ignored.
    Assert.Equal(new[] { "Converged" }, AnswersReflection.ExecutePropertiesWorkNames(scannable));
  }
}
}
