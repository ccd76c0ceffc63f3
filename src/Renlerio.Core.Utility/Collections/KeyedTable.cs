using System;
using System.Linq;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
  /// <summary>
  /// The set of valid values used by the KeyedTable#Clear method.
  /// </summary>
  public enum KeyedTableClearBehavior
  {
    /// <summary>
    /// Clears no state from the KeyedTable.
    /// </summary>
    None = 0,
    /// <summary>
    /// Clears the Data of the KeyedTable.
    /// </summary>
    Data = 1,
    /// <summary>
    /// Clears the row keys of the KeyedTable.
    /// </summary>
    Keys = 2,
    /// <summary>
    /// Clears the column names of the KeyedTable.
    /// </summary>
    Columns = 4,
    /// <summary>
    /// Clears all the state of the KeyedTable.
    /// </summary>
    All = 7
  }

  /// <summary>
  /// A 2D table with a set of '<em>column names</em>' and a list of '<em>row keys</em>', and
  /// mapped to a table of binary data. Locating the data at a given location
  /// is by a column name, string or column index, and a row key, string or row index.
  /// 
  /// KeyedTable requires two types of string passed as unlimited fixed-length
  /// arrays: the first is the array of column names ({ "ColName1", "ColName2", ..., "ColNameM" })
  /// and the second is the array of row keys ({ "Key1", "Key2", "Key3", ... "KeyN"}).
  /// For example:
  /// 
  /// <code>
  /// KeyedTable&lt;double&gt; table = new KeyedTable&lt;double&gt;( new string[] {
  ///		"Column-A", "Column-B", "Column-C", "Column-D", "Column-E"
  ///	}, new string[] {
  ///		"Key1", "Key2", "Key3", "Key4", "Key5", "Key6"
  /// });
  /// </code>
  /// 
  /// In the above example the KeyedTable instantiates a table of doubles with 6*5
  /// fixed cells.
  /// <br/>
  /// <br/>
  /// This class is not sorted by column or row key. If you desire sorting then
  /// you must first copy the row keys and col names to a list, sort it, and then
  /// build your KeyedTable from the sorted lists.
  /// <br/>
  /// <br/>
  /// The data at a given cell can be accessed using the GetData and SetData methods,
  /// or by the indexer property.
  /// </summary>
  /// <typeparam name="T">The type of item that is held in the table.</typeparam>
  public sealed class KeyedTable<T>
    where T : IComparable
  {
    /// <summary>
    /// Column names and row keys each take their index from insertion order. That index is the
    /// matching dimension of _values.
    /// </summary>
    private readonly KeySet<String> _columnNames = new KeySet<String>();
    private readonly KeySet<String> _rowKeys = new KeySet<String>();
    /// <summary>
    /// Laid out as [row, column]. It is null whenever there are no rows or no columns; see resize.
    /// </summary>
    private T[,] _values = null;

    /// <summary>
    /// Starts with no columns, no rows and no storage.
    /// </summary>
    public KeyedTable() { }

    /// <summary>
    /// Initializes a new instance of the KeyedTable class.
    /// </summary>
    /// <param name="columnNames">
    /// The list of column names to initialize the KeyedTable with.
    /// </param>
    public KeyedTable(IEnumerable<String> columnNames)
    {
      AddColumns(columnNames);
    }

    /// <summary>
    /// Initializes a new instance of the KeyedTable class.
    /// </summary>
    /// <param name="columnNames">
    /// The list of column names to initialize the KeyedTable with.
    /// </param>
    /// <param name="keys">
    /// The list of row keys to initialize the KeyedTable with.
    /// </param>
    public KeyedTable(IEnumerable<String> columnNames, IEnumerable<String> keys)
      : this(columnNames)
    {
      // The row keys are added only after the columns exist, and the whole batch causes a single
      // resize.
      AddRows(keys);
    }

    /// <summary>
    /// Adds a new column to the KeyedTable.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column to be added.
    /// </param>
    /// <returns>
    /// Upon success the zero-based index to the newly added column, otherwise
    /// -1 if there was a problem with the insertion, such as a problem with the
    /// provided columnName, and/or it already exists in the KeyedTable.
    /// </returns>
    public Int32 AddColumn(String columnName)
    {      return addImpl(_columnNames, columnName);
    }

    /// <summary>
    /// Adds a new column to the KeyedTable.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column to be added.
    /// </param>
    /// <param name="defaultValue">
    /// The value to initialize the column with.  This parameter should only be
    /// supplied if the KeyedTable currently has data rows in it.
    /// </param>
    /// <returns>
    /// Upon success the zero-based index to the newly added column, otherwise
    /// -1 if there was a problem with the insertion, such as a problem with the
    /// provided columnName, and/or it already exists in the KeyedTable.
    /// </returns>
    public Int32 AddColumn(String columnName, T defaultValue)
    {
      // addImpl rejects null, whitespace-only and duplicate names with -1. On success it has
      // already grown _values.
      Int32 colIndex = addImpl(_columnNames, columnName);

      // resize fills new cells with default(T), so the loop is skipped when defaultValue equals
      // that default. _values is null while there are no rows.
      if (-1 != colIndex && (null != _values && 0 != defaultValue.CompareTo(default(T))))
      {
        for (Int32 row = 0; row < RowCount; row++)
        {
          _values[row, colIndex] = defaultValue;
        }
      }

      return colIndex;
    }

    /// <summary>
    /// Adds a new column to the KeyedTable.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column to be added.
    /// </param>
    /// <param name="fnDefaultValue">
    /// A function to invoke for each row for setting the default value of the
    /// cell whose row index is specified by the given key. This function takes
    /// two arguments row and column indices and returns the default value for
    /// that cell's position.
    /// </param>
    /// <returns>
    /// Upon success the zero-based index to the newly added column, otherwise
    /// -1 if there was a problem with the insertion, such as a problem with the
    /// provided columnName, and/or it already exists in the KeyedTable.
    /// </returns>
    public Int32 AddColumn(String columnName, Func<Int32, Int32, T> fnDefaultValue)
    {
      Int32 colIndex = addImpl(_columnNames, columnName);

      // The callback runs once per existing row, with the new column's index. It never runs when
      // the table has no rows.
      if (-1 != colIndex && null != _values)
      {
        for (Int32 row = 0; row < RowCount; row++)
        {
          _values[row, colIndex] = fnDefaultValue(row, colIndex);
        }
      }

      return colIndex;
    }

    /// <summary>
    /// Adds one or more columns to the KeyedTable. This function does not accept
    /// default values for the inserted columns, and as such this method should
    /// <em>only</em> be used when preparing a newly-instantiated KeyedTable.
    /// </summary>
    /// <param name="columnNames">
    /// The column names to be added to the KeyedTable.  Duplicate column names
    /// are silently ignored, and any columns existing at the time this method is
    /// called will retain their existing data.
    /// </param>
    public void AddColumns(IEnumerable<String> columnNames)
    {
      addMultipleImpl(_columnNames, columnNames);
    }

    /// <summary>
    /// Creates an enumerator which iterates the column names of the table.
    /// </summary>
    /// <returns>
    /// Enumerable list of the column names of the table.
    /// </returns>
    public IEnumerable<String> EnumColumns() { return _columnNames; }

    /// <summary>
    /// Determines if a column name exists in the KeyedTable.
    /// </summary>
    /// <param name="columnName">
    /// The name of the column to check.
    /// </param>
    /// <returns>
    /// True if the column name exists and False otherwise.
    /// </returns>
    public Boolean HasColumn(String columnName) { return _columnNames.Contains(columnName); }

    /// <summary>
    /// Adds a new row to the KeyedTable.
    /// </summary>
    /// <param name="key">
    /// The key to be added.
    /// </param>
    /// <returns>
    /// Upon success the zero-based index to the newly added row, otherwise
    /// -1 if there was a problem with the insertion, such as a problem with the
    /// provided key, and/or it already exists in the KeyedTable.
    /// </returns>
    public Int32 AddRow(String key)
    {
      return addImpl(_rowKeys, key);
    }

    /// <summary>
    /// Adds a new row to the Keyed Table.
    /// </summary>
    /// <param name="key">
    /// The key to be added.
    /// </param>
    /// <param name="values">
    /// The list of values to store beneath the added row.  This parameter should
    /// only be supplied if the KeyedTable currently has column data in it.
    /// </param>
    /// <returns>
    /// Upon success the zero-based index to the newly added row, otherwise
    /// -1 if there was a problem with the insertion, such as a problem with the
    /// provided key, and/or it already exists in the KeyedTable.
    /// </returns>
    public Int32 AddRow(String key, IEnumerable<T> values)
    {
      // The row is added and storage is grown before any values are written.
      Int32 rowIndex = addImpl(_rowKeys, key);

      // Values fill the new row from column 0 in order. Columns beyond the supplied values keep
      // default(T).
      if (-1 != rowIndex && null != values)
      {
        Int32 colindex = 0;
        foreach (var valueItem in values)
        {
          _values[rowIndex, colindex++] = valueItem;
        }
      }

      return rowIndex;
    }

    /// <summary>
    /// Adds one or more rows to the KeyedTable. This function does not accept
    /// default values for the inserted rows, and as such this method should
    /// <em>only</em> be used when preparing a newly-instantiated KeyedTable.
    /// </summary>
    /// <param name="keys">
    /// The row keys to be added to the KeyedTable.  Duplicate row keys are
    /// silently ignored, and any rows existing at the time this method is
    /// called will retain their existing data.
    /// </param>
    public void AddRows(IEnumerable<String> keys)
    {
      addMultipleImpl(_rowKeys, keys);
    }

    /// <summary>
    /// Creates an enumerator which iterates the rows in the table.
    /// </summary>
    /// <returns>
    /// Enumerable list of row keys.
    /// </returns>
    public IEnumerable<String> EnumRowKeys()
    {
      // Lazy iterator, so the keys are read only when the caller enumerates.
      foreach (String key in _rowKeys)
      {
        yield return key;
      }
    }

    /// <summary>
    /// Creates an enumerator which iterates the rows in the table.
    /// </summary>
    /// <returns>
    /// Enumerable list pairs of table keys and a row of data laid out in the
    /// same sequence of table rows.
    /// </returns>
    public IEnumerable<(String, T[])> EnumRows()
    {
      // With no columns _values is null, so each row yields a null array rather than reading
      // storage.
      Int32 colCount = ColumnCount;
      if (colCount > 0)
      {
        Int32 row = 0;
        foreach (String key in _rowKeys)
        {
          // Each row is a fresh copy, and row counts up in step with the keys because both follow
          // insertion order.
          yield return (key, getRowImpl(row++));
        }
      }
      else
      {
        foreach (String key in _rowKeys)
        {
          yield return (key, null);
        }
      }
    }

    /// <summary>
    /// Determines if the specified key exists in the set of row keys.
    /// </summary>
    /// <param name="key">
    /// The key to lookup.
    /// </param>
    /// <returns>
    /// True if the key is a valid key, and False otherwise.
    /// </returns>
    public Boolean HasRow(String key)
    {
      return _rowKeys.Contains(key);
    }

    /// <summary>
    /// Retrieves the index of the specified column.
    /// </summary>
    /// <param name="columnName">
    /// The columName to lookup
    /// </param>
    /// <returns>
    /// Upon success the zero-based index of the specified columnName, otherwise -1.
    /// </returns>
    public Int32 GetColumnIndex(String columnName)
    {
      return _columnNames.IndexOf(columnName);
    }

    /// <summary>
    /// Retrieves the name of the column at a given column index.
    /// </summary>
    /// <param name="index">
    /// The index of the column to query.
    /// </param>
    /// <returns>
    /// Upon success the column name found at the provided index, otherwise null.
    /// </returns>
    public String GetColumnName(Int32 index)
    {
      // An index out of range gives null instead of throwing.
      return ((index >= 0) && (index < _columnNames.Count)) ? _columnNames[index] : null;
    }

    /// <summary>
    /// Retrieves the row key at a given row index.
    /// </summary>
    /// <param name="index">
    /// The index of the row to query.
    /// </param>
    /// <returns>
    /// Upon success the row key found at the provided index, otherwise null.
    /// </returns>
    public String GetRowKey(Int32 index)
    {

      return ((index >= 0) && (index < _rowKeys.Count)) ? _rowKeys[index] : null;
    }

    /// <summary>
    /// Retrieves the index of the specified row key.
    /// </summary>
    /// <param name="key">
    /// The row key to lookup
    /// </param>
    /// <returns>
    /// Upon success the zero-based index of the specified key, otherwise -1.
    /// </returns>
    public Int32 GetRowIndex(String key)
    {
      return _rowKeys.IndexOf(key);
    }

    /// <summary>
    /// Examines the row key and, if it exists, then it returns the data of the
    /// columns at the row index.
    /// </summary>
    /// <param name="key">
    /// The row key to lookup.
    /// </param>
    /// <returns>
    /// If the row exists (upon success) a copy of the data found at that row,
    /// otherwise a new empty array.
    /// </returns>
    public T[] GetRow(String key)
    {
      Int32 index = GetRowIndex(key);
      return GetRow(index);
    }

    /// <summary>
    /// Examines the row key and, if it exists, then it returns the data of the
    /// columns at the row index.
    /// </summary>
    /// <param name="index">
    /// The index of the row to lookup.
    /// </param>
    /// <returns>
    /// If the row exists (upon success) a copy of the data found at that row,
    /// otherwise a new empty array.
    /// </returns>
    public T[] GetRow(Int32 index)
    {
      // This also catches the -1 from an unknown key, so a missing row yields an empty array.
      if (index < 0 || index >= _rowKeys.Count) { return new T[0]; }
      return getRowImpl(index);
    }

    /// <summary>
    /// Retrieves the count of columns in the KeyedTable.
    /// </summary>
    public Int32 ColumnCount
    {
      get { return _columnNames.Count; }
    }

    /// <summary>
    /// Retrieves the count of rows in the KeyedTable.
    /// </summary>
    public Int32 RowCount
    {
      get { return _rowKeys.Count; }
    }

    /// <summary>
    /// Clears the specified state from the KeyedTable.
    /// </summary>
    /// <param name="behavior">
    /// A flag-style bit-set comprised from elements of the KeyedTableClearBehavior
    /// class.
    /// </param>
    public void Clear(KeyedTableClearBehavior behavior)
    {
      // Each flag is tested on its own. All (7) clears all three, and None (0) clears nothing.
      if (behavior.HasFlag(KeyedTableClearBehavior.Columns)) { _columnNames.Clear(); }
      if (behavior.HasFlag(KeyedTableClearBehavior.Keys)) { _rowKeys.Clear(); }
      if (behavior.HasFlag(KeyedTableClearBehavior.Data)) { _values = null; }
    }

    /// <summary>
    /// Sets the value found at the specified row index and columnName.
    /// </summary>
    /// <param name="key">
    /// The row key to use.
    /// </param>
    /// <param name="columnName">
    /// The column name to use.
    /// </param>
    /// <param name="value">
    /// The value to store at the specified location.
    /// </param>
    public void SetValue(String key, String columnName, T value)
    {
      // Unlike TrySetValue, an unknown key or column (-1) or an empty table reaches the array
      // access directly and throws.
      Int32 row = GetRowIndex(key);
      Int32 col = GetColumnIndex(columnName);
      SetValue(row, col, value);
    }

    /// <summary>
    /// Sets the value found at the specified row and columnName indices.
    /// </summary>
    /// <param name="rowIndex">
    /// The row index to use.
    /// </param>
    /// <param name="columnIndex">
    /// The column index to use.
    /// </param>
    /// <param name="value">
    /// The value to store at the specified location.
    /// </param>
    public void SetValue(Int32 rowIndex, Int32 columnIndex, T value)
    {
      _values[rowIndex, columnIndex] = value;
    }

    /// <summary>
    /// Retrieves the specified value found using the provided row index and
    /// column index.
    /// </summary>
    /// <param name="key">
    /// The row key to use.
    /// </param>
    /// <param name="columnName">
    /// The column name to use.
    /// </param>
    /// <returns>
    /// The value retrieved from the table.
    /// </returns>
    public T GetValue(String key, String columnName)
    {
      // An unknown key or column gives -1, which makes the array access throw. Use TryGetValue to
      // avoid that.
      Int32 row = GetRowIndex(key);
      Int32 col = GetColumnIndex(columnName);
      return GetValue(row, col);
    }

    /// <summary>
    /// Retrieves the specified value found at the specified row index and columnName.
    /// </summary>
    /// <param name="rowIndex">
    /// The row index to use.
    /// </param>
    /// <param name="columnIndex">
    /// The column index to use.
    /// </param>
    /// <returns>
    /// The value retrieved from the table.
    /// </returns>
    public T GetValue(Int32 rowIndex, Int32 columnIndex)
    {
      return _values[rowIndex, columnIndex];
    }

    /// <summary>
    /// Attempts to set the specified value found at the specified row index and columnName.
    /// </summary>
    /// <param name="key">
    /// The row key to use.
    /// </param>
    /// <param name="columnName">
    /// The column name to use.
    /// </param>
    /// <param name="value">
    /// The value to store at the specified location.
    /// </param>
    /// <returns>
    /// If the specified row or columnName are within table bounds then the row
    /// and columnName locations are updated and true is returned.  Otherwise
    /// nothing is updated and false is returned.
    /// </returns>
    public Boolean TrySetValue(String key, String columnName, T value)
    {
      if (null == _values) { return false; }

      // A missing key or column gives -1, which isValidCell turns into a false result.
      Int32 row = GetRowIndex(key);
      Int32 col = GetColumnIndex(columnName);
      return trySetValueImpl(row, col, value);
    }

    /// <summary>
    /// Attempts to set the specified value found using the provided row index and
    /// column index.
    /// </summary>
    /// <param name="rowIndex">
    /// The row index to use.
    /// </param>
    /// <param name="columnIndex">
    /// The column index to use.
    /// </param>
    /// <param name="value">
    /// The value to store at the specified location.
    /// </param>
    /// <returns>
    /// If the specified row or columnName are within table bounds then the row
    /// and columnName locations are updated and true is returned.  Otherwise
    /// nothing is updated and false is returned.
    /// </returns>
    public Boolean TrySetValue(Int32 rowIndex, Int32 columnIndex, T value)
    {
      if (null == _values) { return false; }
      return trySetValueImpl(rowIndex, columnIndex, value);
    }

    /// <summary>
    /// Attempts to retrieve the specified value found at the specified row index
    /// and columnName.
    /// </summary>
    /// <param name="key">
    /// The row key to use.
    /// </param>
    /// <param name="columnName">
    /// The column name to use.
    /// </param>
    /// <param name="value">
    /// Upon return contains the value found at the location specified by the
    /// rowIndex and columnName.
    /// </param>
    /// <returns>
    /// If the specified row and columnName are within table bounds then value
    /// receives the stored data and true is returned.  Otherwise value receives
    /// the default and false is returned.
    /// </returns>
    public Boolean TryGetValue(String key, String columnName, out T value)
    {
      Int32 row = GetRowIndex(key);
      Int32 col = GetColumnIndex(columnName);
      return tryGetValueImpl(row, col, out value);
    }

    /// <summary>
    /// Attempts to retrieve the specified value found using the provided row index and
    /// column index.
    /// </summary>
    /// <param name="rowIndex">
    /// The row index to use.
    /// </param>
    /// <param name="columnIndex">
    /// The column index to use.
    /// </param>
    /// <param name="value">
    /// Upon return contains the value found at the location specified by the
    /// rowIndex and column index.
    /// </param>
    /// <returns>
    /// If the specified row and column index are within table bounds then value
    /// receives the stored data and true is returned.  Otherwise value receives
    /// the default and false is returned.
    /// </returns>
    public Boolean TryGetValue(Int32 rowIndex, Int32 columnIndex, out T value)
    {
      return tryGetValueImpl(rowIndex, columnIndex, out value);
    }

    #region Array indexer property

    /// <summary>
    /// The indexed property which accesses the underlying data using the provided
    /// indices (same as calling GetValue or SetValue).
    /// </summary>
    /// <param name="rowIndex">
    /// The index of the row.
    /// </param>
    /// <param name="columnIndex">
    /// The index of the column.
    /// </param>
    public T this[Int32 rowIndex, Int32 columnIndex]
    {
      get
      {
        // An out-of-range read returns default(T) instead of throwing.
        return tryGetValueImpl(rowIndex, columnIndex, out T value) ? value : default;
      }
      set
      {
        // An out-of-range write is dropped without any signal.
        trySetValueImpl(rowIndex, columnIndex, value);
      }
    }

    /// <summary>
    /// The indexed property which accesses the underyling data using the provided
    /// indices (same as calling GetValue or SetValue).
    /// </summary>
    /// <param name="key">
    /// The key of the row.
    /// </param>
    /// <param name="columnName">
    /// The columnName to use.
    /// </param>
    public T this[String key, String columnName]
    {
      get
      {
        // An unknown key or column maps to -1, so the integer indexer returns default(T).
        return this[GetRowIndex(key), GetColumnIndex(columnName)];
      }
      set
      {
        this[GetRowIndex(key), GetColumnIndex(columnName)] = value;
      }
    }

    #endregion // Indexer

    #region Helper methods

    /// <summary>
    /// Shared by TrySetValue and the indexer setter. It writes only inside the current array
    /// bounds.
    /// </summary>
    private Boolean trySetValueImpl(Int32 row, Int32 col, T value)
    {
      if (isValidCell(row, col))
      {
        _values[row, col] = value;
        return true;
      }
      else
      {
        return false;
      }
    }

    private Boolean tryGetValueImpl(Int32 row, Int32 col, out T value)
    {
      if (isValidCell(row, col))
      {
        value = _values[row, col];
        return true;
      }
      else
      {
        value = default;
        return false;
      }
    }

    /// <summary>
    /// Null and whitespace-only items are skipped, and duplicates are ignored by the KeySet. A null
    /// sequence makes Where throw.
    /// </summary>
    private void addMultipleImpl(KeySet<String> set, IEnumerable<String> items)
    {
      Int32 preCount = set.Count;
      foreach (String item in items.Where(x => !String.IsNullOrWhiteSpace(x)))
      {
        set.Add(item);
      }
      // Storage grows once per batch, and only if something was added. For example, adding three
      // names where one is a duplicate raises Count by 2 and resizes once.
      if (set.Count != preCount) { resize(); }
    }

    private Int32 addImpl(KeySet<String> set, String item)
    {
      // The name is rejected before the set is touched, so a bad name never takes an index.
      if (String.IsNullOrWhiteSpace(item)) { return -1; }

      Int32 index = set.Add(item);
      // A duplicate returns -1 and leaves storage as it was.
      if (-1 != index) { resize(); }

      return index;
    }

    /// <summary>
    /// Returns a copy, so changes to the array do not reach the table.
    /// </summary>
    private T[] getRowImpl(Int32 rowIndex)
    {
      Int32 colCount = ColumnCount;
      T[] row = new T[colCount];

      for (Int32 i = 0; i < colCount; i++)
      {
        row[i] = _values[rowIndex, i];
      }

      return row;
    }

    /// <summary>
    /// Rebuilds storage to match the current key counts. Rows and columns are only ever appended,
    /// so every old [r, c] still names the same key pair.
    /// </summary>
    private void resize()
    {
      Int32 colCount = _columnNames.Count;
      Int32 rowCount = _rowKeys.Count;
      // If either dimension is zero there is no cell to store, so storage is released.
      if (rowCount > 0 && colCount > 0)
      {
        // New cells start as default(T).
        T[,] newValues = new T[rowCount, colCount];
        // Old cells are copied to the same indices. For example, growing 2x3 to 3x3 copies 6 cells
        // and leaves row 2 at default(T).
        if (null != _values)
        {
          Int32 rows = _values.GetLength(0);
          Int32 cols = _values.GetLength(1);
          for (Int32 r = 0; r < rows; r++)
          {
            for (Int32 c = 0; c < cols; c++) { newValues[r, c] = _values[r, c]; }
          }
        }
        _values = newValues;
      }
      else
      {
        _values = null;
      }
    }

    /// <summary>
    /// The bounds come from the array's dimensions, not from the key counts.
    /// </summary>
    private Boolean isValidCell(Int32 row, Int32 col)
    {
      if (null == _values) { return false; }

      return (row >= 0 && col >= 0)
        && (row < _values.GetLength(0) && col < _values.GetLength(1));
    }

    #endregion // Helper methods

  } // class KeyedTable
}
