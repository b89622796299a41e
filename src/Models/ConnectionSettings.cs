/*
 * Saves connection profiles to connections.xml and loads them back. Save writes each profile as a
 * Row under Data/Rows and stores the password through CryptorEngine.Encrypt. GetRows reads the
 * same layout and uses CryptorEngine.Decrypt, with the same second argument.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SelviRex.Helpers;
using System.Windows.Data;
using System.IO;

namespace SelviRex.Models
{
    public class ConnectionSettings
    {
        /// <summary>
        /// Every item in the view must be a ConnectionSettingsData, or the cast throws. The file is
        /// rebuilt in full, so profiles not in the view are dropped.
        /// </summary>
        public void Save(CollectionView items)
        {
            var connDocument = new XDocument();

            var xmlData = new XElement("Data");

            var xRows = new XElement("Rows");

            foreach (var row in items)
            {
                var item = (ConnectionSettingsData)row;

                var xRow = new XElement("Row");
                xRow.Add(new XElement("ProfileName", item.ProfileName));
                xRow.Add(new XElement("UserName", item.UserName));

                var encPass = CryptorEngine.Encrypt(item.UserPassword, true);

                xRow.Add(new XElement("UserPassword", encPass));
                xRows.Add(xRow);
            }

            xmlData.Add(xRows);
            connDocument.Add(xmlData);
            // A relative path, so it resolves against the current working directory, as GetRows
            // does.
            connDocument.Save("connections.xml");
        }

        public List<ConnectionSettingsData> GetRows()
        {
            List<ConnectionSettingsData> list = new List<ConnectionSettingsData>();

            // With no file yet, GetRows returns an empty list instead of failing.
            if (File.Exists("connections.xml"))
            {
                IEnumerable<XElement> rows = from c in XDocument.Load("connections.xml").Elements("Data").Elements("Rows").Elements("Row") select c;

                foreach (XElement element in rows)
                {
                    // If a Row lacks any of its three child elements, Element returns null and
                    // reading Value throws.
                    string pass = CryptorEngine.Decrypt(element.Element("UserPassword").Value, true);

                    ConnectionSettingsData el = new ConnectionSettingsData(element.Element("ProfileName").Value, element.Element("UserName").Value, pass);
                    list.Add(el);
                }
            }

            return list;
        }
    }
}
