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

		public static void Save(this IDataAccessObject dataAccessObject)
		{
			Connection.InsertOrReplace(dataAccessObject);
		}

		public static void Remove(this IDataAccessObject dataAccessObject)
		{
			Connection.Delete(dataAccessObject);
		}
	}
}
