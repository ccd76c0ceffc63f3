using System;
using System.Collections;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
  /// <summary>
  /// A collection of Items where an item is guaranteed to be unique as a member of
  /// this set. Like a Dictionary (but more specifically a Hash table), an
  /// Item has a key that identifies it. However, unlike a Dictionary, both the
  /// Key and the Value is the Item itself. As such Items must have an override for
  /// the GetHashCode() and Equals methods.
  /// 
  /// KeySet's main feature is that each key has an existing index (zero-based)
  /// which is maintained as elements are added into the set.  This
  /// allows constant-time access to the data by its index.
  /// </summary>
  /// <typeparam name="T">The type of item to store in the set.</typeparam>
  public sealed class KeySet<T> : IEnumerable<T>
  {
    /// <summary>
    /// Holds the items in insertion order, which is what gives each item its index. It always holds
    /// the same items as _set.
    /// </summary>
    private readonly List<T> _list = new List<T>();
    /// <summary>
    /// Gives hash-based membership tests. Items therefore need consistent Equals and GetHashCode
    /// overrides, or duplicates can slip past.
    /// </summary>
    private readonly HashSet<T> _set = new HashSet<T>();

    /// <summary>
    /// Tries to add the specified item.
    /// \see (Add, index).
    /// </summary>
    /// <param name="item">The item to add.</param>
    /// <param name="index">
    /// Upon return contains the zero-based index where the value was added.
    /// </param>
    /// <returns>
    /// If the item was added returns true and index stores the position of where
    /// the item was added, otherwise false and index stores -1.
    /// </returns>
    public Boolean TryAdd(T item, out Int32 index)
    {
      // The set is checked first, so a duplicate never reaches the list and the two collections
      // stay in step.
      if (_set.Add(item))
      {
        _list.Add(item);
        // Count reads the list after the append, so the new item's index is Count - 1. For
        // example, the third item gets index 2.
        index = Count - 1;
        return true;
      }
      else
      {
        index = -1;
        return false;
      }
    }

    /// <summary>
    /// Adds the specified item.  If the item fails to add to the KeySet then the
    /// return value is -1, otherwise the zero-based index of the added item is
    /// returned.
    /// </summary>
    /// <param name="item">
    /// The item to be added to the set.
    /// </param>
    /// <returns>
    /// Upon adding the item into the set returns the zero-based index of
    /// the new item, otherwise -1 (upon failing to add the new item because
    /// the item exists already).
    /// </returns>
    public Int32 Add(T item)
    {
      // The boolean result is not needed because a failed add already leaves index at -1.
      TryAdd(item, out Int32 index);
      return index;
    }

    /// <summary>
    /// Removes all the items from the set.
    /// </summary>
    public void Clear()
    {
      _list.Clear();
      _set.Clear();
    }

    /// <summary>
    /// Gets the number of items currently in the set.
    /// </summary>
    public Int32 Count
    {
      get { return _list.Count; }
    }

    /// <summary>
    /// The indexed property which accesses <see cref="KeySet{T}">KeySet</see> as in
    /// a list, like an array.
    /// </summary>
    /// <param name="index">
    /// The index of the element to reference.
    /// </param>
    public T this[Int32 index]
    {
      get { return _list[index]; }
    }

    /// <summary>
    /// Gets the index of the specified item.  If the item has not been added to
    /// the set, then this method returns -1.
    /// </summary>
    /// <param name="item">
    /// The item to lookup.
    /// </param>
    /// <returns>
    /// The zero-based index to where the item is stored, otherwise -1 if the item
    /// has not been added.
    /// </returns>
    public Int32 IndexOf(T item)
    {
      // A missing item is rejected by the hash lookup. A present item still needs a linear search
      // of the list to find its position.
      return Contains(item) ? _list.IndexOf(item) : -1;
    }

    /// <summary>
    /// Gets whether the specified item has been added to the set.
    /// </summary>
    /// <param name="item">
    /// The item to lookup.
    /// </param>
    /// <returns>
    /// If the item is contained in the set returns true, otherwise false.
    /// </returns>
    public Boolean Contains(T item)
    {
      return _set.Contains(item);
    }

    #region IEnumerable<T> members

    /// <summary>
    /// Gets the <see cref="IEnumerator{T}">IEnumerator</see> of the
    /// <see cref="KeySet{T}">KeySet</see>.
    /// </summary>
    /// <returns>
    /// An IEnumerator{T} of the current KeySet.  This IEnumerator is
    /// returned from a list and only provides very basic iteration functionality.
    /// </returns>
    public IEnumerator<T> GetEnumerator()
    {
      // This is the list's enumerator, so items come back in index order. Adding or clearing
      // during enumeration makes the enumerator throw.
      return _list.GetEnumerator();
    }

    #endregion

    #region IEnumerable members

    /// <summary>
    /// Gets the <see cref="IEnumerator">IEnumerator</see> of the
    /// <see cref="KeySet{T}">KeySet</see>.
    /// </summary>
    /// <returns>
    /// An IEnumerator of the current KeySet.  This IEnumerator is
    /// returned from a list and only provides very basic iteration functionality.
    /// </returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

  } // class KeySet
}
