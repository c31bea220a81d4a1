using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Web;
using System.IO;
using System.Net.Mail;
using System.Configuration;

namespace BraneTec
{
    /// <summary>
    /// Base class for sending mails 
    /// This is a Base class, so a new class should inherit from this class and use its functionality
    /// </summary>
    public class BaseMail
    {
        public const string ERROR_MESSAGE = "äúøçùä ùâéàä áòú ùìéçú ãåàø àì÷èøåðé";

        #region Member variables declaration

        /// <summary>
        /// A private member of type List<Attachment>, for setting mail attachments
        /// </summary>
        private List<Attachment> _mailAttachments = new List<Attachment>();

        /// <summary>
        /// A private member of type MailPriority, for setting mail priority
        /// </summary>
        private MailPriority _mailPriority;

        #endregion

        #region Public properties declaration

        /// <summary>
        /// Represents MailPriority
        /// Is used for setting mail priority
        /// </summary>
        public MailPriority MailPriority
        {
            get { return _mailPriority; }
            set { _mailPriority = value; }
        }

        /// <summary>
        /// Represents List<Attachment>
        /// Is used for setting mail attachments
        /// </summary>
        public List<Attachment> MailAttachments
        {
            get { return _mailAttachments; }
            set { _mailAttachments = value; }
        }

        #endregion

        #region Public methods declaration
        
        /// <summary>
        /// This method sends an email (first overloading option)
        /// </summary>
        /// <param name="mail">Represents a MailMessage object (this object is 
        /// used in order to send the specified mail)</param>
        public void SendMail(MailMessage mail)
        {
            string smtpServer = "";

            // First checking if the SmtpServer key is defined
            if (ConfigurationManager.AppSettings["SmtpServer"] != null) smtpServer = ConfigurationManager.AppSettings["SmtpServer"];
            else throw new SmtpException("SmtpServer key is not defined in web.config");

            SmtpClient smtp = new SmtpClient(smtpServer);

            try
            {
                smtp.Send(mail);
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                smtp.Dispose();
            }
        }

        /// <summary>
        /// This method sends an email (second overloading option)
        /// </summary>
        /// <param name="sourceFields">A Hashtable containing (fields values) paired with (fields names) of strings
        /// from the form which will be used as content for the email body</param>
        /// <param name="emailXmlKey">The key in web.config appSettings section that contains the address of
        /// the xml file which describes the mail message</param>
        public void SendMail(Hashtable sourceFields, string emailXmlKey)
        {
            string emailXmlFilename = "";
            MailMessage mail = new MailMessage();

            // load the xml file
            if (ConfigurationManager.AppSettings[emailXmlKey] != null) emailXmlFilename = HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings[emailXmlKey]);

            if (emailXmlFilename != "")
            {
                XmlTextReader reader = new XmlTextReader(emailXmlFilename);
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element) BuildMailMessage(sourceFields, reader, ref mail);
                }
                reader.Close();
            }

            // Attachments adding
            if (MailAttachments.Count != 0)
            {
                foreach (Attachment singleAttachment in MailAttachments)
                {
                    try
                    {
                        mail.Attachments.Add(singleAttachment);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ERROR_MESSAGE, ex);
                    }
                }
            }
            
            mail.Priority = MailPriority;
            // Disposing the message releases its attachments' streams too.
            using (mail)
                SendMail(mail);
        }
        #endregion

        #region Private methods declaration
        
        /// <summary>
        /// This method builds a MailMessage object
        /// </summary>
        /// <param name="sourceFieldsTable">A Hashtable containing (fields values) paired with (fields names) of strings
        /// from the form which will be used as content for the email body</param>
        /// <param name="xmlReader">An XmlTextReader reader that reads the xml file, in order to check element by element its attributes
        /// and to build the MailMessage object by this</param>
        /// <param name="mail">The MailMessage instance, which in this method eventually will be builded and returned (by ref parameter)</param>
        private void BuildMailMessage(Hashtable sourceFieldsTable, XmlTextReader xmlReader, ref MailMessage mail)
        {
            string elementName = "";
            string elementFieldName = "";
            string elementText = "";
            string elementTextFileName = "";
            
            elementName = xmlReader.Name;
            
            
            if (xmlReader.HasAttributes)
            {
                elementFieldName = xmlReader.GetAttribute("FieldName");
                if (elementFieldName == null) return;
                elementText = xmlReader.GetAttribute("Text");
                elementTextFileName = xmlReader.GetAttribute("TextFileName");

                if (elementTextFileName != null && elementTextFileName != "")
                {
                    try
                    {
                        // Saving the file data to elementText
                        elementText = File.ReadAllText(HttpContext.Current.Server.MapPath(elementTextFileName));
                    }
                    catch (Exception ex)
                    {
                        xmlReader.Close();
                        throw new Exception(ERROR_MESSAGE, ex);
                    }
                }

                //If elementFieldName representing more then one field, using ',' between the field names,
                // otherwise the fieldValues values are null;
                string[] fieldNames = elementFieldName.Split(',');
                object[] fieldValues = new object[fieldNames.Length];
                
                if (fieldNames.Length > 1)
                {
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        fieldValues[i] = sourceFieldsTable[fieldNames[i]];
                    }
                }

                switch (elementName)
                {
                    case "From":
                        try
                        {
                            if (sourceFieldsTable[fieldNames[0]] != null && sourceFieldsTable[fieldNames[0]].ToString() != "")
                                mail.From = new MailAddress(sourceFieldsTable[fieldNames[0]].ToString());
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
                    case "To":
                        try
                        {
                            mail.To.Add(sourceFieldsTable[fieldNames[0]].ToString());
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
                    case "CC":
                        try
                        {
                            if (sourceFieldsTable[fieldNames[0]] != null && sourceFieldsTable[fieldNames[0]].ToString() != "")
                                mail.CC.Add(sourceFieldsTable[fieldNames[0]].ToString());
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
                    case "Subject":
                        try
                        {
                            mail.Subject = String.Format(elementText, fieldValues);
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
                    case "Body":
                        try
                        {
                            mail.Body = String.Format(elementText, fieldValues);
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
                    case "IsBodyHtml":
                        try
                        {
                            mail.IsBodyHtml = Convert.ToBoolean(sourceFieldsTable[fieldNames[0]].ToString());
                        }
                        catch (Exception ex)
                        {
                            xmlReader.Close();
                            throw new Exception(ERROR_MESSAGE, ex);
                        }
                        break;
               }
          }
        }

        #endregion

        public static void ErrorToLog(Exception ex)
        {

        }

        #region Nested class

        public class MailMessageExtension
        {
            #region Member variables

            private AttachmentCollection _attachments;
            private MailPriority _priority;

            #endregion

            #region Public properties

            public AttachmentCollection Attachments
            {
                get { return _attachments; }
                set { _attachments = value; }
            }

            public MailPriority Priority
            {
                get { return _priority; }
                set { _priority = value; }
            }

            #endregion
        }

        #endregion
    }
}
