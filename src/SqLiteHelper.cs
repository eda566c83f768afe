/*
 * Runs caller-supplied SQL text against property.db in the application base directory. Each call
 * opens its own connection, runs the SQL and closes the connection. Errors are swallowed and
 * reported only through the return value: null from queries, -1 from a single statement and false
 * from a batch. The list overload runs all of its statements in one transaction, so either all of
 * them apply or none do.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace PropertyCardV2
{
    /// <summary>
    /// Sqlite数据库操作类
    /// </summary>
    class SqLiteHelper
    {
        private static string strconn
        {
            // Built on every access; the file name is appended directly to the application base
            // directory.
            get{return string.Format("Data Source={0};Version=3;", AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "property.db");}
        }

        #region 数据库查询操作

        /// <summary>
        /// 方法：返回一张表的所有数据
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            // Fills a DataTable with every result row. Any error gives null instead, so callers
            // must tell null apart from an empty table.
            using (SQLiteConnection conn = new SQLiteConnection(strconn))
            {
                try
                {
                    conn.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, conn);
                    DataTable dt = new DataTable();
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                    adapter.Fill(dt);
                    return dt;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 方法：返回第一行第一列数据
        /// </summary>
        public static object GetSingleResult(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(strconn))
            {
                try
                {
                    conn.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, conn);
                    // ExecuteScalar gives the first column of the first row, or null when there
                    // are no rows. Because errors also give null, the two cases look the same to
                    // callers.
                    return command.ExecuteScalar();
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 方法：执行SQL语句
        /// </summary>
        /// <returns>受影响的行数</returns>
        public static int GetExecuteResult(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(strconn))
            {
                try
                {
                    conn.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, conn);
                    // Gives the number of changed rows. Callers such as EditViewModel's save treat
                    // only values above zero as success, since -1 means an error.
                    return command.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 方法：执行批量的SQL语句
        /// </summary>
        public static bool GetExecuteResult(List<String> sql_list)
        {
            using (SQLiteConnection conn = new SQLiteConnection(strconn))
            {
                try
                {
                    conn.Open();

                    // Every statement shares this transaction. The first one that throws rolls
                    // back all earlier ones and the method returns false, while an empty list
                    // commits nothing and returns true.
                    using (SQLiteTransaction trans = conn.BeginTransaction())
                    {
                        SQLiteCommand cmd = new SQLiteCommand();
                        cmd.Connection = conn;
                        try
                        {
                            foreach (string strsql in sql_list)
                            {
                                cmd.CommandText = strsql;
                                cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                            return true;
                        }
                        catch (System.Exception)
                        {
                            trans.Rollback();
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    // Catches failures outside the statements themselves, such as opening the
                    // connection or starting the transaction.
                    return false;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        #endregion
     
    }
}
