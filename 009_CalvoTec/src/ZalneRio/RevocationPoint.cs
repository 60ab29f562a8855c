using System.Data;
using ZalneRio.Config;
using System.IO;
using System;

namespace ZalneRio
{
    /// <summary>
    /// Revocation type for provide individual revocation points.
    /// </summary>
    public enum RevocationType
    {
        /// <summary>
        /// CRL revocation.
        /// </summary>
        CRL,
        /// <summary>
        /// OCSP revocation.
        /// </summary>
        OCSP,
        /// <summary>
        /// OCSP time stamp provider.
        /// </summary>
        OCSP_TIMESTAMP,
        /// <summary>
        /// Time stamp provider.
        /// </summary>
        TIMESTAMP
    }

    /// <summary>
    /// Association for issuer name to next revocation point.
    /// </summary>
    public class RevocationPoint : IConfigurable
    {
        /// <summary>
        /// Null means the shared default configuration is used.
        /// </summary>
        private WelvirexConfig config;
        /// <summary>
        /// WELVIREX Framework configuration object.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                if (null == config)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                return config;
            }
            set
            {
                this.config = value;
            }
        }

        private DataTable revocationDataTable;

        private string dataTableXml;

        /// <summary>
        /// Data table for cache operations.
        /// </summary>
        public string DataTableXml
        {
            get { return dataTableXml; }
            set { dataTableXml = value; }
        }

        private string storeDirectory;
        /// <summary>
        /// Stroage directory path for revocation point.
        /// </summary>
        public string StoreDirectory
        {
            get { return storeDirectory; }
            set { storeDirectory = value; }
        }

        private string dataTableSchema;
        /// <summary>
        /// Schema for revocation point cache.
        /// </summary>
        public string DataTableSchema
        {
            get { return dataTableSchema; }
            set { dataTableSchema = value; }
        }

        public RevocationPoint()
        {
            // The directory comes from configuration when the object is built; a later change to
            // Config does not move the store.
            storeDirectory = Config.RevocationPoint;
            dataTableSchema = "RevocationPoint.schema";
            dataTableXml = "RevocationPoint.xml";

            // Create data table:
            revocationDataTable = new DataTable();

            // Create store directory if needed:
            if (!Directory.Exists(storeDirectory))
                Directory.CreateDirectory(storeDirectory);

            // Acquire links:
            initializeDataTable();
        }

        /// <summary>
        /// Doubles single quotes for use inside a DataTable.Select string literal.
        /// </summary>
        private static string escapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void initializeDataTable()
        {
            // Initialize data table by loading or schema or creating new one:
            try
            {
                lock (dataTableSchema)
                {
                    revocationDataTable.ReadXmlSchema(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema);
                }
                lock (dataTableXml)
                {
                    revocationDataTable.ReadXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
                }
            }
            catch (Exception ex)
            {
                // A missing or unreadable cache is replaced by a new empty table and its files are
                // written out.
                System.Diagnostics.Debug.WriteLine("RootCertificateStore:Unable to read cache,creating new one..." + ex.ToString());
                createSchema();
            }
        }

        /// <summary>
        /// Creates a new table and initialize relations:
        /// </summary>
        private void createSchema()
        {
            // Create table:
            revocationDataTable = new DataTable("RevocationInfo");
            // Columns are accessed by index in AddRevocationPoint, so their order must stay
            // IssuerName, Address, Type.
            revocationDataTable.Columns.Add("IssuerName", typeof(string));
            revocationDataTable.Columns.Add("Address", typeof(string));
            revocationDataTable.Columns.Add("Type", typeof(string));

            // Create schema
            lock (dataTableSchema)
            {
                revocationDataTable.WriteXmlSchema(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema);
            }
            lock (dataTableXml)
            {
                revocationDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
            }
        }

        /// <summary>
        /// Returns the address of the first matching row, or null if none matches.
        /// </summary>
        public string FindRevocationInfo(string issuerName, RevocationType type)
        {
            // Prepare select string:
            string selectString = "IssuerName='" + escapeFilterValue(issuerName) + " ' and Type = '" + type.ToString() + " '";
            DataRow[] rows = revocationDataTable.Select(selectString);
            if (rows.Length != 0)
            {
                return (string)rows[0]["Address"];
            }
            return null;
        }

        /// <summary>
        /// Adds an entry only if none exists for this issuer and type; an existing address is never
        /// replaced.
        /// </summary>
        public void AddRevocationPoint(string issuerName, string address, RevocationType type)
        {
            // Prepare select string:
            string selectString = "IssuerName='" + escapeFilterValue(issuerName) + " ' and Type = '" + type.ToString() + " '";
            if (0 == revocationDataTable.Select(selectString).Length)
            {
                DataRow row = revocationDataTable.NewRow();
                row[0] = issuerName;
                row[1] = address;
                row[2] = type.ToString();
                revocationDataTable.Rows.Add(row);

                // Write schema out:
                lock (dataTableXml)
                {
                    // Only the data file is rewritten; the schema file stays as createSchema left
                    // it.
                    revocationDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
                }
            }
        }
    }
}
