/*
 * Static format checks for IP addresses, e-mail addresses, URIs, DNS names and OID strings. Every
 * check except the IP one runs a regular expression through check, which builds a new Regex on
 * each call.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace ZalneRio
{
    public static class ValidityController
    {
        private static bool check(string regex, string input)
        {
            Regex check = new Regex(regex);

            if (check.IsMatch(input))
                return true;
            else
                return false;
        }

        public static bool IsValidIPAddress(string ipAddress)
        {
            IPAddress address;
            return IPAddress.TryParse(ipAddress, out address);
        }

        public static bool IsValidEmail(string email)
        {
            return check(@"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])?@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$", email);
        }

        public static bool IsValidUri(string uri)
        {
            return check(@"^((https?|ftp|gopher|telnet|file|notes|ms-help):((//)|(\\\\))+[\w\d:#@%/;$()~_?\+-=\\\.&]*)", uri);
        }

        public static bool IsValidDNS(string uri)
        {
            return check(@"^([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9}$", uri);
        }

        public static bool IsValidOid(string oid)
        {
            // The first arc must be 0, 1 or 2 and at least one more arc must follow, so "1.2.840"
            // passes while "1" and "3.1" fail.
            return check(@"^[0-2](\.[0-9]+)+$", oid);
        }
    }
}
