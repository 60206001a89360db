using System;

namespace NumericalData{
namespace Exceptions{
[Serializable]
public class StatisticsAnswerHasInconvertibleProperties : Exception,
                                                          System.Collections.IStructuralEquatable {
  public StatisticsAnswerHasInconvertibleProperties() {
  }
  #pragma warning disable 1591
  protected StatisticsAnswerHasInconvertibleProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
  #pragma warning restore 1591
  public virtual Int32 GetHashCode(System.Collections.IEqualityComparer comp) {
    if ((object)(this) != null) {
      return 0;
    }
    return 0;
  }
  public override Int32 GetHashCode() {
    var comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer;
    if ((object)(this) != null) {
      return 0;
    }
    return 0;
  }
  public virtual Boolean Equals(System.Object obj, System.Collections.IEqualityComparer comp) {
    if ((object)(this) != null) {
      Exception objTemp;
      objTemp = obj as Exception;
      if ((object)(objTemp) != null) {
        if (Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<StatisticsAnswerHasInconvertibleProperties>(objTemp)) {
          return true;
        }
        return false;
      }
      return false;
    }
    return !((object)(obj) != null);
  }
  public Boolean Equals(Exception obj) {
    if ((object)(this) != null) {
      if ((object)(obj) != null) {
        if (Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<StatisticsAnswerHasInconvertibleProperties>(obj)) {
          return true;
        }
        return false;
      }
      return false;
    }
    return !((object)(obj) != null);
  }
  public override Boolean Equals(System.Object obj) {
    Exception objTemp;
    objTemp = obj as Exception;
    if ((object)(objTemp) != null) {
      return this.Equals(objTemp);
    }
    return false;
  }
}
}
}
