/*
 * Reads and writes rows of the Documents table, each holding an Id, Name, XmlData and
 * DocumentType. Every method opens its own connection from SqlConnectionString, runs one
 * parameterized command and closes it. No connection or transaction is shared between calls, and
 * no call depends on another having run first. The listing query returns a DataView with a
 * constant Visible column of 1, and two helpers build one-row views with the same Name and Visible
 * columns set to 0, so a list bound to that shape can show either documents or a message row.
 * Solution.Deserialize uses Select(Guid) to load stored workflows.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using static Automator.Runtime.Settings;

namespace Automator.Runtime.Classes
{
    public static class DataAccess
    {
        /// <summary>
        /// Returns every document of the given type as the table's default view, so an unknown type
        /// gives an empty view rather than null. The literal 1 as Visible lets callers tell real
        /// rows apart from the message rows of GetErrorView and GetEmptyView, which carry 0.
        /// </summary>
        public static DataView Select(string DocumentType)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "select d.*, 1 as Visible from Documents d where d.DocumentType=@dtname";
                    cmd.Parameters.AddWithValue("@dtname", DocumentType);
                    // The connection is already open, so Fill reads all matching rows into dt and
                    // leaves it open for the using block to dispose.
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                conn.Close();
            }
            return dt.DefaultView;
        }
        /// <summary>
        /// Returns the raw table, with no rows when no document has that Id. Solution.Deserialize
        /// reads Id, Name and XmlData from its first row.
        /// </summary>
        public static DataTable Select(Guid Id)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "select d.* from Documents d where d.Id=@id";
                    cmd.Parameters.AddWithValue("@id", Id);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                conn.Close();
            }
            return dt;
        }
        /// <summary>
        /// Builds a one-row view whose Name holds the message and whose Visible is 0, the same
        /// columns the document list uses, so a failure can be shown in place of documents. Columns
        /// added by name alone are string columns, so Visible holds the text "0".
        /// </summary>
        public static DataView GetErrorView(string Message)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Visible");
            DataRow row = dt.NewRow();
            row["Name"] = Message;
            row["Visible"] = 0;
            dt.Rows.Add(row);
            return dt.DefaultView;
        }
        /// <summary>
        /// Same shape as GetErrorView but with fixed text, for a document type that has no rows.
        /// </summary>
        public static DataView GetEmptyView()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Visible");
            DataRow row = dt.NewRow();
            row["Name"] = "No documents found";
            row["Visible"] = 0;
            dt.Rows.Add(row);
            return dt.DefaultView;
        }
        /// <summary>
        /// Removes the row with this Id. An Id with no row affects nothing and raises no error.
        /// </summary>
        public static void Delete(Guid Id)
        {
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "delete from Documents where Id=@id";
                    cmd.Parameters.AddWithValue("@id", Id);
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }
        /// <summary>
        /// All four values go in as parameters, so the text of Name or Xml never becomes part of
        /// the SQL statement.
        /// </summary>
        public static void Insert(Guid Id, string Name, string Xml, string DocumentType)
        {
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "insert into Documents (Id, Name, XmlData, DocumentType) values (@id, @name, @xml, @doctype)";
                    cmd.Parameters.AddWithValue("@id", Id);
                    cmd.Parameters.AddWithValue("@name", Name);
                    cmd.Parameters.AddWithValue("@xml", Xml);
                    cmd.Parameters.AddWithValue("@doctype", DocumentType);
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }
        /// <summary>
        /// ExecuteScalar gives the first column of the first row, or null when the query returns no
        /// rows, so any row with this Id yields true.
        /// </summary>
        public static bool CheckExists(Guid Id)
        {
            object result = null;
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "select 1 from Documents where Id=@id";
                    cmd.Parameters.AddWithValue("@id", Id);
                    result = cmd.ExecuteScalar();
                }
                conn.Close();
            }
            return result != null;
        }
        /// <summary>
        /// Replaces only XmlData for the given Id, leaving Name and DocumentType as stored. An Id
        /// with no row updates nothing.
        /// </summary>
        public static void Update(Guid Id, string Xml)
        {
            using (SqlConnection conn = new SqlConnection()) {
                conn.ConnectionString = SqlConnectionString.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = conn;
                    cmd.CommandText = "update Documents set XmlData=@xml where Id=@id";
                    cmd.Parameters.AddWithValue("@id", Id);
                    cmd.Parameters.AddWithValue("@xml", Xml);
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }
    }
}
