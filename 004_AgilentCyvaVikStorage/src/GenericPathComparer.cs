using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.Storage {

  /// <summary>
  /// Provides a generic way to compare patch for user
  /// when his own IEqualityComparer is not supported by
  /// the storage type
  /// </summary>
  public class GenericPathComparer : IEqualityComparer<UnifiedPath>
  {
    private IPathHelper _pathHelper;
    private bool _caseSensitive;

    public GenericPathComparer(IPathHelper pathHelper, bool caseSensitive)
    {
      if (pathHelper == null)
      {
        throw new ArgumentNullException();
      }
      _pathHelper = pathHelper;
      _caseSensitive = caseSensitive;
    }

    /// <summary>
    /// Compares names of all parts of path.
    /// Compared paths are considered equal if for all parts names are equal.  
    /// </summary>
    public bool Equals(UnifiedPath x, UnifiedPath y)
    {
      if (object.Equals(x, y)) return true;
      if (x == null || y == null) return false;

      string[] x1 = _pathHelper.Split(x);
      string[] y1 = _pathHelper.Split(y);
      if (x1.Length != y1.Length) return false;
      for (int i = 0; i < x1.Length; i++)
      {
        if (!AreNamesEqual(x1[i], y1[i])) return false;
      }
      return true;
    }

    /// <summary>
    /// Performs exclusive or (xor) of all names for all parts of the path
    /// </summary>
    public int GetHashCode(UnifiedPath path)
    {
      if (path == null) return 0;

      IEnumerable<string> paths = _pathHelper.Split(path);
      if (!_caseSensitive)
      {
        paths = paths.Select(s => s.ToLower());
      }
      
      return paths.Aggregate(0, (code, str) => code ^ str.GetHashCode());
    }

    private bool AreNamesEqual(string x, string y)
    {
      return string.Compare(x, y, !_caseSensitive) == 0;
    }
  }
}
