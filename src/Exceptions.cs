/*
 * Defines an exception type whose instances all count as equal to one another and all hash to
 * zero. This makes any two instances interchangeable in hashed collections and in structural
 * comparisons.
 */
using System;

namespace NumericalData{
namespace Exceptions{
[Serializable]
public class StatisticsAnswerHasInconvertibleProperties : Exception,
                                                          System.Collections.IStructuralEquatable {
  public StatisticsAnswerHasInconvertibleProperties() {
  }
  #pragma warning disable 1591
  /// <summary>
  /// Serialization constructor. It hands the stored state to the base Exception so that the
  /// [Serializable] type can be rebuilt.
  /// </summary>
  protected StatisticsAnswerHasInconvertibleProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
  #pragma warning restore 1591
  public virtual Int32 GetHashCode(System.Collections.IEqualityComparer comp) {
    return 0;
  }
  public override Int32 GetHashCode() {
    return 0;
  }
  public virtual Boolean Equals(System.Object obj, System.Collections.IEqualityComparer comp) {
    return obj is StatisticsAnswerHasInconvertibleProperties;
  }
  public Boolean Equals(Exception obj) {
    return obj is StatisticsAnswerHasInconvertibleProperties;
  }
  /// <summary>
  /// Null and non-Exception arguments give false. Any other Exception is passed to
  /// Equals(Exception), which is true only for this exact type or a subclass.
  /// </summary>
  public override Boolean Equals(System.Object obj) {
    Exception objTemp;
    objTemp = obj as Exception;
    if (objTemp != null) {
      return this.Equals(objTemp);
    }
    return false;
  }
}
}
}
