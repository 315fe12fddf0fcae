using System;
using System.Data.Common;

namespace Allador.Data.Common
{
    /// <summary>
    /// Creates the ADO.NET objects of one database: a provider factory and its connection string.
    /// </summary>
    public class CDbObjectFactory
    {
        private DbProviderFactory m_Factory;
        private String m_sConnectionString;

        public CDbObjectFactory(DbProviderFactory factory, String connectionString)
        {
            m_Factory = factory;
            m_sConnectionString = connectionString;
        }

        /// <summary>
        /// Creates a command with the given text on a new connection that is not yet open.
        /// </summary>
        /// <param name="sql">The command text</param>
        /// <returns>The command; the caller opens and closes its connection</returns>
        public DbCommand CreateCommand(String sql)
        {
            DbConnection connection = m_Factory.CreateConnection();
            connection.ConnectionString = m_sConnectionString;

            DbCommand cmd = m_Factory.CreateCommand();
            cmd.CommandText = sql;
            cmd.Connection = connection;
            return cmd;
        }
    }
}
