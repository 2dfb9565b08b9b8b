// Stand-in for System.Data.OleDb, Windows' OLE DB to SQL Server, which runs nowhere here. It holds
// only the members that src/ calls and hands every call on to PostgreSQL through Npgsql. Database
// names are case-insensitive, Master is postgres, and the schema dbo is searched first, so that
// dbo.IS_Commands and IS_Commands are one table. Connections are not pooled: one that is left open
// stays an open server connection.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal NpgsqlConnectionStringBuilder settings = new NpgsqlConnectionStringBuilder();
		internal NpgsqlConnection npgsqlConnection;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
			oleDb.ConnectionString = connectionString;
			settings.Host = Value(oleDb, "Data Source");
			settings.Username = Value(oleDb, "Uid");
			settings.Password = Value(oleDb, "Pwd");
			string database = Value(oleDb, "Initial Catalog").ToLowerInvariant();
			settings.Database = database == "master" ? "postgres" : database;
			settings.Pooling = false;
			settings.SearchPath = "dbo,public";
			npgsqlConnection = new NpgsqlConnection(settings.ConnectionString);
		}

		private static string Value(DbConnectionStringBuilder oleDb, string key)
		{
			object value;
			return oleDb.TryGetValue(key, out value) ? value.ToString() : "";
		}

		public void Open()
		{
			npgsqlConnection.Open();
		}

		public void Close()
		{
			npgsqlConnection.Close();
		}
	}

	public class OleDbCommand : IDisposable
	{
		private string commandText;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			this.commandText = commandText;
			Connection = connection;
		}

		public CommandType CommandType { get; set; }
		public OleDbConnection Connection { get; set; }
		public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

		/// <summary>
		/// A stored procedure is the PostgreSQL function of that name, called with the parameters
		/// in the order added, each converted to its SqlDbType here.
		/// </summary>
		internal NpgsqlCommand Build()
		{
			NpgsqlCommand command = new NpgsqlCommand(commandText, Connection.npgsqlConnection);
			if(CommandType == CommandType.StoredProcedure)
			{
				command.CommandText = "SELECT * FROM " + commandText + "(" +
					string.Join(",", Parameters.list.Select((parameter, i) => "$" + (i + 1))) + ")";
				foreach(OleDbParameter parameter in Parameters.list)
				{
					command.Parameters.Add(new NpgsqlParameter { Value = parameter.Converted() });
				}
			}
			return command;
		}

		/// <summary>
		/// The rows are read in full before it returns, so that a procedure's changes are committed
		/// then, as on SQL Server; the connection stays open, and with CloseConnection closing the
		/// reader closes it.
		/// </summary>
		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			DataTable rows = new DataTable();
			new OleDbDataAdapter(this).Fill(rows);
			return new OleDbDataReader(rows.CreateDataReader(), behavior == CommandBehavior.CloseConnection ? Connection : null);
		}

		/// <summary>
		/// RESTORE DATABASE name FROM DISK = 'file' (re)creates the database and runs the file's
		/// SQL text in it. Its MOVE clauses name SQL Server's data files and are ignored.
		/// </summary>
		public int ExecuteNonQuery()
		{
			Match restore = Regex.Match(commandText, @"^\s*RESTORE DATABASE (\w+) FROM DISK = '((?:[^']|'')*)'", RegexOptions.IgnoreCase);
			if(!restore.Success)
			{
				return Build().ExecuteNonQuery();
			}
			string database = restore.Groups[1].Value.ToLowerInvariant();
			new NpgsqlCommand("DROP DATABASE IF EXISTS " + database + " WITH (FORCE)", Connection.npgsqlConnection).ExecuteNonQuery();
			new NpgsqlCommand("CREATE DATABASE " + database, Connection.npgsqlConnection).ExecuteNonQuery();
			NpgsqlConnectionStringBuilder restored = new NpgsqlConnectionStringBuilder(Connection.settings.ConnectionString);
			restored.Database = database;
			using(NpgsqlConnection connection = new NpgsqlConnection(restored.ConnectionString))
			{
				connection.Open();
				string backup = File.ReadAllText(restore.Groups[2].Value.Replace("''", "'"));
				return new NpgsqlCommand(backup, connection).ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
		}
	}

	public class OleDbParameter
	{
		private SqlDbType sqlDbType;

		internal OleDbParameter(SqlDbType sqlDbType)
		{
			this.sqlDbType = sqlDbType;
		}

		public object Value { get; set; }

		/// <summary>
		/// Text that is no number fails here for Int and BigInt, when the command runs.
		/// </summary>
		internal object Converted()
		{
			switch(sqlDbType)
			{
				case SqlDbType.Int:
					return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
				case SqlDbType.BigInt:
					return Convert.ToInt64(Value, CultureInfo.InvariantCulture);
				default:
					return Convert.ToString(Value, CultureInfo.InvariantCulture);
			}
		}
	}

	public class OleDbParameterCollection
	{
		internal List<OleDbParameter> list = new List<OleDbParameter>();

		public OleDbParameter Add(string parameterName, SqlDbType sqlDbType)
		{
			OleDbParameter parameter = new OleDbParameter(sqlDbType);
			list.Add(parameter);
			return parameter;
		}
	}

	/// <summary>
	/// Close also closes the connection of its command, when that was run with CloseConnection.
	/// </summary>
	public class OleDbDataReader
	{
		private DataTableReader rows;
		private OleDbConnection connection;

		internal OleDbDataReader(DataTableReader rows, OleDbConnection connection)
		{
			this.rows = rows;
			this.connection = connection;
		}

		public object this[int ordinal] { get { return rows[ordinal]; } }
		public object this[string name] { get { return rows[name]; } }

		public bool Read()
		{
			return rows.Read();
		}

		public void Close()
		{
			rows.Close();
			if(connection != null)
			{
				connection.Close();
			}
		}
	}

	public class OleDbDataAdapter
	{
		private OleDbCommand selectCommand;

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			this.selectCommand = selectCommand;
		}

		public int Fill(DataTable dataTable)
		{
			return new NpgsqlDataAdapter(selectCommand.Build()).Fill(dataTable);
		}
	}
}
