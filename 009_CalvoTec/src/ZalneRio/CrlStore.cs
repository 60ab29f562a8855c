using System.Data;
using System.IO;
using ZalneRio.Config;
using BelmeTo.Extras;
using System.Text;
using ZalneRio.Parsing;
using System.Diagnostics;
using System;
using BelmeTo;

namespace ZalneRio
{
    /// <summary>
    /// Provider of cache services for CRL store.
    /// </summary>
    public class CrlStore : IConfigurable
    {
        /// <summary>
        /// Null means the shared default configuration is used; see the Config getter.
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

        private DataTable crlDataTable;

        private string storeDirectory;
        /// <summary>
        /// Stroage directory path for CRL entries.
        /// </summary>
        public string StoreDirectory
        {
            get { return storeDirectory; }
            set { storeDirectory = value; }
        }

        private string dataTableXml;
        /// <summary>
        /// Data table for CRL store cache operations.
        /// </summary>
        public string DataTableXml
        {
            get { return dataTableXml; }
            set { dataTableXml = value; }
        }

        private string dataTableSchema;
        /// <summary>
        /// Schema for CRL store cache operations.
        /// </summary>
        public string DataTableSchema
        {
            get { return dataTableSchema; }
            set { dataTableSchema = value; }
        }

        private string crlsSubDir;
        /// <summary>
        /// Subdirectory for CRL store in StoreDirectory.
        /// </summary>
        public string CrlsSubDir
        {
            get { return crlsSubDir; }
            set { crlsSubDir = value; }
        }

        private IVerificationProvider verificationProvider;

        /// <summary>
        /// Chains to the other constructor with a null provider, then replaces it with the provider
        /// from the configuration.
        /// </summary>
        public CrlStore()
            : this(null)
        {
            this.verificationProvider = this.Config.VerificationProvider;
        }

        public CrlStore(IVerificationProvider verificationProvider)
        {
            this.verificationProvider = verificationProvider;

            // Obtain settings
            storeDirectory = Config.CrlBase;

            // Resolved settings
            this.crlsSubDir = Path.DirectorySeparatorChar + "CrlStore";
            this.dataTableSchema = "CRLS.schema";
            this.dataTableXml = "CRLS.xml";

            // Create data table:
            crlDataTable = new DataTable();

            // Create store directory if needed:
            if (!Directory.Exists(storeDirectory))
                Directory.CreateDirectory(storeDirectory);

            // Create store directory if needed:
            if (!Directory.Exists(storeDirectory + this.crlsSubDir))
                Directory.CreateDirectory(storeDirectory + this.crlsSubDir);

            // Acquire links:
            initializeDataTable();
        }

        /// <summary>
        /// Doubles single quotes so a value cannot end the quoted literal in a DataTable.Select
        /// filter.
        /// </summary>
        private static string escapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void initializeDataTable()
        {
            // Initialize data table by loading or schema or creating new one:
            StreamReader sr = null;
            try
            {
                // The locks use the file name strings as monitors, so they only serialise callers
                // that share the same string instance.
                lock (dataTableSchema)
                {
                    sr = new StreamReader(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema, Encoding.UTF8);
                    crlDataTable.ReadXmlSchema(sr);
                    sr.Close();
                }
                lock (dataTableXml)
                {
                    sr = new StreamReader(storeDirectory + Path.DirectorySeparatorChar + dataTableXml, Encoding.UTF8);
                    crlDataTable.ReadXml(sr);
                }
            }
            catch (Exception ex)
            {
                // Any read failure, including a missing file on first run, discards the cache and
                // writes a fresh empty schema and table.
                Debug.WriteLine("RootCertificateStore:Unable to read cache,creating new one..." + ex.ToString());
                createSchema();
            }
            finally
            {
                if (null != sr)
                    sr.Close();
            }
        }

        /// <summary>
        /// Creates a new table and initialize relations:
        /// </summary>
        private void createSchema()
        {
            // Create table:
            crlDataTable = new DataTable("RevocationList");
            // FileName is an auto-incrementing integer key that also names the CRL file, for
            // example row key 7 maps to CrlStore\7.crl.
            crlDataTable.Columns.Add("FileName", typeof(int));
            crlDataTable.Columns.Add("IssuerName", typeof(string));
            crlDataTable.Columns.Add("AuthKeyId", typeof(string));
            // Times are stored as DateTime.ToBinary of the UTC value, so filters compare these
            // longs and never DateTime values.
            crlDataTable.Columns.Add("ThisUpdate", typeof(long));
            crlDataTable.Columns.Add("NextUpdate", typeof(long));
            crlDataTable.Columns.Add("CrlNumber", typeof(string));
            crlDataTable.PrimaryKey = new DataColumn[] { crlDataTable.Columns[0] };
            crlDataTable.PrimaryKey[0].AutoIncrement = true;

            // Create schema
            lock (dataTableSchema)
            {
                crlDataTable.WriteXmlSchema(storeDirectory + Path.DirectorySeparatorChar + dataTableSchema);
            }
            lock (dataTableXml)
            {
                crlDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
            }
        }

        /// <summary>
        /// Returns the newest CRL that covers the given time and passes the integrity check, or
        /// null. A null time means now.
        /// </summary>
        public CertificateListLite FindCrlFile(CertificateInfo certInfo, DateTime? time)
        {
            CertificateListLite result = null;
            DateTime tmpTime = time == null ? DateTime.Now : time.Value;

            // Select most suitable CRL list by issuer distinguished name:
            NameParser issuerParser = new NameParser(certInfo.ToAsnCertificate().TbsCertificate.Issuer);
            // Matching uses only the first common name of the issuer, so different issuers sharing
            // a common name share one set of candidates.
            string issuerName = issuerParser.GetString("2.5.4.3")[0];

            // If auth id extension is there add related row to SQL:
            string authId = "";
            Asn1.X509.Extension authorityKeyExt = BelmeTo.Utils.GetExtensionByOid(certInfo.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.35");
            if (null != authorityKeyExt)
            {
                // The authority key identifier is stored as Base64 of the raw extension value. An
                // empty string stands for a certificate with no such extension.
                authId = Convert.ToBase64String(authorityKeyExt.ExtnValue.Octet);
            }

            // This version of CRL
            Int64 time1 = tmpTime.ToUniversalTime().ToBinary();

            // Select first one:
            string selectString = "IssuerName='" + escapeFilterValue(issuerName) + "' ";
            selectString += "and AuthKeyId = '" + authId + "' ";
            // Keeps only CRLs whose validity window contains the requested time, with both ends
            // inclusive.
            selectString += "and (NextUpdate >= " + time1 + " and thisUpdate <= " + time1 + ")";
            DataRow[] rows = crlDataTable.Select(selectString, "ThisUpdate DESC");

            // Now we have matching CRLs, verify each one with trust, 
            //  then add to local, handle multiple content CRLs!!
            if (rows.Length == 0)
                return null;

            CertificateListLite resultList =
                new CertificateListLite();

            byte[] resultListBytes = null;
            foreach (DataRow row in rows)
            {
                // Decode crl file in row:
                string filePath = this.storeDirectory + this.crlsSubDir + Path.DirectorySeparatorChar + row[0].ToString() + ".crl";
                // Rows whose file has been deleted are skipped without error.
                if (File.Exists(filePath))
                {

                    resultListBytes = File.ReadAllBytes(filePath);
                    resultList.Decode(resultListBytes);

                    // If it is not verifiable, generate next one:
                    if (!CalvoTec.Crl.CrlIntegrityChecker.CheckIntegrity(resultList, certInfo, verificationProvider))
                    {
                        // A CRL that fails the integrity check is ignored and the next row is
                        // tried.
                        continue;
                    }

                    // If result is not initiated, initialize, or if new one is later than
                    // before do not check any related ref, because CRL store is using database.

                    if (null == result)
                    {
                        result = new CertificateListLite();
                        // The result is copied by re-encoding and decoding, because resultList is
                        // reused and overwritten on later iterations.
                        result.Decode(resultList.Encode());
                    }
                    else if (resultList.TbsCertList.ThisUpdate.Value.CompareTo(result.TbsCertList.ThisUpdate.Value) > 0)
                    {
                        result = new CertificateListLite();
                        result.Decode(resultList.Encode());
                    }
                }

            }

            // Return result object:
            return result;
        }
      
        /// <summary>
        /// Returns a CRL only when exactly one row matches; no match or several matches both give
        /// null.
        /// </summary>
        public CertificateListLite GetCrl(string crlNumber, string issuerName, DateTime thisUpdate)
        {
            // Search with crl number:
            String selectString = "CrlNumber='" + escapeFilterValue(crlNumber) + "'";
            selectString += " and IssuerName='" + escapeFilterValue(issuerName) + "'";
            // thisUpdate is converted the same way as the stored column, that is UTC then
            // ToBinary, so the filter can match.
            selectString += " and ThisUpdate='" + thisUpdate.ToUniversalTime().ToBinary() + "'";
            DataRow[] rows = crlDataTable.Select(selectString);
            if (1 != rows.Length)
                return null;

            // Decode first one:
            DataRow row = rows[0];
            string filePath = this.storeDirectory + this.crlsSubDir + Path.DirectorySeparatorChar + row[0].ToString() + ".crl";
            if (!File.Exists(filePath))
                return null;

            // add to local, handle multiple content CRLs!!
            CertificateListLite resultList = new CertificateListLite();
            resultList.Decode(File.ReadAllBytes(filePath));
            return resultList;
        }

        public void AddCrlFile(byte[] crl)
        {
            // Nothing is saved unless the store level includes Cache or Persist.
            if ((Config.StoreLevel & (int)StoreLevel.Cache) == 0
                && (Config.StoreLevel & (int)StoreLevel.Persist) == 0)
            {
                // Do not save if it is not allowed:
                return;
            }

            try
            {
                // First decode object:
                CertificateListLite crlObj = new CertificateListLite();
                crlObj.Decode(crl);

                // Select most suitable CRL list by issuer distinguished name:
                NameParser issuerParser = new NameParser(crlObj.TbsCertList.Issuer);
                string issuerName = issuerParser.GetString("2.5.4.3")[0];

                // If auth id extension is there add related row to SQL:
                string authId = "";
                Asn1.X509.Extension authorityKeyExt = BelmeTo.Utils.GetExtensionByOid(crlObj.TbsCertList.CrlExtensions, "2.5.29.35");
                if (null != authorityKeyExt)
                {
                    authId = Convert.ToBase64String(authorityKeyExt.ExtnValue.Octet);
                }

                // These literals carry a trailing space inside the quotes, so they differ from the
                // values stored below.
                String selectString = "IssuerName='" + escapeFilterValue(issuerName) + " ' ";
                selectString += "and AuthKeyId = '" + authId + " ' ";
                selectString += " and (NextUpdate =" + crlObj.TbsCertList.NextUpdate.Value.ToUniversalTime().ToBinary();
                selectString += " and ThisUpdate =" + crlObj.TbsCertList.ThisUpdate.Value.ToUniversalTime().ToBinary() + ")";

                // An entry counts as a duplicate only if its CRL file still exists. A row without
                // its file does not stop a new row being added.
                foreach (DataRow row in crlDataTable.Select(selectString))
                {
                    if (File.Exists(storeDirectory + this.crlsSubDir + Path.DirectorySeparatorChar + row[0].ToString() + ".crl"))
                    {
                        return;
                    }
                }

                DataRow newRow = crlDataTable.NewRow();

                // Add related columns:
                newRow["IssuerName"] = issuerName;
                newRow["AuthKeyId"] = authId;
                newRow["ThisUpdate"] = crlObj.TbsCertList.ThisUpdate.Value.ToUniversalTime().ToBinary();
                newRow["NextUpdate"] = crlObj.TbsCertList.NextUpdate.Value.ToUniversalTime().ToBinary();
                // Reads the CRL number extension through the indexer; a CRL without one throws
                // here and is handled by the catch below.
                newRow["CrlNumber"] = Convert.ToBase64String(crlObj.TbsCertList.CrlExtensions["2.5.29.20"].ExtnValue.Octet);

                // Add row to schema:
                crlDataTable.Rows.Add(newRow);

                // Write schema out:
                lock (dataTableXml)
                {
                    // The index is written before the CRL file, so a failure between the two
                    // leaves a row whose file is missing. Lookups skip such rows.
                    crlDataTable.WriteXml(storeDirectory + Path.DirectorySeparatorChar + dataTableXml);
                }

                // Write file to store directory.
                File.WriteAllBytes(storeDirectory + this.crlsSubDir + Path.DirectorySeparatorChar + newRow[0].ToString() + ".crl", crlObj.Encode());
            }
            catch
            {
                // There we catch any exception and omit if it is not required in settings:
                if ((Config.StoreLevel & (int)StoreLevel.Cache) != 0)
                    throw;
            }
        }
    }
}
