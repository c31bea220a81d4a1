using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

namespace RalbeNia
{
    /// <summary>
    /// Marked serializable so instances can be serialized, for example when kept in state that is
    /// serialized.
    /// </summary>
    [Serializable()]
    public class ErrorContainer
    {
        private Exception _exception = new Exception();
        private string _customErrorMessage = "";
        private string _sqlErrorXMLPath;
        private string _sourcePageName;
        // Added to catch DB error number
        private int _sqlErrorNum = -1;
        //the main message of error

        private string _mainMessage;

        /// <summary>
        /// set or get the exception
        /// </summary>
        public Exception Exception
        {
            // Returns the inner exception when there is one, so translation looks up the wrapped
            // error's type rather than the outer wrapper's type.
            get {
                if (_exception.InnerException == null)
                    return _exception;
                else
                    return _exception.InnerException;
                } 
            set { _exception = value; }
        }

        /// <summary>
        /// set or get the custom error message
        /// </summary>
        public string CustomErrorMessage
        {
            get { return _customErrorMessage; }
            set { _customErrorMessage = value; }
        }

        /// <summary>
        /// set or get the sqlErrorXMLPath name
        /// </summary>
        public string SqlErrorXMLPath
        {
            get { return _sqlErrorXMLPath; }
            set { _sqlErrorXMLPath = value; }
        }

        /// <summary>
        /// set or get the sourcePageName name
        /// </summary>
        public string SourcePageName
        {
            get { return _sourcePageName; }
            set { _sourcePageName = value; }
        }
        /// <summary>
        /// set or get the Sql Error Num
        /// </summary>
        public int SqlErrorNum
        {
            get { return _sqlErrorNum; }
            set { _sqlErrorNum = value; }
        }

        /// <summary>
        /// get the mainMessage
        /// </summary>
        public string MainMessage
        {
            get 
            {
                // With no inner exception only a generic runtime-error text is shown; otherwise
                // the outer exception's own message is used.
                if (_exception.InnerException == null)
                    return "התרחשה שגיאת זמן ריצה במערכת";
                else
                    return _exception.Message;
            }
        }


        /// <summary>
        /// return the compound system exception message
        /// </summary>
        /// <returns>error message</returns>
        public string GetSystemExceptionMessage()
        {
            return BuildSystemExceptionMessage(Exception);
        }


        /// <summary>
        /// build the compound system exception message
        /// </summary>
        /// <param name="sysException">sysException is the system exception</param>
        /// <returns>error message</returns>
        private string BuildSystemExceptionMessage(Exception sysException)
        {
            string translatedMessage = "";
            string exceptionName;
            exceptionName = sysException.GetType().Name;


            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;
            try
            {
                XmlNodeList nodeList;
                XmlNode node;
                // Give it the option of accessing the xml in the server, very good for hosted sites.
                if (System.Web.HttpContext.Current.Session["xmlErrors"] == null)
                    xmlDoc.Load(SqlErrorXMLPath);

                else
                    xmlDoc = System.Web.HttpContext.Current.Session["xmlErrors"] as XmlDocument;

                // Matches elements with the exception's short type name anywhere in the document,
                // e.g. "//SqlException"; the namespace of the type plays no part.
                nodeList = xmlDoc.SelectNodes("//" + exceptionName);

                if (nodeList.Count != 0)
                {
                    //more than one node with that name
                    if (nodeList.Count > 1)
                    {
                        // Nodes are tried in document order and the first non-empty translation
                        // wins. For SqlException this lets one element per error number exist
                        // under the same name.
                        foreach (XmlNode nodef in nodeList)
                        {
                            translatedMessage = GetTranslatedExceptionMessage(sysException, nodef);

                            if (translatedMessage != "")
                                break;
                        }

                    }
                    else //Only one node
                    {

                        node = nodeList[0];

                        translatedMessage = GetTranslatedExceptionMessage(sysException, node);

                    }
                }
            }
            catch (XmlException ex)
            {
                translatedMessage = String.Format("מהות התקלה: שגיאה בקובץ לתרגום שגיאות בשורה {0} ומקום {1}",
                    ex.LineNumber.ToString(), ex.LinePosition.ToString());
            }
            catch (IOException)
            {
                // Covers FileNotFoundException and DirectoryNotFoundException, which both derive
                // from IOException.
                translatedMessage = "מהות התקלה: קובץ לתרגום שגיאות לא נמצא ";
            }
            catch (Exception)
            {
            }

            // Empty when no element matches, when no matching element yields text, or when any
            // error other than XML or I/O occurs.
            return translatedMessage;

        }


        /// <summary>
        /// Searches the xml file for a specific exception type.
        /// As every exception type has its own attribute,retrieves the appropriate
        /// attribute value in the right format.
        /// </summary>
        /// <param name="sysException">is the actual system exception</param>
        /// <param name="node">is the node that represent this exception</param>
        /// <returns>error message</returns>
        public string GetTranslatedExceptionMessage(Exception sysException, XmlNode node)
        {
            string translatedMessage = "";
            XmlAttributeCollection attribs = node.Attributes;
            string attribVal;


            // A matching element with no attributes yields an empty message.
            if (attribs.Count != 0)
            {
                switch (node.Name)
                {
                    case "SqlException":
                        attribVal = attribs["ErrorNum"].Value;
                        // SqlErrorNum is set as a side effect even when this node's ErrorNum does
                        // not match, so it holds the number from the last SqlException node
                        // checked.
                        SqlErrorNum = ((SqlException)sysException).Number;

                        //check attribute value
                        if (SqlErrorNum == Convert.ToInt32(attribVal))
                            translatedMessage = "מהות התקלה: " + attribs["Text"].Value;
                        break;
                    default:
                        {
                            attribVal = "";
                            System.Xml.XmlAttribute xmlA = attribs["AttachedParameter"];
                            //in case attribute not defined
                            if (xmlA != null)
                            {
                                string attrval = xmlA.Value;
                                //attribute may be more than one parameter
                                string[] exceptionProp = attrval.Split(',');
                                if (exceptionProp.Length > 1)
                                {
                                    for (int i = 0; i < exceptionProp.Length; i++)
                                    {
                                        try
                                        {
                                            // A missing property or a null value throws here and
                                            // is skipped, so that parameter is left out of the
                                            // text.
                                            attribVal += sysException.GetType().GetProperty(exceptionProp[i]).GetValue(sysException, null).ToString();
                                            attribVal += ",";

                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // Drops the trailing separator, e.g. "Name,5," becomes
                                    // "Name,5".
                                    if (attribVal.LastIndexOf(",") != -1)
                                        attribVal = attribVal.Remove(attribVal.LastIndexOf(","));
                               }


                                    else
                                {
                                    try
                                    {
                                        // On failure attribVal stays empty, so the Text is
                                        // formatted with an empty argument.
                                        attribVal = sysException.GetType().GetProperty(exceptionProp[0]).GetValue(sysException, null).ToString();

                                    }
                                    catch
                                    {
                                    }
                                }

                                // All collected values go in as one argument, so Text should use
                                // only {0}; other placeholders make String.Format throw.
                                translatedMessage = "מהות התקלה: " + String.Format(attribs["Text"].Value, attribVal);

                            }
                            else //if xml file not  define attribute
                            {
                                // Used as-is, without String.Format, so braces in Text need no
                                // escaping here.
                                translatedMessage = "מהות התקלה: " + attribs["Text"].Value;
                            }

                            break;
                        }
                }
            }
            return translatedMessage;
        }




    }
}
