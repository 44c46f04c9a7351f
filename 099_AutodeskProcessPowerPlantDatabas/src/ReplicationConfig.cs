/*
 * Saves and loads a list of replication instances as XML through one shared XmlSerializer,
 * encrypting each instance's database password on the way out and decrypting it on the way in.
 * ToXmlFile(filename) swaps each link's plain password for an encrypted one, writes the file, then
 * puts the plain values back in a finally block, so the in-memory config holds plain text again
 * even if writing throws. Every read path ends in FromXmlStreamReader, which deserializes and then
 * decrypts the passwords. The file and stream variants differ only in how the reader or writer is
 * opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// Holds a list of replication instances
    /// </summary>
    [Serializable]
    public class ReplicationConfig
    {
        public ReplicationConfig()
        {
            m_instances = new List<ReplicationInstance>();
        }

        public List<ReplicationInstance> ReplicationInstances
        {
            get { return m_instances; }
        }

        /// <summary>
        /// Passwords are saved by position in clientpwds, so the restore loop relies on
        /// ReplicationInstances keeping the same order and count while serializing. For example,
        /// instance A with password "p" and instance B with none give clientpwds ["p", ""]. After
        /// writing, A gets "p" back and B's link gets PasswordParam set to an empty string.
        /// </summary>
        public void ToXmlFile(string filename)
        {
            // Before serializing to file, save off each replicated instance client's 
            // database login password and replace it temporarily with the encrypted one
            string[] clientpwds = new string[ReplicationInstances.Count];
            int i = 0;
            foreach (ReplicationInstance inst in ReplicationInstances)
            {
                PnPDatabaseLink lnk = inst.DbLink;
                string sPwd = string.Empty;
                // A missing or empty password is recorded as string.Empty and is not encrypted.
                if (lnk.Contains(PnPDatabaseLink.PasswordParam))
                {
                    sPwd = (string)lnk[PnPDatabaseLink.PasswordParam].Value;
                    if (!string.IsNullOrEmpty(sPwd))
                    {
                        lnk.Remove(PnPDatabaseLink.PasswordParam);
                        lnk.Add(PnPDatabaseLink.PasswordParam, lnk.Encrypt(sPwd));
                    }
                }
                clientpwds[i++] = sPwd;
            }
            try
            {
                // Writes whatever values the links hold at this moment, which here are the
                // encrypted passwords.
                ToXmlFile(filename, false);
            }
            finally
            {
                i = 0;
                foreach (ReplicationInstance inst in ReplicationInstances)
                {
                    // convert the encrypted password back to plain text
                    PnPDatabaseLink lnk = inst.DbLink;
                    lnk.Remove(PnPDatabaseLink.PasswordParam);
                    lnk.Add(PnPDatabaseLink.PasswordParam, clientpwds[i++]);
                }
            }
        }


        public void ToXmlFile(string filename, bool bDoNotPersistSecurityInfo)
        {
            // Closing the StreamWriter also closes the file it opened.
            StreamWriter writer = new StreamWriter(filename);
            ToXmlStreamWriter(writer);
            writer.Close();
        }


        public void ToXmlStream(Stream stream)
        {
            // Closing this writer also closes the caller's stream.
            StreamWriter writer = new StreamWriter(stream);
            ToXmlStreamWriter(writer);
            writer.Close();
        }

        public void ToXmlStreamWriter(StreamWriter writer)
        {
            s_serializer.Serialize(writer, this);
        }

        /// <summary>
        /// The reader is closed on both the success and failure paths before any exception reaches
        /// the caller.
        /// </summary>
        public static ReplicationConfig FromXmlFile(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            ReplicationConfig pcm = null;
            try
            {
                pcm = FromXmlStreamReader(reader);
            }
            catch (Exception e)
            {
                reader.Close();
                throw e;
            }
            reader.Close();
            return pcm;
        }

        public static ReplicationConfig FromXmlStream(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            ReplicationConfig pcm = null;
            try
            {
                pcm = FromXmlStreamReader(reader);
            }
            catch (Exception e)
            {
                reader.Close();
                throw e;
            }
            reader.Close();
            return pcm;
        }

        /// <summary>
        /// Decryption happens after deserialization and modifies the links of the returned config
        /// in place.
        /// </summary>
        public static ReplicationConfig FromXmlStreamReader(StreamReader reader)
        {
            ReplicationConfig config = (ReplicationConfig)s_serializer.Deserialize(reader);

            foreach (ReplicationInstance inst in config.ReplicationInstances)
            {
                PnPDatabaseLink lnk = inst.DbLink;

                // If the encrypted flag is found and is not true
                // then assume the password is clear text 
                bool bDecrypt = true;
                if (lnk.Contains(PnPDatabaseLink.EncryptedPassword))
                {
                    bDecrypt = (bool)lnk[PnPDatabaseLink.EncryptedPassword].Value;
                }
                if (bDecrypt && lnk.Contains(PnPDatabaseLink.PasswordParam))
                {
                    string sPwd = (string)lnk[PnPDatabaseLink.PasswordParam].Value;

                    if (!string.IsNullOrEmpty(sPwd))
                    {
                        if (lnk.Contains(PnPDatabaseLink.PasswordParam))
                        {
                            lnk.Remove(PnPDatabaseLink.PasswordParam);
                        }
                        lnk.Add(PnPDatabaseLink.PasswordParam, lnk.Decrypt(sPwd));
                    }
                }
            }

            return config;
        }


        /// <summary>
        /// Created once and shared by every read and write of this type.
        /// </summary>
        internal static XmlSerializer s_serializer = new XmlSerializer(typeof(ReplicationConfig));
        private List<ReplicationInstance> m_instances;
    }
}
