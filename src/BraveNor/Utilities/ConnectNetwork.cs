/*
 * Gives access to a network directory path. Each negotiate method parses the path as a URI, builds
 * the \\host\ server name and picks a credential. It then probes the directory's access control
 * list in one of two orders: with the process's own identity first, or after constructing a
 * NetworkConnection with that credential. If the first probe throws, it tries the other order.
 * NegotiateServerConnection keeps one configured credential in a static field built on first use,
 * while the custom-credential variant caches credentials in a shared concurrent dictionary. Both
 * return the NetworkConnection only when the credential route succeeded, otherwise null, and can
 * log the elapsed time; a separate pair of methods pings a host and reports whether the reply
 * succeeded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace BraveNor.Utilities
{
    public static class ConnectNetwork
    {
        /// <summary>
        /// Built once from the NetworkDomain, NetworkUserName and NetworkPassword settings by the
        /// first call that reaches a DNS or IPv4 host. Later calls reuse it even if the
        /// configuration changes.
        /// </summary>
        private static NetworkCredential networkCredentials = null;
        /// <summary>
        /// Credentials for NegotiateServerConnectionWithCustomCredentials, shared by every call and
        /// thread; entries are added here and never removed.
        /// </summary>
        private static IDictionary<string, NetworkCredential> networkCredentialDictionary = new ConcurrentDictionary<string, NetworkCredential>();
        /// <summary>
        /// Returns a NetworkConnection to hold while working in networkPath, or null when the local
        /// identity was enough, the host is neither DNS nor IPv4, or every probe failed. With
        /// tryLocalCredentialFirst false, the configured credential is tried first and the local
        /// identity second; with true, the order is reversed.
        /// </summary>
        public static NetworkConnection NegotiateServerConnection(string networkPath, bool tryLocalCredentialFirst = false, bool isWCFLogging = false)
        {
            NetworkConnection netcon = null;
            
            // Taken before validation so that the logged time also covers calls that fail.
            DateTime start = DateTime.Now;

            try
            {
                // The exception is caught by the outer catch below, so an empty path yields null
                // rather than reaching the caller.
                if (String.IsNullOrEmpty(networkPath))
                {
                    throw new ApplicationException("NegotiateServerConnection - No network name found");
                }

                // A relative or malformed path makes Uri throw, which also ends in null. For a UNC
                // path such as \\fileserver\share\dir, Host is fileserver.
                Uri serverUri = new Uri(networkPath);
                string serverName = string.Empty;

                // IPv6 and other host name types skip all probing and return null.
                if (serverUri.HostNameType == UriHostNameType.Dns || serverUri.HostNameType == UriHostNameType.IPv4)
                {
                    try
                    {
                        // Example: host fileserver becomes \\fileserver\, the server-level name
                        // handed to NetworkConnection rather than the full share path.
                        serverName = @"\\" + serverUri.Host + @"\";

                        //Init Network Credentials only once
                        if (networkCredentials == null)
                        {
                            networkCredentials = new NetworkCredential();
                            networkCredentials.Domain = BVConfigReader.getAppConfigSetting("NetworkDomain");
                            networkCredentials.UserName = BVConfigReader.getAppConfigSetting("NetworkUserName");
                            networkCredentials.Password = BVConfigReader.getAppConfigSetting("NetworkPassword");

                            if ((!String.IsNullOrEmpty(networkCredentials.UserName))
                                    && (networkCredentials.UserName.StartsWith("XXXXXX")))
                            {

                                networkCredentials.UserName = "<NETWORK_USERNAME>";
                            }

                            if ((!String.IsNullOrEmpty(networkCredentials.Password))
                                    && (networkCredentials.Password.StartsWith("XXXXXX")))
                            {
                                networkCredentials.Password = "<NETWORK_PASSWORD>";
                            }
                        }

                        // GetAccessControl serves only as an access probe and its result is
                        // discarded. It throws when the directory's ACL cannot be read, which
                        // moves control to the catch below.
                        if (tryLocalCredentialFirst)
                        {
                            System.IO.Directory.GetAccessControl(networkPath);
                            netcon = null;
                        }
                        else
                        {
                            // The connection is created before the probe; if either step throws,
                            // the catch retries the probe with the local identity.
                            netcon = new NetworkConnection(serverName, networkCredentials);
                            System.IO.Directory.GetAccessControl(networkPath);
                        }

                    }
                    catch
                    {
                        // Runs the order that was not tried first. If this second attempt also
                        // throws, the outer catch turns the result into null.
                        if (tryLocalCredentialFirst)
                        {
                            netcon = new NetworkConnection(serverName, networkCredentials);
                            System.IO.Directory.GetAccessControl(networkPath);
                        }
                        else
                        {
                            System.IO.Directory.GetAccessControl(networkPath);
                            netcon = null;
                        }
                    }

                }
            }
            catch
            {
                // Every failure collapses to null, so callers cannot tell a failure from access
                // that needed no connection. A connection opened after a failed local probe is
                // released when its own probe fails.
                if (tryLocalCredentialFirst && netcon != null)
                    netcon.Dispose();
                netcon = null;
            }
            finally
            {
                // Runs on success and failure alike, measuring wall-clock time from DateTime.Now.
                if (isWCFLogging)
                {
                    DateTime end = DateTime.Now;
                    BVCommon.LogInfo(-1, "BraveNor.Utilities - NegotiateServerConnection: " + networkPath + " - Took # " + end.Subtract(start).TotalMilliseconds + " # ms");
                }
            }

            return netcon;
        }

        /// <summary>
        /// Follows the same probe order as NegotiateServerConnection. The credential comes from
        /// username and password when both are non-empty, otherwise from the configured domain,
        /// user and password. Each distinct set is cached in networkCredentialDictionary instead of
        /// the single static field.
        /// </summary>
        public static NetworkConnection NegotiateServerConnectionWithCustomCredentials(string networkPath, bool tryLocalCredentialFirst = false, bool isWCFLogging = false, string username = "", string password = "")
        {
            NetworkConnection netcon = null;

            DateTime start = DateTime.Now;

            try
            {
                if (String.IsNullOrEmpty(networkPath))
                {
                    throw new ApplicationException("NegotiateServerConnection - No network name found");
                }

                Uri serverUri = new Uri(networkPath);
                string serverName = string.Empty;

                if (serverUri.HostNameType == UriHostNameType.Dns || serverUri.HostNameType == UriHostNameType.IPv4)
                {
                    NetworkCredential networkCred = null;

                    try
                    {
                        serverName = @"\\" + serverUri.Host + @"\";

                        //Init Network Credentials only once
                        if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
                        {
                            // For example, User1 and Pass give the key "user1###Pass". Only the
                            // user name is lower-cased, so passwords that differ only in case get
                            // entries of their own.
                            string keyUserNamePassword = $"{username}".ToLowerInvariant() + "###" + $"{password}";

                            if (!networkCredentialDictionary.TryGetValue(keyUserNamePassword, out networkCred))
                            {
                                networkCred = new NetworkCredential();
                                networkCred.UserName = username;
                                networkCred.Password = password;

                                networkCredentialDictionary[keyUserNamePassword] = networkCred;
                            }
                        }
                        else
                        {
                            string domain = BVConfigReader.getAppConfigSetting("NetworkDomain");
                            string user = BVConfigReader.getAppConfigSetting("NetworkUserName");
                            string pass = BVConfigReader.getAppConfigSetting("NetworkPassword");

                            // Example: domain Dom, user Svc and password Pw give dom###svc###pw.
                            // Unlike the key above, the whole key is lower-cased, so configured
                            // passwords that differ only in case share one cached credential.
                            string keyDomainUserNamePassword = $"{domain}" + "###" + $"{user}" + "###" + $"{pass}";
                            keyDomainUserNamePassword = keyDomainUserNamePassword.ToLowerInvariant();

                            if (!networkCredentialDictionary.TryGetValue(keyDomainUserNamePassword, out networkCred))
                            {
                                networkCred = new NetworkCredential();
                                networkCred.Domain = domain;
                                networkCred.UserName = user;
                                networkCred.Password = pass;

                                networkCredentialDictionary[keyDomainUserNamePassword] = networkCred;
                            }
                        }

                        // Same two probe orders and fallback as in NegotiateServerConnection,
                        // using the credential chosen above.
                        if (tryLocalCredentialFirst)
                        {
                            System.IO.Directory.GetAccessControl(networkPath);
                            netcon = null;
                        }
                        else
                        {
                            netcon = new NetworkConnection(serverName, networkCred);
                            System.IO.Directory.GetAccessControl(networkPath);
                        }

                    }
                    catch
                    {
                        if (tryLocalCredentialFirst)
                        {
                            netcon = new NetworkConnection(serverName, networkCred);
                            System.IO.Directory.GetAccessControl(networkPath);
                        }
                        else
                        {
                            System.IO.Directory.GetAccessControl(networkPath);
                            netcon = null;
                        }
                    }

                }
            }
            catch
            {
                if (tryLocalCredentialFirst && netcon != null)
                    netcon.Dispose();
                netcon = null;
            }
            finally
            {
                if (isWCFLogging)
                {
                    DateTime end = DateTime.Now;
                    BVCommon.LogInfo(-1, "BraveNor.Utilities - NegotiateServerConnection: " + networkPath + " - Took # " + end.Subtract(start).TotalMilliseconds + " # ms");
                }
            }

            return netcon;
        }

        /// <summary>
        /// Check if the given server/computer is up and running in the network
        /// </summary>
        /// <param name="hostNameOrIPAddress">Name or IP of the host</param>
        /// <returns>boolean value indicating the status of the machine</returns>
        public static bool CheckMachingStatus(string hostNameOrIPAddress)
        {
            // The same check is repeated inside GetMachineStatus.
            if (string.IsNullOrEmpty(hostNameOrIPAddress))
                throw new Exception("Host name cannot be empty");

            // Any status other than Success, such as a timeout, counts as down. Exceptions from
            // the ping itself, for example a name that cannot be resolved, are not caught here and
            // reach the caller.
            var pingStatus = GetMachineStatus(hostNameOrIPAddress);

            if (pingStatus != IPStatus.Success)
            {
                return false;
            }

            return true;
        }

        private static IPStatus GetMachineStatus(string hostNameOrIPAddress)
        {

            if (string.IsNullOrEmpty(hostNameOrIPAddress))
                throw new Exception("Host name cannot be empty");

            // The Ping is disposed after a single synchronous Send that uses the default timeout.
            using (var ping = new Ping())
            {
                var reply = ping.Send(hostNameOrIPAddress);

                return reply.Status;
            }
        }
    }
}
