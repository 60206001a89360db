/*
 * Thin wrappers that keep the given array rather than copying it, plus random vector generation
 * with entries in [-process, process).
 */
using System;

namespace NumericalData{
public class Vector {
  internal static Random random = new Random();
  internal double[] values;
  public double[] m_values {
    get {
      return values;
    }
  }
  public Vector(double[] vals) {
    values = vals;
  }
  internal static double RandomValue(double process) {
    // All callers share one Random instance, and Random is not thread-safe, so draws are
    // serialized.
    lock (random) {
      // 2 * NextDouble - 1 lies in [-1, 1); for example, a draw of 0.75 gives 0.5 * process.
      return (2.0 * random.NextDouble() - 1.0) * process;
    }
  }
  public static Vector Generate(int dim, double process) {
    double[] vals;
    vals = new double[dim];
    for (int index = 0; index <= dim - 1; ++index) {
      vals[index] = RandomValue(process);
    }
    return new Vector(vals);
  }
}

public class SquareMatrix {
  internal double[,] values;
  public double[,] m_values {
    get {
      return values;
    }
  }
  public SquareMatrix(double[,] vals) {
    values = vals;
  }
}
}
