using System.IO;
using SQLite;
using Xamarin.Essentials;

namespace quadetor.Data
{
    /// <summary>
    /// Opens the app's local database in the device's data folder and creates its token table.
    /// </summary>
    public class TokenDbController
    {
        readonly SQLiteConnection database;

        public TokenDbController()
        {
            database = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "quadetor.db3"));
            database.CreateTable<Token>();
        }
    }

    public class Token
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
