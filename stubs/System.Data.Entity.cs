// Stand-in for the two types of .NET Framework's System.Data.Entity that DTODataToSendMP.GetBIN
// uses. Mono's System.Data.Entity cannot build an ObjectContext, so these run the store query
// straight on the wrapped store connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace System.Data.EntityClient
{
    /// <summary>
    /// Envuelve la conexión del almacén y le pasa cada miembro.
    /// </summary>
    public class EntityConnection : DbConnection
    {
        public EntityConnection(DbConnection storeConnection)
        {
            StoreConnection = storeConnection;
        }

        public DbConnection StoreConnection { get; }

        public override string ConnectionString
        {
            get { return StoreConnection.ConnectionString; }
            set { StoreConnection.ConnectionString = value; }
        }

        public override string Database => StoreConnection.Database;
        public override string DataSource => StoreConnection.DataSource;
        public override string ServerVersion => StoreConnection.ServerVersion;
        public override ConnectionState State => StoreConnection.State;
        public override void ChangeDatabase(string databaseName) => StoreConnection.ChangeDatabase(databaseName);
        public override void Open() => StoreConnection.Open();
        public override void Close() => StoreConnection.Close();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => StoreConnection.BeginTransaction(isolationLevel);
        /// <summary>
        /// Hands back the store's own command, so the text runs as store SQL. .NET Framework's
        /// EntityConnection returns an EntityCommand, which takes Entity SQL.
        /// </summary>
        protected override DbCommand CreateDbCommand() => StoreConnection.CreateCommand();
    }
}

namespace System.Data.Objects
{
    using System.Data.EntityClient;

    public class ObjectContext : IDisposable
    {
        private readonly EntityConnection connection;

        public ObjectContext(EntityConnection connection)
        {
            this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        /// <summary>
        /// Cada valor va como parámetro p0, p1, …; {0}, {1}, … del texto pasan a @p0, @p1, ….
        /// Devuelve la primera columna de cada fila.
        /// </summary>
        public IEnumerable<T> ExecuteStoreQuery<T>(string commandText, params object[] parameters)
        {
            DbConnection store = connection.StoreConnection;
            bool abrir = store.State == ConnectionState.Closed;
            if (abrir) store.Open();
            try
            {
                using (DbCommand command = store.CreateCommand())
                {
                    var marcadores = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        DbParameter parametro = command.CreateParameter();
                        parametro.ParameterName = "p" + i;
                        parametro.Value = parameters[i] ?? DBNull.Value;
                        command.Parameters.Add(parametro);
                        marcadores[i] = "@p" + i;
                    }
                    command.CommandText = string.Format(CultureInfo.InvariantCulture, commandText, marcadores);

                    // All rows are read into a list before returning. The .NET Framework version
                    // returns an ObjectResult<T> that reads lazily and can be enumerated only
                    // once.
                    var resultado = new List<T>();
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            resultado.Add(reader.IsDBNull(0) ? default(T) : (T)reader.GetValue(0));
                    }
                    return resultado;
                }
            }
            finally
            {
                if (abrir) store.Close();
            }
        }

        public void Dispose()
        {
        }
    }
}
