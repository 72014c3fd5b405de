/*
 * Holds SMTP settings for sending email and keeps a password in two forms, encrypted and plain
 * text. Setting either password property fills in the other through EncryptionHelper. Both
 * constructors that take values assign the password through EncryptedPassword, so the plain text
 * is decrypted when the object is created. The dictionary constructor expects every setting key to
 * be present.
 */
using System;
using System.Collections.Generic;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Repository;
using TracerX;

namespace Melretro.CoreServices.Helpers
{
  public class EmailSettings
  {
    private static TracerX.Logger LogX = TracerX.Logger.GetLogger("EmailHelper");
    public string SmtpServerName = "none";
    public int    SmtpServerPort = 25;
    public bool   UseSSL = false;
    public string UserName = "";
    private string _encryptedPassword = ""; // will be encrypted text of _plainTextPassword
    private string _plainTextPassword = "";
    public string FromAddr = "";
    public string ReplyToAddr = "";
    public string ToList = "";
    public string CCList = "";
    public string Footer = "";

    public string EncryptedPassword
    {
      get
      {
        return _encryptedPassword;
      }

      set
      {
        try
        {
          _encryptedPassword = value;
          // A null or empty value is copied across unchanged and not decrypted. Any other value is
          // decrypted.
          if (string.IsNullOrEmpty(_encryptedPassword))
          {
              _plainTextPassword = _encryptedPassword;
          }
          else
          {
              _plainTextPassword = EncryptionHelper.QuickDecrypt(_encryptedPassword);
          }
        }
        catch (Exception e)
        {
            LogX.ErrorFormat("Error While Decrypting the password : {0}", e.Message);
          // If decryption fails, the stored text is copied as it is, so PlainTextPassword then
          // returns the encrypted text.
          _plainTextPassword = _encryptedPassword;
        }
      }
    }

    public string PlainTextPassword
    {
      get
      {
        return _plainTextPassword;
      }

      set
      {
        try
        {
            _plainTextPassword = value;
            // This mirrors EncryptedPassword: an empty or null value is copied as it is, and a
            // failed encryption stores the plain text in the encrypted field.
            if (string.IsNullOrEmpty(_plainTextPassword))
            {
                _encryptedPassword = _plainTextPassword;
            }
            else
            {
                _encryptedPassword = EncryptionHelper.QuickEncrypt(_plainTextPassword);
            }
        }
        catch (Exception e)
        {
            LogX.ErrorFormat("Error While Encrypting the password : {0}", e.Message);
          _encryptedPassword = _plainTextPassword;
        }
      }
    }

    public EmailSettings()
    {

    }

    public EmailSettings(string smtpServerName, int smtpServerPort, bool useSSL, string userName, string encryptedPassword, string fromAddr, string replyToAddr, string toList, string ccList, string footer)
    {
      SmtpServerName = smtpServerName;
      SmtpServerPort = smtpServerPort;
      UseSSL = useSSL;
      UserName = userName;
      // The value goes through the property rather than the field, so _plainTextPassword is filled
      // by decryption here.
      EncryptedPassword = encryptedPassword;
      FromAddr = fromAddr;
      ReplyToAddr = replyToAddr;
      ToList = toList;
      CCList = ccList;
      Footer = footer;
    }
    
    public EmailSettings(Dictionary<string,object> settings)
    {
      // The indexer throws KeyNotFoundException if any of the ten keys is missing. With Convert, a
      // null value becomes "" for the strings, 0 for the port and false for UseSSL.
      SmtpServerName = Convert.ToString(settings["SmtpServerName"]);
      SmtpServerPort = Convert.ToInt32(settings["SmtpServerPort"]);
      UseSSL = Convert.ToBoolean(settings["UseSSL"]);
      UserName = Convert.ToString(settings["UserName"]);
      EncryptedPassword = Convert.ToString(settings["EncryptedPassword"]);
      FromAddr = Convert.ToString(settings["FromAddr"]);
      ReplyToAddr = Convert.ToString(settings["ReplyToAddr"]);
      ToList = Convert.ToString(settings["ToList"]);
      CCList = Convert.ToString(settings["CCList"]);
      Footer = Convert.ToString(settings["Footer"]);
    }
  }
}
