// Stand-in for Windows' DPAPI configuration provider, whose Mono version throws NotSupportedException:
// a ProtectedConfigurationProvider over ProtectedData, machine scope, registered in a site's
// web.config as DataProtectionConfigurationProvider.
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace DpapiConfigProvider
{
    public class ProtectedDataConfigurationProvider : ProtectedConfigurationProvider
    {
        public override XmlNode Encrypt(XmlNode node)
        {
            // Always machine scope with no entropy, whereas Windows'
            // DpapiProtectedConfigurationProvider honours its useMachineProtection and keyEntropy
            // settings.
            byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(node.OuterXml), null, DataProtectionScope.LocalMachine);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<EncryptedData><CipherData><CipherValue>" + Convert.ToBase64String(cipher) + "</CipherValue></CipherData></EncryptedData>");
            return doc.DocumentElement;
        }

        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            byte[] cipher = Convert.FromBase64String(encryptedNode.SelectSingleNode("CipherData/CipherValue").InnerText);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.LocalMachine)));
            return doc.DocumentElement;
        }
    }
}
