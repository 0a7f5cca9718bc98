using SQLite4Unity3d;

namespace Melsatra.Data
{
	public static class IDataAccessObjectExtensionMethods
	{
		/// <summary>
		/// The open game database; SQLiteDatabaseService.Open sets it.
		/// </summary>
		public static SQLiteConnection Connection
		{
			get; set;
		}

		public static void Create(this IDataAccessObject dataAccessObject)
		{
			Connection.Insert(dataAccessObject);
		}

		/// <summary>
		/// Writes a row that Create made; an object not created yet writes nothing (the start
		/// saves a new skill's lock before it creates the skill's row).
		/// </summary>
		public static void Save(this IDataAccessObject dataAccessObject)
		{
			Connection.Update(dataAccessObject);
		}

		public static void Remove(this IDataAccessObject dataAccessObject)
		{
			Connection.Delete(dataAccessObject);
		}
	}
}
