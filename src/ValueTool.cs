/*
 * Converts in both directions between typed objects and untyped JSON-style graphs made of
 * IDictionary, IList and primitive values, using reflection. Reading walks the target type
 * recursively: arrays map element by element, and classes whose namespace is null or starts with
 * "DataValue" map public properties to dictionary keys. Primitives and strings go through Convert,
 * and ArrayList is copied. The two public readers differ only in which attribute supplies the key
 * name, ColumnAttribute or WebValueAttribute. ParseClassToJson reverses the process and always
 * uses ColumnAttribute names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
public static class ValueTool
{
    /// <summary>
    /// A null input gives default(T) straight away: null for classes and 0 or false for value
    /// types.
    /// </summary>
    public static T PraseLocalToClass<T>(object baseValue)
    {
        if (baseValue == null)
            return default(T);
        else
            return (T)ParseJsonToClass<ColumnAttribute>(typeof(T), baseValue);
    }
    /// <summary>
    /// Has no null check, so baseValue is passed to the parser as it is.
    /// </summary>
    public static T PraseWebToClass<T>(object baseValue)
    {
        return (T)ParseJsonToClass<WebValueAttribute>(typeof(T), baseValue);
    }
    private static object ParseJsonToClass<T>(Type targetType,object baseValue) where T : Attribute
    {
        if (targetType.IsArray)
        {
            IList baseArray = (IList)baseValue;
            // The new array has the same length as the source list, and each slot is converted to
            // the element type recursively.
            Array data  = (Array)Activator.CreateInstance(targetType, new object[] { baseArray.Count});
            for(int i=0;i < data.Length;i++)
            {
                data.SetValue(ParseJsonToClass<T>(targetType.GetElementType(), baseArray[i]),i);
            }
            return data;
        }
        else if(targetType.Namespace==null||targetType.Namespace.StartsWith("DataValue"))
        {
            // The type needs a public parameterless constructor for Activator.CreateInstance.
            object data = Activator.CreateInstance(targetType);
            //变量的描述结构
            PropertyInfo[] propertyInfo = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            // For class targets the source must be a dictionary keyed by attribute name.
            IDictionary baseDict = ((IDictionary)baseValue);

            T attribute;
            string attriName;
            foreach (PropertyInfo columnInfo in propertyInfo)
            {
                attribute = (T)Attribute.GetCustomAttribute(columnInfo, typeof(T), false);
                if (attribute != null)
                {
                    // The public entry points only ever pass ColumnAttribute or WebValueAttribute
                    // as T, so the key comes from one of those two.
                    attriName = typeof(T) == typeof(ColumnAttribute)? ((ColumnAttribute)((object)attribute)).columnName : ((WebValueAttribute)((object)attribute)).webValueName;
                    // If the key is missing or its value is null, the property keeps whatever
                    // value the constructor gave it.
                    if (baseDict.Contains(attriName)&& baseDict[attriName] != null)
                    {
                        columnInfo.SetValue(data, ParseJsonToClass<T>(columnInfo.PropertyType,baseDict[attriName]),null);
                    }
                }
            }
            return data;
        }
        else if(targetType.IsValueType||targetType.Equals(typeof(string)))
        {
            if (targetType.Equals(typeof(short)))
            {
                return Convert.ToInt16(baseValue);
            }
            else if (targetType.Equals(typeof(int)))
            {
                // Convert parses strings and rounds fractions to the nearest even integer, so "12"
                // becomes 12, 3.7 becomes 4 and 2.5 becomes 2.
                return Convert.ToInt32(baseValue);
            }
            else if (targetType.Equals(typeof(long)))
            {
                return Convert.ToInt64(baseValue);
            }
            else if (targetType.Equals(typeof(float)))
            {
                return Convert.ToSingle(baseValue);
            }
            else if (targetType.Equals(typeof(double)))
            {
                return Convert.ToDouble(baseValue);
            }
            else if (targetType.Equals(typeof(bool)))
            {
                return Convert.ToBoolean(baseValue);
            }
            else if (targetType.Equals(typeof(byte)))
            {
                return Convert.ToByte(baseValue);
            }
            else if (targetType.Equals(typeof(string)))
            {
                // Value types not matched here, such as enums, char or decimal, fall through to
                // the final null.
                return baseValue.ToString();
            }
            else if (targetType.Equals(typeof(DateTime)))
            {
                return Convert.ToDateTime(baseValue);
            }
        }
        else if (targetType.Equals(typeof(ArrayList)))        //采用的无类型的数组,不支持多维空数组
        {
            // This is a shallow copy, and its elements are not converted.
            IList baseList = (IList)baseValue;
            if (baseList == null || baseList.Count == 0)
                return new ArrayList();
            else
                return new ArrayList(baseList);
        }
        // Any other type, for example a generic List<int>, gives null, and the caller then stores
        // that null in the property.
        return null;
    }

    public static object ParseClassToJson(object bValue)
    {
        if (bValue == null)
            return null;
        Type bType = bValue.GetType();
        //如果是结构，则应该先遍历声明的属性和方法，基数若为0和null都将不处理
        if (bType.IsArray)
        {
            // An empty array is written as null and not as an empty list. On reading it back the
            // null entry is skipped, so the property keeps its default.
            if (((Array)bValue).Length == 0)
                return null;
            IList baseList = new ArrayList();
            for (int i = 0; i < ((Array)bValue).Length; i++)
            {
                baseList.Add(ParseClassToJson(((Array)bValue).GetValue(i)));
            }
            return baseList;
        }
        else if (bType.Namespace == null || bType.Namespace.StartsWith("DataValue"))
        {
            // Only ColumnAttribute names become keys, even for classes read through
            // WebValueAttribute. Hashtable.Add throws if two properties share a column name.
            IDictionary jsonData = new Hashtable();
            PropertyInfo[] propertyInfo = bType.GetProperties(BindingFlags.Instance|BindingFlags.Public);
            ColumnAttribute attribute;
            foreach (PropertyInfo info in propertyInfo)
            {
                attribute = (ColumnAttribute)Attribute.GetCustomAttribute(info, typeof(ColumnAttribute), false);
                if (attribute != null)
                {
                    // Null property values are stored as null entries, which the reader skips.
                    jsonData.Add(attribute.columnName, ParseClassToJson(info.GetValue(bValue,null)));
                }
                
            }
            return jsonData;
        }
        else if (bType.IsValueType || bType.Equals(typeof(string))||bType.Equals(typeof(ArrayList))||bType.Equals(typeof(BitArray)))
        {
            // The same instance is returned without copying, so a returned ArrayList is shared
            // with the source object.
            return bValue;
        }
    
        return null;
    }

}
