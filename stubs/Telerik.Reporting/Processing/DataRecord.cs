// Stand-in for Telerik Reporting's data binding: turns what a data source returns (a data adapter, table, list
// of objects or of plain values) into rows of named fields, and converts values between the types reports use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Telerik.Reporting.Processing
{
    /// <summary>One data row: field names (matched without regard to case) and values.</summary>
    internal class DataRecord
    {
        private readonly List<string> names = new List<string>();
        private readonly List<object> values = new List<object>();

        private void Add(string name, object value)
        {
            names.Add(name);
            values.Add(value is DBNull ? null : value);
        }

        public object this[string name]
        {
            get
            {
                var index = names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new InvalidOperationException("The data source has no field '" + name + "'.");
                }
                return values[index];
            }
        }

        public IDictionary<string, object> ToDictionary()
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < names.Count; i++)
            {
                result[names[i]] = values[i];
            }
            return result;
        }

        public override string ToString()
        {
            return string.Join("; ", names.Select((n, i) => n + "=" + ValueConverter.ToText(values[i])));
        }

        /// <summary>Reads the rows of any data the reports bind; null gives no rows.</summary>
        public static List<DataRecord> Read(object data)
        {
            var rows = new List<DataRecord>();
            var adapter = data as IDataAdapter;
            if (adapter != null)
            {
                var set = new DataSet();
                try
                {
                    adapter.Fill(set);
                }
                finally
                {
                    (adapter as IDisposable)?.Dispose();
                }
                data = set;
            }
            var dataSet = data as DataSet;
            if (dataSet != null)
            {
                data = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
            }
            var table = data as DataTable;
            if (table != null)
            {
                data = table.DefaultView;
            }
            if (data == null)
            {
                return rows;
            }
            var list = data as IEnumerable;
            if (list == null || data is string)
            {
                list = new[] { data };
            }
            foreach (var item in list)
            {
                rows.Add(FromItem(item));
            }
            return rows;
        }

        private static DataRecord FromItem(object item)
        {
            var record = new DataRecord();
            var view = item as DataRowView;
            if (view != null)
            {
                foreach (DataColumn column in view.Row.Table.Columns)
                {
                    record.Add(column.ColumnName, view.Row[column]);
                }
            }
            else if (item == null || item is string || item is DateTime || item.GetType().IsPrimitive || item is decimal)
            {
                // A list of plain values gives one field named Item, as "= Fields.Item" reads it.
                record.Add("Item", item);
            }
            else
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
                {
                    record.Add(property.Name, property.GetValue(item));
                }
            }
            return record;
        }
    }

    internal static class ValueConverter
    {
        /// <summary>Converts a value for a method argument or parameter: strings are parsed, lists become arrays.</summary>
        public static object ChangeType(object value, Type target)
        {
            if (target == typeof(object))
            {
                return value;
            }
            var type = Nullable.GetUnderlyingType(target) ?? target;
            if (value == null || value is DBNull)
            {
                return type == target && type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return ToText(value);
            }
            if (type.IsArray)
            {
                var items = Items(value);
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(ChangeType(items[i], type.GetElementType()), i);
                }
                return array;
            }
            if (!(value is string) && value is IEnumerable)
            {
                var items = Items(value);
                return items.Count == 0 ? ChangeType(null, target) : ChangeType(items[0], target);
            }
            var text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                {
                    return ChangeType(null, target);
                }
                if (type == typeof(bool))
                {
                    return text == "1" || (text != "0" && bool.Parse(text));
                }
                if (type == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                }
                if (type.IsEnum)
                {
                    return Enum.Parse(type, text, true);
                }
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A single value as a one-item list; an array or list item by item.</summary>
        public static IList<object> Items(object value)
        {
            if (value == null)
            {
                return new object[0];
            }
            if (value is string || !(value is IEnumerable))
            {
                return new[] { value };
            }
            return ((IEnumerable)value).Cast<object>().ToList();
        }

        public static string ToText(object value)
        {
            if (value == null || value is DBNull)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (!(value is string) && value is IEnumerable)
            {
                return string.Join(", ", Items(value).Select(ToText));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
