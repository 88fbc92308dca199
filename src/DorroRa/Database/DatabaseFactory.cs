/*
 * Builds a LiteDB-backed database handle from a DatabaseConfig.
 */
using DorroRa.Database.Impl;

namespace DorroRa.Database
{
    public static class DatabaseFactory
    {
        public static LiteDBImpl CreateDatabase(DatabaseConfig config)
        {            
            return new LiteDBImpl(config);
        }
    }
}
