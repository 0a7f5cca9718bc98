using System.Collections.Generic;
using System.IO;
using SQLite4Unity3d;

namespace Melsatra.Data
{
	/// <summary>
	/// Opens the game's SQLite file and hands its connection to the DAOs. A new file first gets
	/// the static game data from the shipped SQL text; Upgrade then adds the user tables.
	/// </summary>
	public class SQLiteDatabaseService
	{
		public const string DatabaseFileName = "mtd.db";

		public SQLiteConnection Connection
		{
			get; private set;
		}

		/// <summary>
		/// True when Open made the file, so the caller knows no earlier version opened it.
		/// </summary>
		public bool IsNewDatabase
		{
			get; private set;
		}

		public void Open(string folder)
		{
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, DatabaseFileName);
			IsNewDatabase = !File.Exists(path);
			Connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false);
			IDataAccessObjectExtensionMethods.Connection = Connection;

			if (IsNewDatabase)
			{
				string dataPath = Path.Combine(System.AppContext.BaseDirectory, "Data", "game_data.sql");
				if (File.Exists(dataPath))
				{
					Connection.RunInTransaction(() =>
					{
						foreach (string statement in File.ReadAllText(dataPath).Split(";\n"))
						{
							if (statement.Trim().Length > 0)
							{
								Connection.Execute(statement);
							}
						}
					});
				}
			}
		}

		public virtual void Upgrade(IList<int> previousVersion)
		{
		}

		public void Close()
		{
			if (Connection != null)
			{
				Connection.Close();
				if (IDataAccessObjectExtensionMethods.Connection == Connection)
				{
					IDataAccessObjectExtensionMethods.Connection = null;
				}
				Connection = null;
			}
		}
	}
}
