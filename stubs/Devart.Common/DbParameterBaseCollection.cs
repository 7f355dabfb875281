// Replacement for the provider library's DbParameterBaseCollection (Devart.Common): a parameter
// list that accepts only its provider's parameter type and finds parameters by name, ignoring case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  public abstract class DbParameterBaseCollection : DbParameterCollection
  {
    private readonly List<DbParameter> items = new List<DbParameter>();

    /// <summary>The parameter type the collection holds.</summary>
    protected abstract Type ItemType { get; }

    /// <summary>The command that owns the collection, or null.</summary>
    protected abstract DbCommandBase Parent { get; }

    private DbParameter Check(object value)
    {
      if (!ItemType.IsInstanceOfType(value))
        throw new InvalidCastException(string.Format("The collection only accepts non-null {0} objects, not {1}.", ItemType.Name, value == null ? "null" : value.GetType().Name));
      return (DbParameter)value;
    }

    public override int Add(object value)
    {
      items.Add(Check(value));
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
        Add(value);
    }

    public override int IndexOf(string parameterName)
    {
      return items.FindIndex(item => string.Equals(item.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(string.Format("The parameter '{0}' is not in the collection.", parameterName));
      return items[index];
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      items[IndexOf(parameterName)] = Check(value);
    }

    public override int Count { get { return items.Count; } }
    public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as DbParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    public override int IndexOf(object value) { return items.IndexOf(value as DbParameter); }
    public override void Insert(int index, object value) { items.Insert(index, Check(value)); }
    public override void Remove(object value) { items.Remove(value as DbParameter); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    protected override void SetParameter(int index, DbParameter value) { items[index] = Check(value); }
  }
}
