/*
 * Builds and runs parameterized SQL Server commands from plain objects. Insert and update
 * statements are assembled from an entity's non-null public properties. Query, non-query and
 * scalar calls bind the public properties of a parameter object to @Name placeholders in
 * caller-written SQL. An array-valued property is expanded into one parameter per element, and its
 * placeholder is replaced by a parenthesized list, so it can feed an IN clause. Every method opens
 * the given connection if it is closed. When no transaction is passed, the method closes and
 * disposes that connection in a finally block. Query results are read into a DataSet and mapped by
 * name either onto new instances of a type or onto ExpandoObject rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Reflection;

namespace GARTALIN.Client.Core.Utility
{

    /// <summary>
    /// Has no fields, and every method works only on its arguments, so one instance can serve any
    /// number of calls and connections. The one rule shared by all members is connection ownership:
    /// without a transaction the callee ends the connection's life, and with a transaction the
    /// caller keeps it.
    /// </summary>
    public class SqlClinet
    {

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection"></param>
        /// <param name="entity">实体类</param>
        /// <param name="Table">表名</param>
        /// <param name="OnlyField">唯一标识</param>
        /// <param name="tra"></param>
        /// <returns></returns>
        public int Insert<T>(SqlConnection connection, T entity, string Table, string OnlyField, SqlTransaction tra = null) where T : class
        {
            // Opening here and closing in the finally below only pair up for calls without a
            // transaction. With tra set, the connection is already open under that transaction,
            // and the caller keeps it for commit, rollback and closing.
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                // column and value grow in step as ",Name" and ",@Name" pairs. Each pair has a
                // leading comma that Trim(',') strips when the text is built. For properties A=1,
                // B=null, C=2 they end as ",A,C" and ",@A,@C".
                string column = string.Empty;
                string value = string.Empty;
                List<SqlParameter> parameterList = new List<SqlParameter>();
                Type type = entity.GetType();
                // Properties are read from the runtime type. Any public property whose value is
                // non-null becomes a column, so null properties are left out of the INSERT and the
                // table's defaults or NULL apply to them.
                PropertyInfo[] infos = type.GetProperties();
                foreach (PropertyInfo property in infos)
                {
                    object itemValue = property.GetValue(entity, null);
                    if (itemValue != null)
                    {
                        // The column named by OnlyField is never written, even when its property
                        // is set. Its value comes back instead through the OUTPUT clause built
                        // below.
                        if (OnlyField != property.Name)
                        {
                            column += "," + property.Name;
                            value += ",@" + property.Name;
                            // The test goes by the text of the type name, so any array type except
                            // byte[] counts, and byte[] stays one binary parameter. For Tags =
                            // {"a","b"} this adds @Tags0 and @Tags1 and turns "@Tags" in value
                            // into "(@Tags0,@Tags1)".
                            if (property.PropertyType.ToString().Contains("[]") && property.PropertyType != typeof(byte[]))
                            {
                                var adptest = (Array)property.GetValue(entity, null);
                                string item = "";
                                // An empty array adds no parameters, and item stays empty, so the
                                // placeholder becomes "()".
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                value = value.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                // A scalar value binds as one parameter whose name is the
                                // placeholder just appended to value.
                                parameterList.Add(new SqlParameter("@" + property.Name, property.GetValue(entity)));
                            }
                        }
                    }

                }
                command.Connection = connection;
                // With Table "Users", OnlyField "Id" and the pairs above, the text is "INSERT INTO
                // Users(A,C) output inserted.Id VALUES(@A,@C)". The OUTPUT clause makes the new
                // row's Id the single value ExecuteScalar returns. Table and OnlyField go into the
                // text as given, not as parameters.
                command.CommandText = "INSERT INTO " + Table + "(" + column.Trim(',') + ") output inserted." + OnlyField + " VALUES(" + value.Trim(',') + ")";
                // A null transaction runs the command outside any transaction.
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                int result;
                try
                {
                    // The key passes through its string form and int.Parse, so OnlyField must name
                    // a column whose value prints as an integer. A uniqueidentifier key throws
                    // FormatException here, and the finally below still runs.
                    result = int.Parse(command.ExecuteScalar().ToString());
                }
                finally
                {
                    // Without a transaction the connection is closed and disposed whether the
                    // command succeeded or threw. Callers must therefore pass a new connection
                    // object to each such call.
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 插入数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection"></param>
        /// <param name="entity"></param>
        /// <param name="Table"></param>
        /// <param name="OnlyField"></param>
        /// <param name="tra"></param>
        /// <returns></returns>
        public T Insert<T>(SqlConnection connection, object entity, string Table, string OnlyField, SqlTransaction tra = null)
        {
            // Builds the same columns, parameters and OUTPUT clause as the int-returning Insert.
            // It takes entity as object, and it returns the generated key converted to T instead
            // of parsed as int.
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                string column = string.Empty;
                string value = string.Empty;
                List<SqlParameter> parameterList = new List<SqlParameter>();
                Type type = entity.GetType();
                PropertyInfo[] infos = type.GetProperties();
                foreach (PropertyInfo property in infos)
                {
                    object itemValue = property.GetValue(entity, null);
                    if (itemValue != null)
                    {
                        if (OnlyField != property.Name)
                        {
                            column += "," + property.Name;
                            value += ",@" + property.Name;
                            if (property.PropertyType.ToString().Contains("[]") && property.PropertyType != typeof(byte[]))
                            {
                                var adptest = (Array)property.GetValue(entity, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                value = value.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, property.GetValue(entity)));
                            }
                        }
                    }

                }
                command.Connection = connection;
                // The resulting text is the same as in the int-returning Insert; the extra space
                // before output does not change the statement.
                command.CommandText = "INSERT INTO " + Table + "(" + column.Trim(',') + ")  output inserted." + OnlyField + " VALUES(" + value.Trim(',') + ")";
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                string result;
                try
                {
                    // The scalar is kept as a string, and conversion to T happens only after the
                    // finally has released the connection.
                    result = command.ExecuteScalar().ToString();
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                // Convert.ChangeType parses the string into T. An OUTPUT value of 42 gives 42L for
                // T = long or "42" for T = string. For a T that Convert.ChangeType cannot build
                // from a string, this line throws.
                return (T)Convert.ChangeType(result, typeof(T));
            }
        }

        /// <summary>
        /// Runs a plain INSERT without an OUTPUT clause and reports only whether a row was written.
        /// SIField may be null, in which case every non-null property becomes a column, the key
        /// included.
        /// </summary>
        public bool InsertA(SqlConnection connection, object entity, string Table, string SIField, SqlTransaction tra = null)
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                string column = string.Empty;
                string value = string.Empty;
                List<SqlParameter> parameterList = new List<SqlParameter>();
                Type type = entity.GetType();
                PropertyInfo[] infos = type.GetProperties();
                foreach (PropertyInfo property in infos)
                {
                    object itemValue = property.GetValue(entity, null);
                    if (itemValue != null)
                    {
                        // The empty branch drops the property named by SIField. A null SIField
                        // matches no property, so nothing is dropped.
                        if (SIField != null && SIField == property.Name)
                        {

                        }
                        else
                        {
                            column += "," + property.Name;
                            value += ",@" + property.Name;
                            // Array expansion works as in Insert: Ids = {3,4} adds @Ids0 and @Ids1
                            // and puts "(@Ids0,@Ids1)" where "@Ids" stood.
                            if (property.PropertyType.ToString().Contains("[]") && property.PropertyType != typeof(byte[]))
                            {
                                var adptest = (Array)property.GetValue(entity, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                value = value.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, property.GetValue(entity)));
                            }
                        }


                    }

                }
                command.Connection = connection;
                // For non-null properties A and B this gives "INSERT INTO Users(A,B)
                // VALUES(@A,@B)". If every property is null, both lists stay empty and the text
                // reads "Users()  VALUES()".
                command.CommandText = "INSERT INTO " + Table + "(" + column.Trim(',') + ")  VALUES(" + value.Trim(',') + ")";
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                int result;
                try
                {
                    // ExecuteNonQuery returns the count of affected rows. A single-row insert
                    // gives 1 and so true; 0 or -1 gives false.
                    result = command.ExecuteNonQuery();
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result > 0;
            }
        }

        public bool Update<T>(SqlConnection connection, T entity, string Table, string OnlyField, SqlTransaction tra = null) where T : class
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                // sqlText holds the fixed head and sqlValue collects ",Col=@Col" pairs; the
                // leading comma is trimmed when the text is joined.
                string sqlText = "Update " + Table + " SET ";
                string sqlValue = string.Empty;
                List<SqlParameter> parameterList = new List<SqlParameter>();
                Type type = typeof(T);
                PropertyInfo[] infos = type.GetProperties();
                foreach (PropertyInfo property in infos)
                {
                    // A null property is neither set nor bound, so its column keeps the stored
                    // value. This method cannot write NULL to a column.
                    object itemValue = property.GetValue(entity, null);
                    if (itemValue != null)
                    {
                        // The key is kept out of the SET list so it is not rewritten. It still
                        // reaches the binding block below, which creates the @OnlyField parameter
                        // the WHERE clause reads.
                        if (OnlyField != property.Name)
                        {
                            sqlValue += "," + property.Name + "=@" + property.Name;
                        }
                    }

                    // This second check binds every non-null property, the key included. If the
                    // key property is null, no @OnlyField parameter exists and the command fails
                    // when it runs.
                    if (itemValue != null)
                    {
                        if (property.PropertyType.ToString().Contains("[]") && property.PropertyType != typeof(byte[]))
                        {
                            var adptest = (Array)property.GetValue(entity, null);
                            string item = "";
                            for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                item += "@" + property.Name + i + ",";
                            }
                            // For an array property Ids = {3,4}, "Ids=@Ids" becomes
                            // "Ids=(@Ids0,@Ids1)" in the SET list.
                            sqlValue = sqlValue.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                        }
                        else
                        {
                            parameterList.Add(new SqlParameter("@" + property.Name, property.GetValue(entity)));
                        }
                    }

                }
                command.Connection = connection;
                // With Id=7, Name="x", Age=null and OnlyField "Id", the text is "Update Users SET
                // Name=@Name WHERE Id=@Id" with parameters @Name="x" and @Id=7. If only the key is
                // non-null, the SET list is empty and the text reads "SET  WHERE Id=@Id".
                command.CommandText = sqlText + sqlValue.Trim(',') + " WHERE " + OnlyField + "=@" + OnlyField;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                bool result;
                try
                {
                    // True when at least one row matched the key. A key with no row gives false
                    // rather than an exception.
                    result = command.ExecuteNonQuery() > 0;
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Builds the statement the same way as Update&lt;T&gt;, but reads properties from entity's
        /// runtime type. An anonymous object such as new { Id = 7, Name = "x" } therefore works,
        /// and each public property it declares is considered.
        /// </summary>
        public bool Update(SqlConnection connection, object entity, string Table, string OnlyField, SqlTransaction tra = null)
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                string sqlText = "Update " + Table + " SET ";
                string sqlValue = string.Empty;
                List<SqlParameter> parameterList = new List<SqlParameter>();
                Type type = entity.GetType();
                PropertyInfo[] infos = type.GetProperties();
                foreach (PropertyInfo property in infos)
                {
                    object itemValue = property.GetValue(entity, null);
                    if (itemValue != null)
                    {
                        if (OnlyField != property.Name)
                        {
                            sqlValue += "," + property.Name + "=@" + property.Name;
                        }
                    }
                    // Binding follows the same rules as in Update<T>: every non-null property, the
                    // key included, gets a parameter of its own name.
                    if (itemValue != null)
                    {
                        if (property.PropertyType.ToString().Contains("[]") && property.PropertyType != typeof(byte[]))
                        {
                            var adptest = (Array)property.GetValue(entity, null);
                            string item = "";
                            for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                item += "@" + property.Name + i + ",";
                            }
                            sqlValue = sqlValue.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                        }
                        else
                        {
                            parameterList.Add(new SqlParameter("@" + property.Name, property.GetValue(entity)));
                        }
                    }


                }
                command.Connection = connection;
                // The WHERE clause compares OnlyField to its own property's value, so that
                // property must be non-null for the statement to bind.
                command.CommandText = sqlText + sqlValue.Trim(',') + " WHERE " + OnlyField + "=@" + OnlyField;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                bool result;
                try
                {
                    // True when at least one row was changed under the given key.
                    result = command.ExecuteNonQuery() > 0;
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection"></param>
        /// <param name="sqlText"></param>
        /// <param name="sqlPara"></param>
        /// <returns></returns>
        public List<T> QueryList<T>(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null) where T : class
        {
            // The query methods take caller-written SQL and bind each non-null public property of
            // sqlPara to the placeholder of the same name. A placeholder whose property is null
            // gets no parameter, so the command fails on it. A null sqlPara sends the text with no
            // parameters.
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            // For Ids = {1,2,3} and "WHERE Id IN @Ids", the text becomes "WHERE Id
                            // IN (@Ids0,@Ids1,@Ids2)" with three parameters bound.
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                // Replace rewrites every occurrence of "@Ids" in the text, so one
                                // list can be used more than once in a query.
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                // SqlDataAdapter.Fill runs on the already open connection and leaves it open. The
                // finally below is therefore what ends a call without a transaction.
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    DataSet dataSet = new DataSet();
                    try
                    {
                        adapter.Fill(dataSet);
                    }
                    finally
                    {
                        if (tra == null)
                        {
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                    // Returns null rather than an empty list when the first result set has no
                    // rows, so callers must test for null before iterating.
                    List<T> resulttab = null;
                    // Only table 0 is mapped. Further result sets from a multi-statement batch are
                    // filled and then ignored.
                    if (dataSet.Tables != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        // Mapping is by case-insensitive column name; each row becomes a new T.
                        resulttab = DataSetToList<T>(dataSet, 0);
                    }
                    return resulttab;
                }
            }
        }
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sqlText"></param>
        /// <param name="sqlPara"></param>
        /// <returns></returns>
        public List<object> QueryList(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null)
        {
            // Binds parameters the same way as QueryList<T>. Each row becomes an ExpandoObject
            // whose members are the column names, so callers can read row.Name through dynamic.
            if (connection.State == ConnectionState.Closed) connection.Open();

            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            // Any array property is expanded into a parenthesized parameter list,
                            // exactly as in QueryList<T>.
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {

                    DataSet dataSet = new DataSet();
                    try
                    {
                        // Only table 0 of the filled DataSet is read below.
                        adapter.Fill(dataSet);
                    }
                    finally
                    {
                        if (tra == null)
                        {
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                    List<Object> resultList = new List<object>();
                    if (dataSet.Tables != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < dataSet.Tables[0].Rows.Count; j++)
                        {
                            // ExpandoObject is used through its IDictionary interface so members
                            // can be added under runtime column names. A NULL cell is stored as
                            // DBNull.Value, not null.
                            IDictionary<string, object> resultdic = new ExpandoObject();

                            for (int i = 0; i < dataSet.Tables[0].Columns.Count; i++)
                            {
                                resultdic[dataSet.Tables[0].Columns[i].ColumnName] = dataSet.Tables[0].Rows[j][i];
                            }
                            resultList.Add(resultdic);
                        }

                    }
                    // Returns null for no rows, as QueryList<T> does. The row conversion matches
                    // what DataSetToList does for table 0.
                    return dataSet.Tables[0].Rows.Count > 0 ? resultList : null;
                }

            }
        }
        /// <summary>
        /// 查询第一行数据转换成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection"></param>
        /// <param name="sqlText"></param>
        /// <param name="sqlPara"></param>
        /// <returns></returns>
        public T Query<T>(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null) where T : class
        {
            // The instance is created before the query so it can be filled in place. T needs a
            // public parameterless constructor, or Activator throws before the connection is
            // opened.
            T m = Activator.CreateInstance<T>();
            if (connection.State == ConnectionState.Closed) connection.Open();

            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            // Array parameters expand into a parenthesized list as in the other
                            // query methods.
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    DataSet dataSet = new DataSet();
                    try
                    {
                        adapter.Fill(dataSet);
                    }
                    finally
                    {
                        if (tra == null)
                        {
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                    // Only row 0 is read; any further rows are ignored.
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        // Each property is looked up through the row indexer by its name, so every
                        // public property of T needs a column of that name in the result, or
                        // DataRow throws. This differs from DataSetToList<T>, which skips
                        // unmatched names.
                        foreach (System.Reflection.PropertyInfo propertyInfo in typeof(T).GetProperties())
                        {
                            // DBNull cells are skipped, so the property keeps whatever value the
                            // constructor gave it.
                            if (dataSet.Tables[0].Rows[0][propertyInfo.Name] != DBNull.Value)
                            {
                                // A nullable enum property gets a parse of the cell's text. An int
                                // cell 2 becomes "2", which Enum.Parse accepts as the member with
                                // value 2; a string cell "Active" parses by member name.
                                if (Nullable.GetUnderlyingType(propertyInfo.PropertyType) != null && Nullable.GetUnderlyingType(propertyInfo.PropertyType).IsEnum)
                                {
                                    Type n = Nullable.GetUnderlyingType(propertyInfo.PropertyType);
                                    propertyInfo.SetValue(m, Enum.Parse(n, dataSet.Tables[0].Rows[0][propertyInfo.Name].ToString()));
                                }
                                else
                                {
                                    // Other properties get the cell value as is, so the column's
                                    // CLR type must be assignable to the property type.
                                    propertyInfo.SetValue(m, dataSet.Tables[0].Rows[0][propertyInfo.Name], null);
                                }

                            }
                        }
                    }
                    // T is constrained to a class, so default(T) is null, and a query with no rows
                    // returns null.
                    return (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0) ? m : default(T);
                }
            }
        }
        /// <summary>
        /// 查询第一行数据
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sqlText"></param>
        /// <param name="sqlPara"></param>
        /// <returns></returns>
        public object Query(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null)
        {
            // Returns the first row as an ExpandoObject keyed by column name, or null when the
            // first result set is empty.
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.Parameters.AddRange(parameterList.ToArray());
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    DataSet dataSet = new DataSet();
                    try
                    {
                        adapter.Fill(dataSet);
                    }
                    finally
                    {
                        if (tra == null)
                        {
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                    IDictionary<string, object> result = new ExpandoObject();
                    if (dataSet.Tables != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataColumn column in dataSet.Tables[0].Columns)
                        {

                            // Later rows and later result sets are not read.
                            result[column.ColumnName] = dataSet.Tables[0].Rows[0][column.ColumnName];
                        }
                    }
                    // Null here signals no row, so callers using dynamic must check before reading
                    // members.
                    return dataSet.Tables[0].Rows.Count > 0 ? result : null;
                }
            }
        }

        /// <summary>
        /// Returns the whole filled DataSet, with one table per result set the batch or procedure
        /// returns. It returns that DataSet even when it has no rows. comType lets sqlText name a
        /// stored procedure when set to StoredProcedure.
        /// </summary>
        public DataSet ExecuteDataSet(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null, CommandType comType = System.Data.CommandType.Text)
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        object itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                // CommandType applies to the text after array placeholders were expanded.
                command.CommandType = comType;
                command.Parameters.AddRange(parameterList.ToArray());
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    DataSet dataSet = new DataSet();
                    try
                    {
                        adapter.Fill(dataSet);
                    }
                    finally
                    {
                        if (tra == null)
                        {
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                    // The DataSet stays usable after the connection is disposed because Fill has
                    // already copied all rows into it.
                    return dataSet;
                }

            }
        }
        /// <summary>
        /// Returns the server's count of affected rows. For statements that affect none, such as
        /// DDL, SqlCommand reports -1.
        /// </summary>
        public int ExecuteNonQuery(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null, CommandType comType = System.Data.CommandType.Text)
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.CommandType = comType;
                command.Parameters.AddRange(parameterList.ToArray());
                int result;
                try
                {
                    // Any exception from the server passes through here after the finally has
                    // released a connection used without a transaction.
                    result = command.ExecuteNonQuery();
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 执行Sql并返回第一行第一列数据
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sqlText"></param>
        /// <param name="sqlPara"></param>
        /// <param name="tra"></param>
        /// <param name="comType"></param>
        /// <returns></returns>
        public object ExecuteScalar(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null, CommandType comType = System.Data.CommandType.Text)
        {
            // Returns the first column of the first row. The result is null when there are no rows
            // and DBNull.Value when that cell is NULL.
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.CommandType = comType;
                command.Parameters.AddRange(parameterList.ToArray());
                object result;
                try
                {
                    // Extra rows and columns are discarded by ExecuteScalar itself.
                    result = command.ExecuteScalar();
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Runs the same command as ExecuteScalar and casts the result to T.
        /// </summary>
        public T ExecuteScalar<T>(SqlConnection connection, string sqlText, object sqlPara = null, SqlTransaction tra = null, CommandType comType = System.Data.CommandType.Text)
        {
            if (connection.State == ConnectionState.Closed) connection.Open();
            using (SqlCommand command = new SqlCommand())
            {
                List<SqlParameter> parameterList = new List<SqlParameter>();
                if (sqlPara != null)
                {
                    foreach (var property in sqlPara.GetType().GetProperties())
                    {
                        var itemValue = property.GetValue(sqlPara, null);
                        if (itemValue != null)
                        {
                            if (property.PropertyType.ToString().Contains("[]"))
                            {
                                var adptest = (Array)property.GetValue(sqlPara, null);
                                string item = "";
                                for (int i = 0; i < adptest.Length; i++)//和有的数组一样，只需求出插入数据的数组长度即可
                                {
                                    parameterList.Add(new SqlParameter("@" + property.Name + i, adptest.GetValue(i)));//将数组中变长的每一个小项插入
                                    item += "@" + property.Name + i + ",";
                                }
                                sqlText = sqlText.Replace("@" + property.Name, "(" + item.Trim(',') + ")");//把括号符号加进去
                            }
                            else
                            {
                                parameterList.Add(new SqlParameter("@" + property.Name, itemValue));
                            }
                        }

                    }
                }
                command.Connection = connection;
                command.CommandText = sqlText;
                command.Transaction = tra;
                command.CommandType = comType;
                command.Parameters.AddRange(parameterList.ToArray());
                object result;
                try
                {
                    result = command.ExecuteScalar();
                }
                finally
                {
                    if (tra == null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                // Casting a boxed object to a value type unboxes only to the exact stored type.
                // SELECT COUNT(*) yields an int, so T = int works while T = long throws
                // InvalidCastException. A no-row null works only for a reference or nullable T.
                return (T)result;
            }
        }

        /// <summary>
        /// Converts one table into a list of ExpandoObject rows keyed by column name. A null
        /// DataSet, one with no tables, or a negative index gives null. An index past the last
        /// table throws from the Tables indexer. An empty table gives an empty list, unlike
        /// QueryList.
        /// </summary>
        public List<object> DataSetToList(DataSet dataSet, int tableIndex)
        {
            if (dataSet == null || dataSet.Tables.Count <= 0 || tableIndex < 0)
            {
                return null;
            }
            System.Data.DataTable dt = dataSet.Tables[tableIndex];
            var result = new List<object>();
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                IDictionary<string, object> resultt = new ExpandoObject();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Cell values keep their CLR types, and NULL cells stay DBNull.Value.
                    resultt[dt.Columns[i].ColumnName] = dt.Rows[j][i];

                }
                result.Add(resultt);
            }
            return result;
        }

        /// <summary>
        /// Maps each row of the chosen table onto a new T by walking the columns and finding a
        /// property with the same upper-cased name. A column with no matching property is skipped,
        /// and a property with no column keeps its constructor value. An empty table gives an empty
        /// list.
        /// </summary>
        public List<T> DataSetToList<T>(DataSet dataSet, int tableIndex)
        {
            if (dataSet == null || dataSet.Tables.Count <= 0 || tableIndex < 0)
            {
                return null;
            }
            System.Data.DataTable dt = dataSet.Tables[tableIndex];
            var result = new List<T>();
            //遍历表的各行
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // T needs a public parameterless constructor for Activator to build one per row.
                T m = Activator.CreateInstance<T>();
                //遍历表的每行中各列
                for (int i = 0; i < dt.Columns.Count; i++)
                {//遍历对象属性
                    // The property list is scanned again for each column. With 10 columns and 20
                    // properties, a row costs up to 200 name comparisons.
                    foreach (System.Reflection.PropertyInfo propertyInfo in typeof(T).GetProperties())
                    {
                        // ToUpper on both sides makes the match ignore case, so a column
                        // CUSTOMERNAME fills property CustomerName.
                        if (dt.Columns[i].ColumnName.ToUpper().Equals(propertyInfo.Name.ToUpper()))
                        {
                            if (dt.Rows[j][i] != DBNull.Value)
                            {
                                // Nullable enum properties are parsed from the cell's text, so
                                // both numeric and name cells convert, as in Query<T>.
                                if (Nullable.GetUnderlyingType(propertyInfo.PropertyType) != null && Nullable.GetUnderlyingType(propertyInfo.PropertyType).IsEnum)
                                {
                                    Type n = Nullable.GetUnderlyingType(propertyInfo.PropertyType);
                                    propertyInfo.SetValue(m, Enum.Parse(n, dt.Rows[j][i].ToString()));
                                }
                                else
                                {
                                    // The raw cell is assigned, so its CLR type must be assignable
                                    // to the property type, or SetValue throws.
                                    propertyInfo.SetValue(m, dt.Rows[j][i], null);
                                }
                            }
                            else
                            {
                                // A NULL cell writes null, which clears a reference or nullable
                                // property.
                                propertyInfo.SetValue(m, null, null);
                            }
                            // Stops at the first matching property. Of two properties whose names
                            // differ only in case, only the first is filled.
                            break;
                        }
                    }
                }
                result.Add(m);
            }
            return result;
        }

        /// <summary>
        /// Returns true when InText contains any listed keyword with a space directly after or
        /// before it, ignoring case. Null returns false. "tom and jerry" matches " and", and "color
        /// red" matches "or " inside a word. "select" alone, with no space beside it, does not
        /// match.
        /// </summary>
        public bool SqlFilter(string InText)
        {
            string word = "and|exec|insert|select|delete|update|chr|mid|master|or|truncate|char|declare|join";
            if (InText == null)
                return false;
            foreach (string i in word.Split('|'))
            {
                // The keywords are already lower case, so lowering InText alone makes the search
                // ignore case. A match on either side ends the scan at once.
                if ((InText.ToLower().IndexOf(i + " ") > -1) || (InText.ToLower().IndexOf(" " + i) > -1))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
