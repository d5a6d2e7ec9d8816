/*
 * Static helpers for web pages that share no state: they read connection strings from
 * configuration, turn request strings into typed values with fallbacks, pick a form value over a
 * query-string value, build stored-procedure commands that carry a return-value parameter, send
 * mail through the configured SMTP settings, and sign in a named user on debug builds.
 */
using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;

namespace ALRADEX.Utilities {
	public class utils {
		public utils() {}

		public static void checkNameValue(ref NameValueCollection nvc) {
			String key;
			String value;
			String[] arr = nvc.AllKeys;
			for (int i = 0; i < arr.Length; i++) {
				key = arr[i];
				value = nvc[key];
			}
		}

		/// <summary>
		/// An unknown name yields an empty string rather than null, so callers get no error until
		/// they try to open a connection.
		/// </summary>
		public static string getConnectionString(string ConnectionStringName) {
			string str = "";
			ConnectionStringSettings connstrfield = ConfigurationManager.ConnectionStrings[ConnectionStringName];
			if (connstrfield != null) {
				str = connstrfield.ConnectionString;
			}
			return str;
		}

		/// <summary>
		/// Any failure falls back to the default: null input, a type with no string converter
		/// (tempVar stays null), or text the converter rejects. For example,
		/// convertVar&lt;int&gt;("12", 5) gives 12, while convertVar&lt;int&gt;("12x", 5) throws
		/// inside the converter and gives 5.
		/// </summary>
		public static T convertVar<T>(String varvalue, T vardefault) {
			Object tempVar;
			TypeConverter tc;
			Type strType;

			if (varvalue == null)
				return vardefault;

			tempVar = null;
			// The converter is chosen from T, so a null default still converts the value.
			tc = TypeDescriptor.GetConverter(typeof(T));
			// type converter to convert to and from
			strType = Type.GetType("System.String", false, true);

			if (tc.CanConvertFrom(strType)) {
				try {
                    tempVar = tc.ConvertFromString(varvalue);
                }
                catch
                {
                    return vardefault;
				}
			}
			if (tempVar == null) {
				tempVar = vardefault;
			}

			return (T)tempVar;
		}

		public static T getRequestVar<T>(String varvalue, T vardefault) {
			Object temp;
			TypeConverter tc;
			Type strType;

			if (varvalue == null)
				return vardefault;

			temp = null;

			tc = TypeDescriptor.GetConverter(typeof(T));
			// type converter to convert to and from
			strType = Type.GetType("System.String", false, true);

			if (tc.CanConvertFrom(strType)) {
				try {
					temp = tc.ConvertFromString(varvalue);
				} catch {
					return vardefault;
				}
			}

			if (temp == null) {
				temp = vardefault;
			}

			return (T)temp;
		}

		/// <summary>
		/// This overload tells absence apart from bad input. For example,
		/// getRequestVar&lt;int&gt;(null, 0, -1) gives -1, while getRequestVar&lt;int&gt;("abc", 0,
		/// -1) gives 0.
		/// </summary>
		public static T getRequestVar<T>(String varvalue, T vardefault, T varnull) {
			Object temp;
			TypeConverter tc;
			Type strType;

			if (varvalue == null)
				return varnull;

			temp = null;

			tc = TypeDescriptor.GetConverter(typeof(T));
			// type converter to convert to and from
			strType = Type.GetType("System.String", false, true);

			if (tc.CanConvertFrom(strType)) {
				try {
					temp = tc.ConvertFromString(varvalue);
				} catch {
					return vardefault;
				}
			}

			if (temp == null) {
				temp = vardefault;
			}

			return (T)temp;
		}

        /// <summary>
        /// A form value wins whenever it is non-null, even if it is empty, so "" in the form hides
        /// a query-string value. The chosen value is trimmed, and the default is returned
        /// untrimmed.
        /// </summary>
        public static String getRequestVar(String varname, String vardefault, String rForm, String rQueryString) {
            String temp = vardefault;
            //use the form variable if its available
            //then try the querystring variable
            if (rForm != null)
            {
                temp = rForm.Trim();
            }
            else
            {
                if (rQueryString != null)
                {
                    temp = rQueryString.Trim();
                }
            }

            return temp;

		}

		public static SqlCommand createSprocCmd(String sprocName, SqlConnection conn) {
			SqlCommand sproc = new SqlCommand(sprocName, conn);
			sproc.CommandType = CommandType.StoredProcedure;
			sproc.Parameters.Add(new SqlParameter("@ret", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, (byte)0, (byte)0, "ret", DataRowVersion.Current, -150));
            return sproc;
		}


        /// <summary>
        /// Returns an empty string on success and an HTML-formatted message on an SmtpException.
        /// Other exceptions still propagate, and the finally block disposes the message and client
        /// first.
        /// </summary>
        public static string SendMail(string email, string mailSender, string mailSenderDisplayName, string subject, string body, string footer, bool isCC){
            string ret = "";

            MailMessage mail = new MailMessage();
            mail.From = new System.Net.Mail.MailAddress(mailSender, mailSenderDisplayName);
            // An invalid address throws here, before the try, so the SmtpException handler does
            // not catch it.
            mail.To.Add(email);
            if (isCC)
            {
                // With isCC set, the sender gets a copy under the same display name.
                mail.CC.Add(new System.Net.Mail.MailAddress(mailSender, mailSenderDisplayName));
            }
            mail.Subject = subject;
            // The separator is joined directly after body, so it starts on its own line only if
            // body ends with a newline.
            mail.Body = body + "-------------------\n" + footer;
            mail.BodyEncoding = System.Text.Encoding.UTF8;

            // The host and port come from system.net/mailSettings; the named host is kept when none is set.
            System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
            if (String.IsNullOrEmpty(client.Host))
                client.Host = "smtp.mailhost.example";
            try
            {
                client.Send(mail);
            }
            catch (SmtpException ex)
            {
                ret = "Sorry, the confirmation mail for this request could not be sent:</br>\n" + ex.ToString() + "<br />\n";
            }
            finally
            {
                mail.Dispose();
                client.Dispose();
            }
            return ret;
        }
	}

	public class debugUtils {
		public debugUtils() {}

		/// <summary>
		/// Passing false makes the authentication cookie last only for the browser session.
		/// </summary>
		public static void loginDebugUser(String user) {
			// A user is logged in by name alone only on a site compiled for debugging.
			if (HttpContext.Current.IsDebuggingEnabled)
				FormsAuthentication.SetAuthCookie(user, false);
		}
	}

	public class viewstateUtils {
		public viewstateUtils() {}

		public static void viewstateUser(String user) {
		}
	}
}
