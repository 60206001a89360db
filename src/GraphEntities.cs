/*
 * Serializable point and point-list types that carry statistics graphs; the list starts empty and
 * its getter returns the live list, so any holder can change its contents.
 */
using System;
using System.Collections.Generic;

namespace NumericalData{
namespace GraphEntities{
[Serializable]
public class Point {
  internal double x;
  internal double y;
  public double m_x {
    get {
      return x;
    }
  }
  public double m_y {
    get {
      return y;
    }
  }
  public Point(double xVal, double yVal) {
    x = xVal;
    y = yVal;
  }
}

[Serializable]
public class Points {
  internal List<Point> points;
  public List<Point> m_points {
    get {
      return points;
    }
  }
  public Points() {
    points = new List<Point>();
  }
}
}
}
