using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Synchronization.Extensions
{
  /// <summary>The sequence helpers the providers call, and template filling.</summary>
  public static class ExtHelper
  {
    public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
      return Enumerable.Where(source, predicate);
    }

    public static IEnumerable<T> OfType<T>(this IEnumerable source)
    {
      return Enumerable.OfType<T>(source);
    }

    public static int Count<T>(this IEnumerable<T> source)
    {
      return Enumerable.Count(source);
    }

    public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second)
    {
      return Enumerable.Except(first, second);
    }

    public static bool Contains<T>(this IEnumerable<T> source, T value, IEqualityComparer<T> comparer)
    {
      return Enumerable.Contains(source, value, comparer);
    }

    /// <summary>The public properties of an object, by name; none for null.</summary>
    public static IEnumerable<KeyValuePair<string, object>> Properties(object values)
    {
      if (values == null)
        return new KeyValuePair<string, object>[0];
      return values.GetType().GetProperties().Select(property => new KeyValuePair<string, object>(property.Name, property.GetValue(values, null)));
    }

    /// <summary>
    /// Replaces each {Name} in the template with the value of the object's property of that name.
    /// Placeholders the object has no property for stay, so a template can be filled in steps.
    /// </summary>
    public static string Inject(this string template, object values)
    {
      foreach (KeyValuePair<string, object> value in Properties(values))
        template = template.Replace("{" + value.Key + "}", Convert.ToString(value.Value));
      return template;
    }
  }
}
