/*
 * Answer types carry a solve's result: Answer holds the solution, iteration count, error and
 * accuracy, and DiagnosticsAnswer adds elapsed time and an operation count. SLAE pairs a matrix
 * with a right-hand side. The reflection code treats properties tagged with a work name as
 * analysable, so tagging or untagging one adds or removes a statistics series.
 */
using System;
using NumericalData.Attributes;

namespace NumericalData{
namespace Systems{
public abstract class BaseAnswer {
}

public class Answer : BaseAnswer {
  internal Vector solution;
  internal int iterations;
  internal double error;
  internal double accuracy;
  public Vector m_solution {
    get {
      return solution;
    }
  }
  [PropertyAnalysisWorkName("Iterations")]
  public int m_iterations {
    get {
      return iterations;
    }
  }
  [PropertyAnalysisWorkName("Error")]
  public double m_error {
    get {
      return error;
    }
  }
  public Answer(Vector solut, int iters, double err, double accur) {
    solution = solut;
    iterations = iters;
    error = err;
    accuracy = accur;
  }
}

public class DiagnosticsAnswer : Answer {
  internal TimeSpan time;
  internal int operations;
  [PropertyAnalysisWorkName("Time, ms")]
  public double m_milliseconds {
    get {
      // Fractional milliseconds; 25000 ticks give 2.5.
      return time.TotalMilliseconds;
    }
  }
  [PropertyAnalysisWorkName("Operations")]
  public int m_operations {
    get {
      return operations;
    }
  }
  public DiagnosticsAnswer(Answer answer, TimeSpan elapsed, int operationsDone)
    : base(answer.solution, answer.iterations, answer.error, answer.accuracy) {
    time = elapsed;
    operations = operationsDone;
  }
}

public class SLAE {
  internal SquareMatrix initialMatrix;
  internal Vector initialBVector;
  public SquareMatrix m_InitialMatrix {
    get {
      return initialMatrix;
    }
  }
  public Vector m_InitialBVector {
    get {
      return initialBVector;
    }
  }
  public SLAE(SquareMatrix matrix, Vector bVector) {
    initialMatrix = matrix;
    initialBVector = bVector;
  }
}
}
}
