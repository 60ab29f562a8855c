/*
 * Caches OCSP responses on disk. Each response is saved as a numbered .ocsp file in a subdirectory
 * of the configured OCSP base, and a DataTable persisted as XML indexes those files by issuer,
 * serial and production time. The constructor creates the directories, then loads the table schema
 * and, when the store level is nonzero, its rows; if loading fails, a fresh schema is built and
 * written. GetOcsp finds a response by certificate and time or by exact production time, and
 * AddOcsp decodes, indexes and saves a new one depending on the store level flags.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using BelmeTo.X509;
using ZalneRio.Config;
using ZalneRio;
using BelmeTo;
namespace CalvoTec.Ocsp
{
    class OcspStore : IConfigurable
    {
        private WelvirexConfig config;
        private IVerificationProvider verificationProvider;
        /// <summary>
        /// In-memory index whose auto-incremented FileName key is also the name of the matching
        /// .ocsp file.
        /// </summary>
        private DataTable ocspDataTable;
        private String storeDirectory;
        private String dataTableXml;
        private String dataTableSchema;
        /// <summary>
        /// Begins with a directory separator, so it is appended straight onto storeDirectory.
        /// </summary>
        private String ocspsSubDir;
        /// <summary>
        /// Falls back to WelvirexConfig.DefaultConfig while no configuration has been assigned.
        /// </summary>
        public WelvirexConfig Config
        {
            get { return (config == null) ? WelvirexConfig.DefaultConfig : config; }
            set { this.config = value; }
        }

        public String StoreDirectory
        {
            get { return storeDirectory; }
            set { storeDirectory = value; }
        }

        public String DataTableXml
        {
            get { return dataTableXml; }
            set { dataTableXml = value; }
        }

        public String DataTableSchema
        {
            get { return dataTableSchema; }
            set { dataTableSchema = value; }
        }
        public String OcspsSubDir
        {
            get { return ocspsSubDir; }
            set { ocspsSubDir = value; }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted Select filter literal, e.g. a'b
        /// becomes a''b.
        /// </summary>
        private static String escapeFilterValue(String value)
        {
            return (value == null) ? null : value.Replace("'", "''");
        }

        private void initializeDataTable()
        {
            StreamReader reader = null;
            try
            {
                // The schema must be read before the rows so ReadXml has typed columns to fill.
                lock (dataTableSchema)
                {
                    reader = new StreamReader(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema, Encoding.UTF8);
                    ocspDataTable.ReadXmlSchema(reader);
                    reader.Close();
                }
                // At store level zero only the schema is loaded, leaving the index empty.
                if (Config.StoreLevel != 0)
                {
                    lock (dataTableXml)
                    {
                        reader = new StreamReader(storeDirectory + Path.DirectorySeparatorChar + dataTableXml, Encoding.UTF8);
                        ocspDataTable.ReadXml(reader);
                    }
                }
            }
            catch
            {
                // Any read failure, such as missing files on first use, replaces the table with an
                // empty one and rewrites the files.
                createSchema();
            }
            finally
            {
                // Closes the data reader; the schema reader was already closed inside its lock.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        private void createSchema()
        {
            ocspDataTable = new DataTable("OcspList");
            ocspDataTable.Columns.Add("FileName", typeof(Int32));
            ocspDataTable.Columns.Add("Issuer", typeof(String));
            ocspDataTable.Columns.Add("Serial", typeof(String));
            ocspDataTable.Columns.Add("ProducedAt", typeof(Int64));
            // FileName is the auto-increment primary key, so each new row gets the next number for
            // its file name.
            ocspDataTable.PrimaryKey = new DataColumn[] { ocspDataTable.Columns["FileName"] };
            ocspDataTable.PrimaryKey[0].AutoIncrement = true;

            lock (dataTableSchema)
            {
                // Overwrites any existing schema file.
                ocspDataTable.WriteXmlSchema(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema);
            }
            if (Config.StoreLevel != 0)
            {
                lock (dataTableXml)
                {
                    ocspDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
                }
            }
        }
        /// <summary>
        /// Runs the other constructor with a null provider first, then replaces it with the
        /// configured one.
        /// </summary>
        public OcspStore()
            : this(null)
        {
            verificationProvider = Config.VerificationProvider;
        }
        public OcspStore(IVerificationProvider verificationProvider)
        {
            this.verificationProvider = verificationProvider;
            // The config field is still null here, so paths come from the default configuration;
            // assigning Config later does not move the store.
            this.storeDirectory = Config.OcspBase;
            this.ocspsSubDir = Path.DirectorySeparatorChar + "OcspStore";
            this.dataTableSchema = "OCSPS.schema";
            this.dataTableXml = "OCSPS.xml";

            ocspDataTable = new DataTable();

            if (!Directory.Exists(storeDirectory))
            {
                Directory.CreateDirectory(storeDirectory);
            }

            // Creates the base directory first, then the subdirectory holding the .ocsp files.
            if (!Directory.Exists(storeDirectory + ocspsSubDir))
            {
                Directory.CreateDirectory(storeDirectory + ocspsSubDir);
            }
            this.initializeDataTable();
        }

        /// <summary>
        /// Returns the earliest response for the certificate produced at or after the given time,
        /// or now when time is null; null if none is indexed or its file is missing.
        /// </summary>
        public BasicOCSPResponse GetOcsp(CertificateInfo certInfo, Nullable<DateTime> time)
        {
            DateTime dateTime = (time == null) ? DateTime.Now : (DateTime)time;

            String issuer = escapeFilterValue(certInfo.IssuerX500Name);
            String serial = escapeFilterValue(certInfo.SerialNumber);
            // Compares UTC times as ToBinary values, the same form AddOcsp stores in ProducedAt.
            Int64 producedAt = dateTime.ToUniversalTime().ToBinary();
            String filter = "Issuer= '" + issuer + "' ";
            filter += "and Serial = '" + serial + "' ";
            filter += "and producedAt >= " + producedAt;
            // Ascending order makes rows[0] the earliest qualifying response.
            DataRow[] rows = ocspDataTable.Select(filter, "producedAt ASC");
            if (rows.Length > 0)
            {
                DataRow row = rows[0];
                String fileName = storeDirectory + ocspsSubDir + Path.DirectorySeparatorChar + row["FileName"].ToString() + ".ocsp";
                if (!File.Exists(fileName))
                {
                    return null;
                }
                byte[] ocspData = File.ReadAllBytes(fileName);
                BasicOCSPResponse ocsp = new BasicOCSPResponse();
                ocsp.Decode(ocspData);
                return ocsp;
            }

            return null;
        }
        /// <summary>
        /// Matches the production time exactly; if several rows share it, the first one returned is
        /// used.
        /// </summary>
        public BasicOCSPResponse GetOcsp(DateTime procuedAt )
        {
            Int64 producedAt = procuedAt.ToUniversalTime().ToBinary();
            String filter = "producedAt=" + producedAt;
            DataRow[] rows = ocspDataTable.Select(filter);
            if (rows.Length == 0)
            {
                return null;
            }
            DataRow row = rows[0];
            String fileName = storeDirectory + ocspsSubDir + Path.DirectorySeparatorChar + row["FileName"].ToString() + ".ocsp";
            if (!File.Exists(fileName))
            {
                return null;
            }
            byte[] ocspData = File.ReadAllBytes(fileName);
            BasicOCSPResponse ocsp = new BasicOCSPResponse();
            ocsp.Decode(ocspData);
            return ocsp;
        }

        public void AddOcsp(CertificateInfo certInfo, byte[] ocspData)
        {
            // Nothing is stored unless NO_DISK_WRITE or DO_DISK_WRITE is set.
            if ((this.Config.StoreLevel & StoreLevel.NO_DISK_WRITE)==0&&(this.Config.StoreLevel & StoreLevel.DO_DISK_WRITE)==0)
            {
                return;
            }
            try
            {
                BasicOCSPResponse resp = new BasicOCSPResponse();
                // Decoding first means invalid data fails before any row is added.
                resp.Decode(ocspData);
                String issuer = certInfo.IssuerX500Name;
                String serial = certInfo.SerialNumber;

                DataRow newRow = ocspDataTable.NewRow();
                newRow["Issuer"] = issuer;
                newRow["Serial"] = serial;
                newRow["ProducedAt"] = resp.TbsResponseData.ProducedAt.Value.ToUniversalTime().ToBinary();

                // Adding the row assigns the FileName number used for the file below.
                ocspDataTable.Rows.Add(newRow);
                lock (dataTableXml)
                {
                    // The index is saved before the response file, so if the file write fails
                    // GetOcsp finds the row but returns null through its File.Exists check.
                    ocspDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
                }
                // Writes the re-encoded response rather than the bytes passed in.
                File.WriteAllBytes(storeDirectory + ocspsSubDir + Path.DirectorySeparatorChar + newRow["FileName"].ToString() + ".ocsp", resp.Encode());
            }
            catch
            {
                // Errors are rethrown only under NO_DISK_WRITE; otherwise they are ignored.
                if ((Config.StoreLevel& StoreLevel.NO_DISK_WRITE)!=0)
                {
                    throw;
                }
            }
        }
    }
}
