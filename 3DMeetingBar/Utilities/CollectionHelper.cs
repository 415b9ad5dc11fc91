/*
 * Turns DataTable rows into objects by reflection: ConvertTo walks the rows (a null table gives an
 * empty list), CreateItem builds each object, and ChangeType converts each cell to the target
 * type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace _3DMeetingBar.Utilities
{
    /// <summary>
    /// DataTable 转实体: 列名与公共可写属性名对应(不区分大小写)
    /// </summary>
    internal static class CollectionHelper
    {
        public static List<T> ConvertTo<T>(DataTable table)
        {
            var list = new List<T>();
            if (table == null)
                return list;
            foreach (DataRow row in table.Rows)
                list.Add(CreateItem<T>(row));
            return list;
        }

        public static T CreateItem<T>(DataRow row)
        {
            Type type = typeof(T);
            // Only string and primitive types read the first column directly; a DBNull there gives
            // default(T).
            if (type == typeof(string) || type.IsPrimitive)
                return row[0] == DBNull.Value ? default(T) : (T)ChangeType(row[0], type);
            // Other types need a public parameterless constructor; a column with no matching
            // writable property, or a cell holding DBNull, leaves the property at its default.
            T item = Activator.CreateInstance<T>();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = type.GetProperty(column.ColumnName,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object value = row[column];
                if (property == null || !property.CanWrite || value == DBNull.Value)
                    continue;
                property.SetValue(item, ChangeType(value, property.PropertyType), null);
            }
            return item;
        }

        private static object ChangeType(object value, Type type)
        {
            // Nullable targets are unwrapped, so a cell of 5 converts to int for an int? property;
            // Convert.ChangeType throws on values it cannot convert.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return Convert.ChangeType(value, target);
        }
    }
}
