/*
 * Sends HTTP requests to a portal whose base address comes from the "portal" app setting and
 * returns each response body as a string. WebLogin posts the credentials to /api/login.php and
 * keeps the cookie container in an instance field; WebLogout and WebGetPage attach that same
 * container, so the session cookies from login go with later requests. Call WebLogin first on the
 * same instance. Failures are logged through ErrorHandler and returned as marker strings such as
 * "ERROR", so callers must check the result before using it as page content.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security;
using System.Text;

namespace EmailManager
{
    public class WebApi
    {
        /// <summary>
        /// Used by every catch block. The tag passed is errorCaller plus the method name and a
        /// number, such as "caller-&gt;WebGetPage(3)", where the number is the depth of the nested
        /// try that caught the exception.
        /// </summary>
        ErrorHandler eh = new ErrorHandler();
        /// <summary>
        /// Stays null until a WebLogin response arrives. WebLogout calls Add on it, so logout needs
        /// a successful login first; without one, the call ends in its level-3 catch and returns
        /// "ERROR".
        /// </summary>
        CookieContainer cookies = null;

        /// <summary>
        /// Returns the raw login reply from the portal, or one of "ERROR", "ERROR4" or "NO
        /// INTERNET". Callers comparing only against "ERROR" miss the other two markers.
        /// </summary>
        public string WebLogin(string userName, string passWord, string errorCaller)
        {
            string WebReply = "";
            // Each value is encoded so characters such as & or = in a password cannot split the
            // form fields; for example "a&b" becomes "a%26b".
            string WebQuery = "login=" + WebUtility.UrlEncode(userName) + "&passwd=" + WebUtility.UrlEncode(passWord);

            try
            {
                //Return data from web using TLS 1.2 protocol
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                try
                {
                    //Request web source code
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["portal"] + "/api/login.php");
                    request.CookieContainer = new CookieContainer();
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    try
                    {
                        //Encode WebQuery, set content lenght to (encoded WebQuery text), write encoded text stream to WebRequest.
                        byte[] byteArray = Encoding.ASCII.GetBytes(WebQuery);
                        // The length must be set before GetRequestStream is called and must match
                        // the bytes written.
                        request.ContentLength = byteArray.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(byteArray, 0, byteArray.Length);
                            stream.Close();
                        }
                        try
                        {
                            //Get WebResponse, add cookies, read data.
                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            // Copies the response cookies into the container before it is kept for
                            // later calls.
                            request.CookieContainer.Add(response.Cookies);
                            // Reached only after GetResponse succeeded, so a failed login leaves
                            // the previous container in place.
                            cookies = request.CookieContainer;
                            using (Stream stream = response.GetResponseStream())
                            {
                                StreamReader readStream = new StreamReader(stream);
                                WebReply = readStream.ReadToEnd();
                                readStream.Close();
                            }
                            return WebReply;
                        }
                        catch (NotSupportedException ex)
                        {
                            eh.ErrorLog(errorCaller + "->WebLogin(4)", null, ex);
                            return "ERROR";
                        }
                        catch (Exception ex)
                        {
                            eh.ErrorLog(errorCaller + "->WebLogin(4)", null, ex);
                            return "ERROR";
                        }
                    }
                    catch (EncoderFallbackException ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebLogin(3)", null, ex);
                        return "ERROR";
                    }
                    catch (WebException)
                    {
                        // Failures from GetResponse are caught one level deeper, so this marker
                        // only arises when opening or writing the request stream fails. It is
                        // returned without being logged.
                        return "NO INTERNET";
                    }
                    catch (Exception ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebLogin(3)", null, ex);
                        // Unlike the other branches, this one returns "ERROR4", so callers
                        // checking for "ERROR" must handle this value too.
                        return "ERROR4";
                    }
                }
                catch (NotSupportedException ex)
                {
                    eh.ErrorLog(errorCaller + "->WebLogin(2)", null, ex);
                    return "ERROR";
                }
                catch (SecurityException ex)
                {
                    eh.ErrorLog(errorCaller + "->WebLogin(2)", null, ex);
                    return "ERROR";
                }
                catch (Exception ex)
                {
                    eh.ErrorLog(errorCaller + "->WebLogin(2)", null, ex);
                    return "ERROR";
                }
            }
            catch (NotSupportedException ex)
            {
                eh.ErrorLog(errorCaller + "->WebLogin(1)", null, ex);
                return "ERROR";
            }
            catch (Exception ex)
            {
                eh.ErrorLog(errorCaller + "->WebLogin(1)", null, ex);
                return "ERROR";
            }
        }

        /// <summary>
        /// Sends a GET with the stored session cookies and returns the reply. It does not reset the
        /// cookies field, so the same container stays attached to later WebGetPage calls.
        /// </summary>
        public string WebLogout(string errorCaller)
        {
            string WebReply = "";
            try
            {
                //Return data from web using TLS 1.2 protocol
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                try
                {
                    //Request web source code
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["portal"] + "/api/logout.php");
                    request.CookieContainer = cookies;
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    try
                    {
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        request.CookieContainer.Add(response.Cookies);
                        using (Stream stream = response.GetResponseStream())
                        {
                            WebReply = new StreamReader(stream).ReadToEnd();
                        }
                        return WebReply;
                    }
                    catch (NotSupportedException ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebLogout(3)", null, ex);
                        return "ERROR";
                    }
                    catch (WebException ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebLogout(3)", null, ex);
                        return "ERROR";
                    }
                    catch (Exception ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebLogout(3)", null, ex);
                        return "ERROR";
                    }
                }
                catch (NotSupportedException ex)
                {
                    eh.ErrorLog(errorCaller + "->WebLogout(2)", null, ex);
                    return "ERROR";
                }
                catch (SecurityException ex)
                {
                    eh.ErrorLog("WebLogout(2)", null, ex);
                    return "ERROR";
                }
                catch (Exception ex)
                {
                    eh.ErrorLog(errorCaller + "->WebLogout(2)", null, ex);
                    return "ERROR";
                }
            }
            catch (NotSupportedException ex)
            {
                eh.ErrorLog(errorCaller + "->WebLogout(1)", null, ex);
                return "ERROR";
            }
            catch (Exception ex)
            {
                eh.ErrorLog(errorCaller + "->WebLogout(1)", null, ex);
                return "ERROR";
            }
        }

        /// <summary>
        /// The url is used as given, not joined to the portal setting. The query must already be
        /// form-encoded, because it is sent unchanged.
        /// </summary>
        public string WebGetPage(string url, string query, string method, string errorCaller)
        {
            string WebReply = "";

            if (method == "GET")
            {
                // For example, url "…/list.php" with query "id=5" becomes "…/list.php?id=5". A
                // null query leaves a trailing "?" because null concatenates as an empty string.
                url = url + "?" + query;
            }

            try
            {
                //Return data from web using TLS 1.2 protocol
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                try
                {
                    //Request web source code
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.CookieContainer = cookies;
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = method;
                    // The comparison is with the exact string "GET". Any other method sends the
                    // query as the request body, and a null query sends no body at all.
                    if (query != null && method != "GET")
                    {
                        //Encode WebQuery, set content lenght to (encoded WebQuery text), write encoded text stream to WebRequest.
                        byte[] byteArray = Encoding.ASCII.GetBytes(query);
                        request.ContentLength = byteArray.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(byteArray, 0, byteArray.Length);
                            stream.Close();
                        }
                    }
                    try
                    {
                        //Get content of response from web stream and write it to WebReply.
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        using (Stream stream = response.GetResponseStream())
                        {
                            StreamReader readStream = new StreamReader(stream);
                            WebReply = readStream.ReadToEnd();
                            readStream.Close();
                        }
                        return WebReply;
                    }
                    catch (NotSupportedException ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebGetPage(3)", null, ex);
                        return "ERROR";
                    }
                    catch (WebException ex)
                    {
                        // GetResponse also throws WebException for error status codes such as 404,
                        // so those pages come back as "ERROR" rather than as their body.
                        eh.ErrorLog(errorCaller + "->WebGetPage(3)", null, ex);
                        return "ERROR";
                    }
                    catch (Exception ex)
                    {
                        eh.ErrorLog(errorCaller + "->WebGetPage(3)", null, ex);
                        return "ERROR";
                    }
                }
                catch (NotSupportedException ex)
                {
                    eh.ErrorLog(errorCaller + "->WebGetPage(2)", null, ex);
                    return "ERROR";
                }
                catch (SecurityException ex)
                {
                    eh.ErrorLog(errorCaller + "->WebGetPage(2)", null, ex);
                    return "ERROR";
                }
                catch (Exception ex)
                {
                    eh.ErrorLog(errorCaller + "->WebGetPage(2)", null, ex);
                    return "ERROR";
                }
            }
            catch (NotSupportedException ex)
            {
                // The outermost catch reports level 1, and the tags count upward toward the
                // innermost try, so the number locates the stage that failed.
                eh.ErrorLog(errorCaller + "->WebGetPage(1)", null, ex);
                return "ERROR";
            }
            catch (Exception ex)
            {
                eh.ErrorLog(errorCaller + "->WebGetPage(1)", null, ex);
                return "ERROR";
            }
        }
    }
}
