/*
 * Attributes that give solver classes and answer properties the display names that the reflection
 * and statistics code keys on; the base class stores the name, and each subclass limits where it
 * may be applied.
 */
using System;

namespace NumericalData{
namespace Attributes{
public abstract class AnalysisWorkName : Attribute {
  internal string analysisName;
  public string AnalysisName {
    get {
      return analysisName;
    }
  }
  protected AnalysisWorkName(string name) {
    analysisName = name;
  }
}

[AttributeUsage(AttributeTargets.Class)]
public class SolvationMethodAnalysisWorkName : AnalysisWorkName {
  public SolvationMethodAnalysisWorkName(string name) : base(name) {
  }
}

[AttributeUsage(AttributeTargets.Property)]
public class PropertyAnalysisWorkName : AnalysisWorkName {
  public PropertyAnalysisWorkName(string name) : base(name) {
  }
}
}
}
