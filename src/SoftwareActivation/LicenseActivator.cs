/*
 * Checks a product key and reports the outcome as a TitledModel, and separately registers the user
 * and this machine with the update server. Activate runs a chain of format and identity checks on
 * the ProductKey held in Code and stops at the first failure with a message. Only after
 * ProductKeyValidator accepts the raw key does it hand off to EvaluateCode, which builds the
 * expiry and binding text. BindToServer gathers the host name and MAC address, has
 * BuildBindPayload wrap them with the credentials into encrypted XML, and posts the result. The
 * static helpers are thin object-typed wrappers over string, XML, key and HTTP calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using ActivationOutcomes;
using App.Models;
using AppInfo;
using CipherWrappers;
using LicenseCore;
using ProductKeys;
using StringUtilities;
using WebFetch;

namespace SoftwareActivation
{
    public partial class LicenseActivator
    {
        /// <summary>
        /// The key under evaluation. Activate and EvaluateCode read it on every call, so replacing
        /// it changes the result of later calls.
        /// </summary>
        public ProductKey Code;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseActivator(string s)
        {
            // Parses the text into a ProductKey. Whatever that constructor accepts or rejects
            // decides what Activate later sees.
            Code = new ProductKey(s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseActivator(ProductKey s)
        {
            this.Code = s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TitledModel Activate()
        {
            TitledModel s = new TitledModel();
            // The raw key must split on '-' into exactly ten pieces, so nine hyphens give ten and
            // a doubled hyphen still counts as an empty piece. This failure is the only early
            // return that sets both Label and Title.
            if (((Array)SplitString(Code.GetRawKey(), GetCharArray("-"))).Length != 10)
            {
                s.Label = "没有通过激活,激活码格式不正确.(1)";
                s.Title = s.Label;
                return s;
            }
            // Only keys whose ProductCode is exactly "V3" go further, and the comparison is
            // case-sensitive.
            if (IsNotEqual(Code.ProductCode, "V3"))
            {
                s.Title = "无法激活,不允许此系列的激活码版本";
                return s;
            }
            if (IsEqual(Code.GetVersion(), "") || IsEqual(GetCodeSeries(Code), ""))
            {
                s.Title = "无法激活,信息不完整.";
                return s;
            }
            // The key's edition must equal the application's product name upper-cased with the
            // current culture, so the edition has to be stored in upper case.
            if (IsNotEqual(GetCodeProduct(Code), ToUpperText(GetProductName())))
            {
                s.Title = "无法激活,不是本软件的";
                return s;
            }
            // An empty customer id passes, while a non-empty one must match
            // UpdateChecker2.OemPartNumber exactly.
            if (IsNotEqual(GetCodeChannel(Code), "") && IsNotEqual(GetCodeChannel(Code), UpdateChecker2.OemPartNumber))
            {
                s.Title = "同类软件,渠道不符,无法激活";
                return s;
            }
            // The validator sees the whole raw key, not a single field. A pass replaces s entirely
            // with EvaluateCode's result, so its Position and texts are what the caller gets.
            if (new ProductKeyValidator().IsValid((string)GetCodeBody(Code)))
            {
                s = this.EvaluateCode();
                return s;
            }
            // Position 0 marks rejection here, while the earlier returns leave Position at
            // whatever a new TitledModel starts with.
            s.Position = 0;
            s.Label = "没有通过验证,此为非法激活码";
            s.Title = s.Label;
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TitledModel EvaluateCode()
        {
            TitledModel s = new TitledModel();
            // Label collects the success text and Title the failure text. Both start as prefixes,
            // and Position 1 means activated until the expiry check says otherwise.
            s.Label = "已激活:";
            s.Title = "激活失败:";
            s.Position = 1;
            string expiryText = (string)GetCodeText(Code);
            if (IsNotEqual(expiryText, ""))
            {
                // The channel text is read as yyyyMMdd: characters 0–3 are the year, 4–5 the month
                // and 6–7 the day. Fewer than eight characters make Substring throw, non-digits
                // make the conversion throw, and an impossible month or day makes the DateTime
                // constructor throw; none of these is caught here.
                int year = ParseInt(Slice(expiryText, 0, 4));
                int month = ParseInt(expiryText.Substring(4, 2));
                int day = Convert.ToInt32((string)Slice(expiryText, 6, 2));
                DateTime expiry = new DateTime(year, month, day);
                // The expiry is midnight at the start of its day, so a key expires as soon as that
                // day begins: at noon on the expiry day, expiry < Now already holds. An expired
                // key drops Position to 0 and leaves Label as the bare prefix.
                if (expiry < DateTime.Now)
                {
                    s.Position = 0;
                    s.Title = (string)ConcatTexts(s.Title, "已经过期.");
                }
                else
                {
                    s.Label = (string)ConcatFourTexts(s.Label, "到期", expiry.ToString("yyyy-MM-dd"), ".");
                }
            }
            else
            {
                s.Label = (string)ConcatTexts(s.Label, "永不过期.");
            }
            // A non-empty language field adds the user-binding note to Label in every branch,
            // including the expired one.
            if (IsNotEqual(GetCodeSuffix(Code), ""))
            {
                s.Label += "绑定用户.";
            }
            // Drops one trailing '.', so "prefix + never expires." loses its final dot. The Length
            // > 1 guard keeps a lone "." from being emptied.
            if (s.Label.Length > 1 && IsEqual(Slice(s.Label, GetLength(s.Label) - 1, 1), "."))
            {
                s.Label = s.Label.Substring(0, GetLength(s.Label) - 1);
            }
            // Title ends with '.' only in the expired branch, so only then is it trimmed;
            // otherwise it keeps the ':' of its prefix.
            if (s.Title.Length > 1 && (string)Slice(s.Title, s.Title.Length - 1, 1) == ".")
            {
                s.Title = (string)Slice(s.Title, 0, GetLength(s.Title) - 1);
            }
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TitledModel BindToServer(string userName, string password)
        {
            TitledModel result = new TitledModel();
            LicenseValidator validator = new LicenseValidator();
            // The host name and MAC address come from a fresh LicenseValidator and identify this
            // machine to the server.
            string hostName = (string)GetHostName(validator);
            string macAddress = (string)GetMacAddress(validator);
            string payload = BuildBindPayload(userName, password, (string)GetProductName(), hostName, macAddress);
            // The encrypted payload is escaped before it goes into the form body, so characters
            // such as '+', '&' or '=' in it cannot be read as form syntax.
            string postData = (string)ConcatTexts("cz=snbind&ec=", UrlEncode(payload));
            TextHttpClient client = new TextHttpClient((Encoding)GetUtf8Encoding());
            string url = (string)ConcatTexts(GetServerBaseUrl(), "soft_update.aspx");
            ModelBase reply = (ModelBase)SendRequest(client, url, postData);
            // Any Position other than 1 from the client is treated as a connection failure and
            // reported as -1.
            if (reply.Position != 1)
            {
                result.Position = -1;
                result.Label = "操作失败,无法连接到服务器.";
                return result;
            }
            // A reply body like "1|text|title" maps to Position 1, Label "text" and Title "title".
            // Fewer than three pieces throw IndexOutOfRangeException, a non-numeric first piece
            // throws FormatException, and extra pieces are ignored.
            string[] parts = (string[])SplitString(reply.Label, GetCharArray("|"));
            result.Position = Convert.ToInt32(parts[0]);
            result.Label = parts[1];
            result.Title = parts[2];
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string BuildBindPayload(string userName, string password, string productName, string hostName, string macAddress)
        {
            string key = "BIND_KEY_PLACEHOLDER";
            // Each field is capped before serialising: the product name at 15, the MAC at 64 and
            // the host name at 32 characters, via StringHelper.Left.
            if (productName.Length > 15)
            {
                productName = (string)TruncateText(productName, 15);
            }
            if (GetLength(macAddress) > 64)
            {
                macAddress = (string)TruncateText(macAddress, 64);
            }
            if (hostName.Length > 32)
            {
                hostName = StringHelper.Left(hostName, 32);
            }
            // The document is a UTF-8 declaration plus a root element holding us, ps, pn, hn and
            // mac in that order. InnerText escapes markup characters, so the values cannot add
            // elements.
            XmlDocument ao = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = ao.CreateXmlDeclaration("1.0", "UTF-8", null);
            ao.AppendChild(xmldecl);
            XmlElement root = ao.CreateElement("", "root", "");
            ao.AppendChild(root);
            XmlElement us = (XmlElement)CreateXmlElement(ao, "us");
            us.InnerText = userName;
            root.AppendChild(us);
            XmlElement ps = (XmlElement)CreateXmlElement(ao, "ps");
            ps.InnerText = password;
            root.AppendChild(ps);
            XmlElement pn = (XmlElement)CreateXmlElement(ao, "pn");
            pn.InnerText = productName;
            root.AppendChild(pn);
            XmlElement hn = (XmlElement)CreateXmlElement(ao, "hn");
            hn.InnerText = hostName;
            root.AppendChild(hn);
            XmlElement mac = ao.CreateElement("mac");
            mac.InnerText = macAddress;
            root.AppendChild(mac);
            // The serialised XML, declaration included, is passed with the key and the "des" mode
            // name to CipherFacade, whose result is the string sent to the server.
            return CipherFacade.CodecWithSalt(ao.OuterXml, key, "des");
        }

        /// <summary>
        /// Each helper from here on casts its object arguments to the concrete type, so passing a
        /// wrong type throws InvalidCastException at the call. This one turns a separator string
        /// into the char array Split expects, so "-" gives a one-element array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCharArray(object s)
        {
            return ((string)s).ToCharArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object s, object separators)
        {
            return ((string)s).Split((char[])separators);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqual(object s, object other)
        {
            // Uses string ==, an ordinal, case-sensitive comparison in which two nulls count as
            // equal.
            return (string)s != (string)other;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEqual(object s, object other)
        {
            return (string)s == (string)other;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeSeries(object s)
        {
            return ((ProductKey)s).GetRegion();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeProduct(object s)
        {
            return ((ProductKey)s).GetEdition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProductName()
        {
            return System.Windows.Forms.Application.ProductName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object s)
        {
            // ToUpper follows the current culture, so the result can differ between machines with
            // different culture settings.
            return ((string)s).ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeChannel(object s)
        {
            return ((ProductKey)s).GetCustomerId();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeBody(object s)
        {
            return ((ProductKey)s).GetRawKey();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeText(object s)
        {
            return ((ProductKey)s).GetChannel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Slice(object s, int start, int length)
        {
            // Throws ArgumentOutOfRangeException when start plus length runs past the end of the
            // string.
            return ((string)s).Substring(start, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseInt(object s)
        {
            return Convert.ToInt32((string)s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTexts(object s, object other)
        {
            return string.Concat((string)s, (string)other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatFourTexts(object s, object second, object third, object fourth)
        {
            return string.Concat((string)s, (string)second, (string)third, (string)fourth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCodeSuffix(object s)
        {
            return ((ProductKey)s).GetLanguage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLength(object s)
        {
            return ((string)s).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostName(object s)
        {
            return ((LicenseValidator)s).GetHostName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMacAddress(object s)
        {
            return ((LicenseValidator)s).GetMacAddress();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object UrlEncode(object s)
        {
            // Percent-encodes every character outside the unreserved set, which makes the text
            // usable as a form value.
            return Uri.EscapeDataString((string)s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServerBaseUrl()
        {
            return UpdateChecker2.GetServerUrl();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SendRequest(object s, object url, object data)
        {
            // Returns whatever TextHttpClient.Post produces; BindToServer reads it as a ModelBase
            // with a Position and a Label.
            return ((TextHttpClient)s).Post((string)url, (string)data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TruncateText(object s, int length)
        {
            return StringHelper.Left((string)s, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendNode(object s, object child)
        {
            return ((XmlNode)s).AppendChild((XmlNode)child);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateXmlElement(object s, object name)
        {
            // Creates an element with no namespace, which the caller still has to append.
            return ((XmlDocument)s).CreateElement((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetElementText(object s, object text)
        {
            ((XmlNode)s).InnerText = (string)text;
        }
    }
}
