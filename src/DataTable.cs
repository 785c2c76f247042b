/*
 * Keeps tabular data in memory as an ordered column list plus rows of DataRow, a dictionary keyed
 * by column name. AddRow maps values by position onto Columns, so the columns must be set before
 * any row is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataRow : Dictionary<string, object>
{
    /// <summary>
    /// Hides the dictionary indexer: a missing column reads as null instead of throwing, and a
    /// write adds the key. A Dictionary-typed reference still uses the base indexer, which throws.
    /// </summary>
    public new object this[string column]
    {
        get
        {
            if (ContainsKey(column))
            {
                return base[column];
            }
            return null;
        }
        set
        {
            if (ContainsKey(column))
            {
                base[column] = value;
            }
            else
                Add(column, value);
        }
    }
}



public class DataTable
{
    public DataTable()
    {
        Columns = new System.Collections.Generic.List<string>();
        Rows = new System.Collections.Generic.List<DataRow>();
    }

    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    /// <summary>
    /// 指定行
    /// </summary>
    public DataRow this[int row]
    {
        // An index out of range throws ArgumentOutOfRangeException from the list.
        get { return Rows[row]; }
    }

    /// <summary>
    /// 一次插入一行数据
    /// </summary>
    public void AddRow(object[] values)
    {
        //如果传进来限制和表中的列数名不匹配，抛异常
        if (values.Length != Columns.Count)
        {
            throw new IndexOutOfRangeException(
                "The number of values in the row must match the number of column");
        }
        DataRow dr = new DataRow();
        for (int i = 0; i < values.Length; i++)
        {
            dr[Columns[i]] = values[i]; //使用datarow类编写的索引器
        }
        Rows.Add(dr);
    }
}
