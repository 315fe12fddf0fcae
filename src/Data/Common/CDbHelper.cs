using System;

namespace Allador.Data.Common
{
    /// <summary>
    /// Helpers for building SQL text.
    /// </summary>
    public static class CDbHelper
    {
        /// <summary>
        /// Returns the value as a quoted SQL string literal, each embedded quote doubled.
        /// </summary>
        /// <param name="factory">The database the SQL is meant for</param>
        /// <param name="value">The value to quote</param>
        /// <returns>The SQL string literal</returns>
        public static String ToSqlString(CDbObjectFactory factory, String value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
