/*
 * Adds an extension that hands an async SQLite connection to a delegate and returns the delegate's
 * task.
 */
using System;
using System.Threading.Tasks;
using SQLite;

namespace norsaFen.Shared.Data
{
    public static class Extensions
    {
        public static Task RunAsync(this SQLiteAsyncConnection connection, Func<SQLiteAsyncConnection, Task> method)
        {
            return method(connection);
        }
    }
}
